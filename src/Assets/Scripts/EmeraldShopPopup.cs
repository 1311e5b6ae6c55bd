/*
 * Sells emerald packages through a payment SDK. Start loads the package and bonus sprites from an
 * asset bundle, and OnBtnEmerald selects one of five tiers and shows a confirmation panel.
 * OnStepBtnPurchase reads the product from the cash product table and starts a server purchase;
 * the reply leads to the SDK payment, whose result in ResSDK is sent back to the server to finish
 * the purchase. Network and SDK callbacks only set flags, and Update shows the completion or
 * failure message and closes the panel two seconds later. The user's purchase phase flag spans
 * from the purchase click to that result and blocks repeat purchases and cancel meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using TORLATIA.Net.JsonBase;

public class EmeraldShopPopup : DefaultPopup, NetListener, SDKListener {
	// 리스너
	private PopupListener listener;
	private UserPreference user;
	private PersonalData personal;

	[HideInInspector] public GameObject[] HeartFree = new GameObject[5];
	[HideInInspector] public GameObject[] ItemBonus = new GameObject[5];
	public GameObject PlusOneTag;
	public GameObject Purchase;
	public GameObject Check;
	public GameObject Comp;
	public GameObject Cover;
	public GameObject stepItemBonus1;
	public GameObject stepItemBonus2;
	public Text CheckMent;
	public Text CompMent;
    public Image Item;
	public Image[] ItemList;
	public Image[] BtnList;
	public APaymentHelperDemo sdkHelper;

	private AssetBundle cashProdBundle;

	private int SelectedItem = 0;
	private string recKey;
	private string mon;
	private string productID;
	private int productAmount;
	private int productPrice;
	private int selectIdx;
	private bool isPlusOne;

	private bool isDone;
	private bool timerStart;
	private float closeCnt = 0f;

	private bool compPurchaseBegin = false;
	private bool compPurchaseEnd = false;
	private bool compPurchaseFail = false;
	private bool isNetErr = false;
	private bool isSdkPaySuccess;

	/// <summary>
	/// Per tier, index 0 to 4: SelectedCnt is the count named in the confirmation text, itemAmount
	/// the number used in sprite names and reward codes.
	/// </summary>
	private int[] SelectedCnt = { 60, 180, 300, 1180, 3280 };
	private int[] itemAmount = { 60, 190, 320, 1320, 3800 };
	private int[] HeartFreeCnt = { 0, 0, 1, 2, 3 };
	private int[] ItemBonusCnt = { 0, 0, 0, 0, 1 };

	private string plusStr;
	
	public void SetEmeraldShop(PopupListener l) {
		listener = l;
		sdkHelper.setListener(this);
		isPlusOne = Singleton<EventManager>.Instance.HasPlusEvent();
		PlusOneTag.SetActive(isPlusOne);
	}

	public override void Raise() {
		listener.Notify(64, null, this.gameObject);
	}

	private void Start() {
		user = Singleton<UserPreference>.Instance;
		personal = Singleton<PersonalData>.Instance;
		SetCashProdBundle();
	}

	private void Update() {
		if (isDone) {
			isDone = false;
			if (isPlusOne) {
				user.SetNewMail(true);
				listener.Notify(51, null, null);
			}
			user.SetPurchasePhase(false);

			CompMent.text = "您的购买完成。";
			Comp.SetActive(true);
			Check.SetActive(false);
			stepItemBonus1.SetActive(false);
			stepItemBonus2.SetActive(false);
			closeCnt = 0f;
			timerStart = true;
		}
		if (timerStart) {
			closeCnt += Time.deltaTime;
			// About two seconds after a result is shown, the purchase panel closes by itself.
			if (closeCnt > 2f) {
				OnStepBtnClose();
				timerStart = false;
			}
		}

		if (compPurchaseBegin) {
			PurchaseBeginSuccess();
			compPurchaseBegin = false;
		}

		// A successful SDK purchase gets the same completion handling as the direct purchase
		// above, and the SDK success flag is reset for the next purchase.
		if (compPurchaseEnd) {
			if (isPlusOne) {
				user.SetNewMail(true);
				listener.Notify(51, null, null);
			}
			user.SetPurchasePhase(false);
			CompMent.text = "您的购买完成。";
			Comp.SetActive(true);
			Check.SetActive(false);
			stepItemBonus1.SetActive(false);
			stepItemBonus2.SetActive(false);
			closeCnt = 0f;
			timerStart = true;

			compPurchaseEnd = false;
			isSdkPaySuccess = false;
		}
		if (compPurchaseFail) {
			user.SetPurchasePhase(false);

			CompMent.text = "购买失败。";
			Comp.SetActive(true);
			Check.SetActive(false);
			stepItemBonus1.SetActive(false);
			stepItemBonus2.SetActive(false);
			closeCnt = 0f;
			timerStart = true;

			compPurchaseFail = false;
			isSdkPaySuccess = false;
		}

		if (isNetErr) {
			isNetErr = false;
			listener.Notify(2, null, null);
		}
	}

	private void SetCashProdBundle() {
		cashProdBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_CASHPRODUCT);
		Hashtable bonusHash = user.GetCashProductRewardTbl();

		// The five tiers need ItemList and BtnList to hold at least five entries.
		for (int i = 0; i < 5; i++) {
			ItemList[i].sprite = cashProdBundle.LoadAsset("emerald_" + itemAmount[i], typeof(Sprite)) as Sprite;
			ItemList[i].SetNativeSize();
			BtnList[i].sprite = cashProdBundle.LoadAsset("emerald_" + itemAmount[i] + "_btn", typeof(Sprite)) as Sprite;
		}

		// Bonus entries are read by integer keys 0 to Count-1. The first bonus for a tier fills
		// its HeartFree slot and a second one its ItemBonus slot, with sprites named bonus code,
		// underscore, amount; codes matching no tier are skipped.
		for (int i = 0; i < bonusHash.Count; i++) {
			CashProdRewardData<Template> bonusData = (CashProdRewardData<Template>)bonusHash[i];
			int idx = GetItemIdx(bonusData.GetRewardCode());
			if (idx >= 0) {
				if (HeartFree[idx].activeSelf) {
					ItemBonus[idx].SetActive(true);
					ItemBonus[idx].GetComponent<Image>().sprite = cashProdBundle.LoadAsset(bonusData.GetBonusCode() + "_" + bonusData.GetAmount(), typeof(Sprite)) as Sprite;
				} else {
					HeartFree[idx].SetActive(true);
					HeartFree[idx].GetComponent<Image>().sprite = cashProdBundle.LoadAsset(bonusData.GetBonusCode() + "_" + bonusData.GetAmount(), typeof(Sprite)) as Sprite;
				}
			}
		}
	}

	/// <summary>
	/// Maps a reward code to its tier index 0 to 4, or -1 when it names no tier.
	/// </summary>
	private int GetItemIdx(string code) {
		int ret = 0;
		switch(code) {
			case "emerald_60":
				ret = 0;
				break;
			case "emerald_190":
				ret = 1;
				break;
			case "emerald_320":
				ret = 2;
				break;
			case "emerald_1320":
				ret = 3;
				break;
			case "emerald_3800":
				ret = 4;
				break;
			default:
				ret = -1;
				break;
		}
		return ret;
	}

	public void NetComp(int type, Json data) {
		switch (type) {
			case 8: // return emerald
				// Stores the returned items with the response's dateTime and triggers the
				// completion message.
				personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 1));
				isDone = true;
				break;
			case 36: // sdk결제 시작
				// Keeps recKey and mon, which PurchaseBeginSuccess passes to the SDK and
				// PurchaseEnd sends back to the server.
				JsonObject recObj = (JsonObject)netMgr.getResult(data, 0);
				recKey = recObj.GetString("recKey");
				mon = recObj.GetString("mon");
				compPurchaseBegin = true;
				break;
			case 37: // sdk결제 완료
				personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 1));
				// The server reply alone does not decide the outcome: isSdkPaySuccess, set in
				// ResSDK, chooses the success or failure message.
				if (isSdkPaySuccess) {
					compPurchaseEnd = true;
				} else {
					compPurchaseFail = true;
				}
				break;
		}
	}

	public void OnNetError(int type) {
		switch (type) {
			case 8: // return emerald
				isNetErr = true;
				break;
			case 36: // sdk결제 시작
			case 37: // sdk결제 완료
				// A failure at either purchase step ends in the failure message, which also clears
				// the purchase phase.
				compPurchaseFail = true;
				isSdkPaySuccess = false;
				break;
		}
	}

	// 주화 선택 OnClick
	public void OnBtnEmerald(string n) {
		soundMgr.PlayEffectSound("UI_Click01");
		// Buttons pass "1" to "5"; "3" gives SelectedItem 3 and selectIdx 2, so the text asks
		// about 300, the sprite is emerald_320, the product table key is "3" and the SDK later
		// gets index 2.
		SelectedItem = int.Parse(n);
		selectIdx = SelectedItem - 1;
		CheckMent.text = "你要买" + SelectedCnt[selectIdx] + "颗宝石吗？";
		Item.sprite = cashProdBundle.LoadAsset("emerald_" + itemAmount[selectIdx], typeof(Sprite)) as Sprite;
		stepItemBonus1.SetActive(false);
		stepItemBonus2.SetActive(false);
		Hashtable bonusHash = user.GetCashProductRewardTbl();
		// Shows up to two bonus badges for the chosen tier, filling stepItemBonus1 first, as
		// SetCashProdBundle does for the list.
		for (int i = 0; i < bonusHash.Count; i++) {
			CashProdRewardData<Template> bonusData = (CashProdRewardData<Template>)bonusHash[i];
			if (bonusData.GetRewardCode() == "emerald_" + itemAmount[selectIdx]) {
				int idx = GetItemIdx(bonusData.GetRewardCode());
				if (stepItemBonus1.activeSelf) {
					stepItemBonus2.SetActive(true);
					stepItemBonus2.GetComponent<Image>().sprite = cashProdBundle.LoadAsset(bonusData.GetBonusCode() + "_" + bonusData.GetAmount(), typeof(Sprite)) as Sprite;
				} else {
					stepItemBonus1.SetActive(true);
					stepItemBonus1.GetComponent<Image>().sprite = cashProdBundle.LoadAsset(bonusData.GetBonusCode() + "_" + bonusData.GetAmount(), typeof(Sprite)) as Sprite;
				}
			}
		}
		Item.SetNativeSize();
		Cover.SetActive(true);
		Comp.SetActive(false);
		Check.SetActive(true);
		Purchase.SetActive(true);
	}

	// 구매 확인 OnClick
	public void OnStepBtnPurchase() {
		// Ignored while a purchase is in progress; here the phase is cleared in Update once a
		// completion or failure is handled.
		if (user.IsPurchasePhase()) {
			return;
		}
		user.SetPurchasePhase(true);
		soundMgr.PlayEffectSound("UI_Click01");

		productAmount = ((CashProductData<Template>)user.GetCashProductTbl()[SelectedItem + ""]).GetAmount();
		productID = ((CashProductData<Template>)user.GetCashProductTbl()[SelectedItem + ""]).GetProdCode();
		productPrice = ((CashProductData<Template>)user.GetCashProductTbl()[SelectedItem + ""]).GetPrice();

		Debug.Log("PurchaseEmerald[" + SelectedItem + "/" + productID + "/" + productAmount + "]");

		plusStr = "None";
		if (isPlusOne) {
			// With the plus-one event on, this tag is sent only with a successful payment.
			plusStr = "PLUSONE_" + SelectedItem;
		}

		// 구매 요청
		PurchaseBegin();
	}

	private void PurchaseBegin() {
		netMgr.Req_PurchaseBegin(productID, "EvreVio", this);
	}

	private void PurchaseBeginSuccess() {
		sdkHelper.OnSDKPay(SelectedItem - 1, productID, productPrice, recKey);
	}

	private void PurchaseEnd(string state, string orderId, string p1, string p2, string p3, string p4, string p5, string p6, string receipt, string error, string plus) {
		Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", productID, user);
		netMgr.Req_PurchaseEnd(recKey, mon, productID, productAmount, state, orderId, p1, p2, p3, p4, p5, p6, receipt, error, plus, this);
	}

	public void ResSDK(int type, string res) {
		print("ShopPopup ResSDK " + type + ", " + res + " , " + isSdkPaySuccess);
		// Once a success has been recorded, later SDK results are ignored until Update resets the
		// flag.
		if (isSdkPaySuccess) {
			return;
		}
		switch (type) {
			// Type 4 reports state "2" with the order id and the plus-one tag, type 5 reports
			// state "1" with "None", and other types do nothing.
			case 4:
				PurchaseEnd("2", res, "", "", "", "", "", "", "", "", plusStr);
				isSdkPaySuccess = true;
				break;
			case 5:
				PurchaseEnd("1", res, "", "", "", "", "", "", "", "", "None");
				isSdkPaySuccess = false;
				break;
		}
	}

	// 취소 OnClick
	public void OnStepBtnCancel() {
		// Cancel is refused mid-purchase, while the close button below is not; the timer in Update
		// calls it after the result.
		if (user.IsPurchasePhase()) {
			return;
		}
		soundMgr.PlayEffectSound("UI_Click01");
		Cover.SetActive(false);
		Purchase.SetActive(false);
	}

	// X버튼 OnClick
	public void OnStepBtnClose() {
		soundMgr.PlayEffectSound("UI_Click01");
		Cover.SetActive(false);
		Purchase.SetActive(false);
	}

	// 닫기 버튼 OnClick
	public void CloseEmeraldShopPopup() {
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify(61, null, null);
	}
}
