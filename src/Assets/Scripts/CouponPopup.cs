/*
 * Takes a coupon code, sends it to the server and swaps the input panel for a result message.
 * NetComp picks the message and sets a flag, and Update applies it on the next frame; a success
 * also marks new mail and asks the listener to refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CouponPopup : DefaultPopup, NetListener {
	// 리스너
	private PopupListener listener;

	public GameObject InputObj;
	public GameObject ResultObj;
	public Text coupon;
	public Text ment;
	private string mentStr;

	private bool couponSuccess;
	private bool couponFailure;
	private bool rewardComp;
	private bool isNetErr;

	public void SetCoupon(PopupListener l) {
		listener = l;
		InputObj.SetActive(true);
		ResultObj.SetActive(false);

	}

	public override void Raise() {
		listener.Notify(-1, null, null);

		// Drops any result flags left pending so none is shown when the popup opens.
		couponSuccess = false;
		couponFailure = false;
	}

	private void Update() {
		if (isNetErr) {
			isNetErr = false;
			listener.Notify(Constants.POPUP_ERROR, null, null);
		}

		if (rewardComp) {
			rewardComp = false;
			Singleton<UserPreference>.Instance.SetNewMail(true);
			listener.Notify(Constants.POPUP_CALL_REFRESH_TAG, null, null); // 메일 갱신 후 뉴 표시
			ment.text = mentStr;
			InputObj.SetActive(false);
			ResultObj.SetActive(true);
		}
		if (couponSuccess) {
			couponSuccess = false;
			Singleton<UserPreference>.Instance.SetNewMail(true);
			listener.Notify(Constants.POPUP_CALL_REFRESH_TAG, null, null); // 메일 갱신 후 뉴 표시
			ment.text = mentStr;
			InputObj.SetActive(false);
			ResultObj.SetActive(true);
		}
		if (couponFailure) {
			couponFailure = false;
			ment.text = mentStr;
			InputObj.SetActive(false);
			ResultObj.SetActive(true);
		}
	}

	public void NetComp(int type, TORLATIA.Net.JsonBase.Json data) {
		switch (type) {
			case PROTOCOL.REQ_COUPON_CODE: // 쿠폰 확인 및 입력
				print(data.ToJsonStringPretty());
				string reqResult = ((TORLATIA.Net.JsonBase.JsonObject)netMgr.getResult(data, 0)).GetString("reqResult");
				print("result : " + reqResult);
				// Any reqResult other than these three sets no flag, so the input panel stays up
				// with no message.
				switch (reqResult) {
					case "SUCCESS":
						mentStr = "兑换成功\n您的礼物请在邮箱内查看领取";
						couponSuccess = true;
						break;
					case "ALREADY_GIVEN":
						mentStr = "兑换码已被使用\n请重新输入";
						couponFailure = true;
						break;
					case "NO_EVENT":
						mentStr = "兑换码无效\n请重新输入";
						couponFailure = true;
						break;
				}
				break;
			// Handled like a successful code: new mail is marked and the result panel shown.
			case PROTOCOL.REQ_COUPONREWARD:
				mentStr = "兑换码已确认\n感谢您的参与\n赠送礼物可以在邮箱里查看";
				rewardComp = true;
				break;
		}
	}

	public void OnNetError(int type) {
		// Every request type reports the same error to the listener.
		isNetErr = true;
	}

	// OK버튼 OnClick
	public void OnBtnOK() {
		// An empty field sends nothing.
		if (coupon.text.Length > 0) {
			netMgr.Req_CheckCoupon(coupon.text, this);
		}
	}

	// X버튼 OnClick
	public void OnBtnClose() {
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
}
