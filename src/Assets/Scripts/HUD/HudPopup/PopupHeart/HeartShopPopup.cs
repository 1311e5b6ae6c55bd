/*
 * Sells hearts for emeralds. BuyHeart looks up a sale product by key, checks a heart cap and the
 * emerald balance, and then sends a purchase request. NetComp stores the returned items, and
 * Update logs the change and shows a toast with the bought amount. isClicked blocks repeated taps.
 * A reply or an error clears it, and a tap rejected by a check clears it about one second later
 * through the clickedDelayCnt timer.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;
using ArabicSupport;

public class HeartShopPopup : DefaultPopup, NetListener {
	
	PopupListener listener;
	UserPreference user;
	PersonalData personal;

	/// <summary>
	/// Set by the last BuyHeart; the success toast reads it.
	/// </summary>
	int amount;

	/// <summary>
	/// Counts the seconds since a rejected tap while isClickedDelay is on.
	/// </summary>
	float clickedDelayCnt = 0f;
	bool isClickedDelay = false;
	bool isClicked = false;

	bool isDone = false;
	bool isNetErr = false;
	
	public HeartShopPopup() {}

	public void SetHeartShop(PopupListener l) {
		this.listener = l;
	}

	public override void Raise() {
		listener.Notify(-1, null, null);
	}

	void Start() {
		this.isClicked = false;
		this.user = UserPreference.Instance;
		this.personal = PersonalData.Instance;
	}

	void Update() {
		if(isClickedDelay) {
			clickedDelayCnt += Time.deltaTime;
			// Taps are accepted again once more than 1 second has passed.
			if(clickedDelayCnt > 1f) {
				isClicked = false;
				isClickedDelay = false;
			}
		}

		if(isDone) {
			isDone = false;

			// This pairs with the SetPreInventory call made before the request.
			WebLogger.Instance.SendItemLog(user);  // 로그서버-아이템변화로그(건물아이템, 구매, 에메랄드)
            
			JsonObject msg = new JsonObject();
			msg.Put("message", "成功充满" + amount + "颗爱心。");
			listener.Notify(DefaultPopup.MESSAGE_TOAST_HEART_UPDATE, msg, null);

			isClicked = false;
		}

		if(isNetErr) {
			listener.Notify(DefaultPopup.NONE_POPUP_NETWORK_ERROR, null, null);
			isNetErr = false;
			isClicked = false;
		}
	}

	/***************************************************************************************************************
	 * [구매] 하트
	 ***************************************************************************************************************/
	public void BuyHeart(string key) {

		if (!this.isClicked) {
			this.isClicked = true;

			// The key must be present in the sale product table.
			SaleProductData<Template> data = (SaleProductData<Template>) this.user.GetSaleProductTbl()[key];
			this.amount = data.GetAmount();
			SoundManager.Instance.PlayEffectSound(DefineSound.UI_BUTTON_BASIC);

			// For example, with 1000 hearts, buying 5 gives 1005, which is over 1004 and rejected,
			// while buying 4 is allowed.
			if(user.GetHeart() + amount > 1004) {
				clickedDelayCnt = 0f;
				isClickedDelay = true;

				JsonObject msg = new JsonObject();
				msg.Put("message", "你不能有更多。");
				listener.Notify(DefaultPopup.MESSAGE_TOAST_HEART_UPDATE, msg, null);
			}else if(user.GetEmerald() < data.GetPrice()) {
				clickedDelayCnt = 0f;
				isClickedDelay = true;
				listener.Notify(DefaultPopup.CONFIRM_NOTENOUGH_EMERALD, null, null);
			}else {

				WebLogger.Instance.SetPreInventory(DefineWeb.GAME_ITEM_TYPE_PURCHASE, data.GetCode(), user);    // 로그서버-아이템변화로그(건물아이템, 구매, 에메랄드)

				// isClicked stays true until Update handles the success or error flag.
				DefaultPopup.netMgr.Req_HeartPurchase(data.GetType(), data.GetCode(), data.GetPrice(), this);
			}
		}
	}

	/***************************************************************************************************************
	 * 통신완료 및 오류
	 ***************************************************************************************************************/
	public void NetComp(int type, Json data) {
		switch(type) {
		case PROTOCOL.REQ_HEART_PURCHASE:
			// Passes the reply's dateTime and result index 1 to SetMyItem before Update runs.
			this.personal.SetMyItem(((JsonObject) data).GetString("dateTime"), netMgr.getResult(data, 1));
			isDone = true;
			break;
		}
	}
	
	public void OnNetError(int type) {
		switch(type) {
		// Errors from any other protocol are ignored.
		case PROTOCOL.REQ_HEART_PURCHASE:
			isNetErr = true;
			break;
		}
	}
	
	/***************************************************************************************************************
	 * [버튼] 닫기
	 ***************************************************************************************************************/
	public void CloseHeartShopPopup() {
		SoundManager.Instance.PlayEffectSound(DefineSound.UI_BUTTON_BASIC);
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
}
