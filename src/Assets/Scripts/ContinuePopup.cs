/*
 * Offers to buy either more moves or a forced stage clear with emeralds. SetContinue picks the
 * mode and price, Continue checks the balance and sends a purchase request, and Update reports the
 * outcome to the listener on the frame after a network callback sets a flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ContinuePopup : DefaultPopup, NetListener {
	private PopupListener listener;
	private PersonalData personal;

	public GameObject countBase;
	public Text ment1;
	public Text ment2;
	public Text count;
	public ImageFontToolWithIcon ift;

	private bool isSuccess;
	private bool isFailure;
	private int price;
	private bool isForcedClear;
	private bool canTouch;

	// 계속하기 메시지창 설정
	public void SetContinue(int cnt, PopupListener l) {
		listener = l;
		personal = Singleton<PersonalData>.Instance;

		// More than three uses switches to the forced clear: a count of 4 hides the counter and
		// costs 55 instead of 11.
		isForcedClear = cnt > 3;
		if (isForcedClear) { // 강제 클리어
			countBase.SetActive(false);
			ment1.text = "通过使用翡翠\n你确定要清除当前阶段吗？";
			ment2.text = "完成阶段与祖母绿";
			price = 55;
		} else { // 이어서 하기
			count.text = cnt + "";
			ment1.text = "唉!就这样结束,太可惜了。\n不要放弃,坚持到底吧!";
			ment2.text = "加移动步数 +7";
			price = 11;
		}

		canTouch = true;
		ift.SetNumber(price, "S", "Icon_Emerald");
	}

	// 이어하기 버튼 OnClick
	public void Continue() {
		if (!canTouch) {
			return;
        }
		soundMgr.PlayEffectSound("UI_Click01");

		if (Singleton<UserPreference>.Instance.GetEmerald() < price) {
			// Code 9 is sent when the balance is below the price, and no request is made.
			listener.Notify(9, null, null);
		} else {
			// Blocks further Continue and Cancel clicks while the purchase is pending, until a
			// failure in Update turns it back on.
			canTouch = false;

			Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", isForcedClear ? "FORCED_CLEAR" : "USE_CONTINUE", Singleton<UserPreference>.Instance);
			netMgr.Req_ItemPurchase(0, isForcedClear ? "FORCED_CLEAR" : "USE_CONTINUE", price, this);
		}
	}

	private void Update() {
		if (isSuccess) {
			Singleton<WebLogger>.Instance.SendItemLog(Singleton<UserPreference>.Instance);
			if (isForcedClear) {
				listener.Notify(28, null, null);
			} else {
				listener.Notify(26, null, null);
			}
			isSuccess = false;
		}
		if (isFailure) {
			listener.Notify(27, null, null);
			isFailure = false;
			canTouch = true;
		}
	}

	public void NetComp(int type, TORLATIA.Net.JsonBase.Json data) {
		switch (type) {
			case 12: // 아이템 구매
				isSuccess = true;
				// Stores the returned item data with the response's dateTime before Update reports
				// success.
				personal.SetMyItem(((TORLATIA.Net.JsonBase.JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 1));
				break;
		}
	}

	public void OnNetError(int type) {
		switch (type) {
			case 12: // 아이템 구매
				isFailure = true;
				break;
		}
	}

	// 취소버튼 OnClick
	public void Cancle() {
		if (!canTouch) {
			return;
        }
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		listener.Notify(25, null, null);
	}
}
