/*
 * Sells three packs. The special pack is paid through the SDK: purchase begin (protocol 36), then
 * sdkHelper.OnSDKPay, then ResSDK, then purchase end (protocol 37). The two item packs are bought
 * with emerald through protocol 25. Network and SDK callbacks only set flags, and Update turns
 * them into UI changes and listener notices. The confirm panel closes itself 2 seconds after a
 * result.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class PackagePopup : DefaultPopup, NetListener, SDKListener {

	private PopupListener listener;

	private UserPreference user;
	private PersonalData personal;

	public Image Pack_1;
	public Image Pack_2;
	public Image Pack_3;
	public GameObject PurchaseStepPopup;
	public GameObject PurchaseStepCheck;
	public GameObject PurchaseStepComp;

	public GameObject StepCover;
	public Text StepMent;
	public Text CompMent;

	public APaymentHelperDemo sdkHelper;

	/// <summary>
	/// Product id used for the begin request, the SDK payment and the end request.
	/// </summary>
	private string productID 	= "package_special";

	/// <summary>
	/// These values match the idx passed to OnBtnPackageItem and the stored buyType.
	/// </summary>
	private const int PACK_TYPE_SPECIAL = 0; 
	private const int PACK_TYPE_ITEM_1 	= 1;
	private const int PACK_TYPE_ITEM_2 	= 2;

	private int buyType;

	/// <summary>
	/// recKey and mon come from the purchase begin reply and are reused for the SDK payment and the
	/// end request.
	/// </summary>
	private string recKey;
	private string mon;
	private int productAmount;
	private int productPrice;

	private bool isDone;
	private bool isNetErr;

	private float closeCnt;
	private bool timerStart;

	private bool compPurchaseBegin;
	private bool compPurchaseEnd;
	private bool compPurchaseFail;
	
	/// <summary>
	/// Set when the SDK reports success; it makes later ResSDK calls return early until Update
	/// clears it. NetComp for protocol 37 reads it to choose between success and failure.
	/// </summary>
	private bool isSdkPaySuccess;

	public void SetPackage(PopupListener l) {
	    user = Singleton<UserPreference>.Instance;
	    personal = Singleton<PersonalData>.Instance;
		this.sdkHelper.setListener(this);

		AssetBundle obj 	= AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_PACKAGE);

	    Pack_1.sprite = obj.LoadAsset("Pack_1", typeof(Sprite)) as Sprite;
	    Pack_2.sprite = obj.LoadAsset("Pack_2", typeof(Sprite)) as Sprite;
	    Pack_3.sprite = obj.LoadAsset("Pack_3", typeof(Sprite)) as Sprite;

		listener 	= l;
	}

	public override void Raise() {
		// Unlike the other popups, this one passes its own GameObject with the raise notice.
		listener.Notify (64, null, base.gameObject);
	}

	public void ClosePackage() {
        DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (61, null, null);
	}

	public void OnBtnPackageSpecial() {
        DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		buyType 		= PACK_TYPE_SPECIAL;
		StepMent.text 	= "您确认购买 Special Pack 吗?";

		StepCover.SetActive(true);
		PurchaseStepComp.SetActive(false);
		PurchaseStepCheck.SetActive(true);
		PurchaseStepPopup.SetActive(true);
	}
	
	/// <summary>
	/// idx 1 costs POINT_TYPE_SPECIAL and idx 2 costs 1500 emerald; any other idx returns without a
	/// sound. Short emerald sends notice 9 instead of opening the confirm panel.
	/// </summary>
	public void OnBtnPackageItem(int idx) {
		int price	= 0;
		switch(idx) {
		case PACK_TYPE_ITEM_1 :
			price 		= POINT_TYPE_SPECIAL;
			break;
		case PACK_TYPE_ITEM_2 :
			price 		= 1500;
			break;
		default :
			return;
		}

        DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		if (user.GetEmerald() < price) {
			listener.Notify(9, null, null);
		} else {
			buyType 		= idx;
			StepMent.text 	= "您确认购买 All In One Pack " + idx + " 吗?";
			
			StepCover.SetActive(true);
			PurchaseStepComp.SetActive(false);
			PurchaseStepCheck.SetActive(true);
			PurchaseStepPopup.SetActive(true);
		}
	}

	public void OnStepBtnPurchase() {
		// Purchase and cancel are both ignored while the user is in a purchase phase; Update
		// clears that phase on success or failure.
		if (user.IsPurchasePhase())
		{
			return;
		}

		switch(buyType) {
		case PACK_TYPE_SPECIAL :
            DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
			productPrice 	= Singleton<UserPreference>.Instance.GetPackageProduct().GetPrice();
			PurchaseBegin ();
			break;
		case PACK_TYPE_ITEM_1 :
			Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "PACK_EMERALD_500", user);
			DefaultPopup.netMgr.Req_ProductBuyUpdt("PACK_EMERALD_500", this);
			break;
		case PACK_TYPE_ITEM_2 :
			Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "PACK_EMERALD_1500", user);
			DefaultPopup.netMgr.Req_ProductBuyUpdt("PACK_EMERALD_1500", this);
			break;
		}
	}

	public void OnStepBtnCancel() {
		if (user.IsPurchasePhase())
		{
			return;
		}
        DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");

		StepCover.SetActive(false);
		PurchaseStepPopup.SetActive(false);
	}

	private void PurchaseBegin() {
		DefaultPopup.netMgr.Req_PurchaseBegin(productID, "EvreVio", this);
	}

	/// <summary>
	/// Called from Update once the begin reply has stored recKey.
	/// </summary>
	private void PurchaseBeginSuccess() {
		sdkHelper.OnSDKPay (5, productID, productPrice, recKey);
	}

	private void PurchaseEnd(string state, string orderId, string p1, string p2, string p3, string p4, string p5, string p6, string receipt
		, string error, string plus) {
		Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", productID, user);
		DefaultPopup.netMgr.Req_PurchaseEnd(recKey, mon, productID, productAmount, state, orderId, p1, p2, p3, p4, p5, p6, receipt, error, plus, this);
	}

	/// <summary>
	/// Code 4 ends the purchase with state "2" and code 5 with state "1"; in both cases res is
	/// passed on as the order id.
	/// </summary>
	public void ResSDK( int type, string res) {
		MonoBehaviour.print ("PackagePopup ResSDK " + type + ", " + res);
		if (isSdkPaySuccess)
		{
			return;
		}

		switch(type) {
		case 4 : // Purchase Success
			PurchaseEnd("2", res, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "None");
			isSdkPaySuccess 	= true;
			break;
		case 5 : // Purchase Fail
			PurchaseEnd("1", res, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "None");
			isSdkPaySuccess 	= false;
			break;
		default :
			break;
		}
	}

	public void NetComp( int type, Json data ) {
		switch (type) {
		// Item pack reply: the player's items are refreshed and Update shows the mailbox message.
		case 25 :
			personal.SetMyItem(((JsonObject)data).GetString("dateTime"), DefaultPopup.netMgr.getResult(data, 2));
			isDone 		= true;
			break;
		// Purchase begin reply: the keys needed by the SDK payment and the end request are kept.
		case 36 :
			JsonObject res	= (JsonObject)DefaultPopup.netMgr.getResult(data, 0);
			recKey 			= res.GetString("recKey");
			mon 			= res.GetString("mon");
			compPurchaseBegin 	= true;
			break;
		case 37 :
			personal.SetMyItem(((JsonObject)data).GetString("dateTime"), DefaultPopup.netMgr.getResult(data, 1));
            if (isSdkPaySuccess) {
                compPurchaseEnd 	= true;
            } else {
                compPurchaseFail 	= true;
            }
			break;
		default :
			break;
		}
	}

	/// <summary>
	/// An item pack error sends notice 2; begin or end errors show the purchase failure panel.
	/// </summary>
	public void OnNetError (int type) {
		switch (type) {
		case 25 :
			isNetErr 	= true;
			break;
		case 36 :
		case 37 :
			compPurchaseFail	= true;
			break;
		default :
			break;
		}
	}

	void Update() {
		if (isDone) {
			Singleton<WebLogger>.Instance.SendItemLog (user);
			// The item pack is delivered by mail, so the new-mail flag is raised.
			user.SetNewMail(true);
			user.SetPurchasePhase(false);
			listener.Notify (51, null, null);

			CompMent.text		= "购买成功\n请在你邮件箱里捡起来。";
			PurchaseStepComp.SetActive(true);
			PurchaseStepCheck.SetActive(false);

			this.closeCnt 		= 0f;
			this.timerStart		= true;

			isDone 				= false;
		}

		if (timerStart) {
			closeCnt += Time.deltaTime;
			if(closeCnt > 2) {
				// The purchase phase is cleared before this timer starts, so OnStepBtnCancel is
				// not blocked when it closes the panel.
				OnStepBtnCancel();
				timerStart = false;
			}
		}

		if (this.isNetErr) {
			isNetErr = false;
			listener.Notify(2, null, null);
		}

		// The SDK payment starts from Update rather than inside the network callback.
		if (compPurchaseBegin) {
			PurchaseBeginSuccess();
			compPurchaseBegin		= false;
		}

		if (compPurchaseEnd) {
			Singleton<WebLogger>.Instance.SendItemLog (user);
			user.SetPurchasePhase(false);
			user.SetNewMail(true);
			listener.Notify(51, null, null);
			
			CompMent.text		= "您的购买完成。";
			PurchaseStepComp.SetActive(true);
			PurchaseStepCheck.SetActive(false);
			
			this.closeCnt 		= 0f;
			this.timerStart		= true;
			
			compPurchaseEnd 	= false;
            // Clearing this lets ResSDK accept results for a later purchase.
            isSdkPaySuccess     = false;
		}

		if (compPurchaseFail) {
			user.SetPurchasePhase(false);
			CompMent.text		= "购买失败。";
			PurchaseStepComp.SetActive(true);
			PurchaseStepCheck.SetActive(false);

			this.closeCnt	= 0f;
			this.timerStart	= true;

			compPurchaseFail= false;
            isSdkPaySuccess = false;
		}
	}
}
