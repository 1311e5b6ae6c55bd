/*
 * Item shop panel. SetItemShop shows five item amounts from the shop table in counters.
 * OpenItemPurchasePopup fills the buy sub-panel for an item index from 1 to 5 and shows it.
 * OnBtnItem_1 and OnBtnItem_5 check a cap of 99 and the emerald balance, then request the purchase
 * with "_1" or "_5" appended to the code, at the single or combined price. NetComp sets isDone,
 * and Update logs the change, hides buyPopup, shows a toast and refreshes the counters. isClicked
 * blocks repeated taps until a reply arrives, or for about one second after a rejected tap.
 */
using UnityEngine;
using System.Collections;
using ArabicSupport;
using TORLATIA.Net.JsonBase;

public class ItemShopPopup : DefaultPopup, NetListener {

	PopupListener listener;
	PersonalData personal;
	UserPreference user;

	public GameObject buyPopup;
	/// <summary>
	/// The order matches itemCnt, so there must be at least 5 entries.
	/// </summary>
	public ImageFontTool[] items;		// 가지고 있는 아이템 카운터
	public UnityEngine.UI.Text ItemMent;
	public UnityEngine.UI.Text ItemName;
	public UnityEngine.UI.Image ItemImg;
	public ImageFontToolWithIcon item_1;
	public ImageFontToolWithIcon item_5;

	Hashtable ShopItem;
	ShopItemData<Template> data;

	/// <summary>
	/// The slots hold, in order, ADD_MOVE7, REMOVE_BLOCK, SHUFFLE, REMOVE_OBSTACLE and REMOVE_BOMB.
	/// </summary>
	int[] itemCnt = new int[5];

	bool isDone = false;

	bool isClickedDelay = false;
	float clickedDelayCnt = 0f;

	int idx = 0;
	/// <summary>
	/// Set when the buy sub-panel opens and used by both cap checks.
	/// </summary>
	int amount = 0;

	bool isClicked = false;
	bool isNetErr = false;

	public ItemShopPopup() {}
	
	public void SetItemShop(PopupListener l) {
		this.listener = l;
		this.personal = PersonalData.Instance;
		this.user = UserPreference.Instance;
		isClicked = false;
		SetItemCnt();
	}
	
	public override void Raise() {
		listener.Notify(-1, null, null);
	}

	public void SetItemCnt() {
		Hashtable itemTable = UserPreference.Instance.GetShopItemTable();

		ShopItemData<Template> item = (ShopItemData<Template>)itemTable["ITEM_ADD_MOVE7"];
		this.itemCnt[0] = item.GetAmount();

		item = (ShopItemData<Template>)itemTable["ITEM_REMOVE_BLOCK"];
		this.itemCnt[1] = item.GetAmount();

		item = (ShopItemData<Template>)itemTable["ITEM_SHUFFLE"];
		this.itemCnt[2] = item.GetAmount();

		item = (ShopItemData<Template>)itemTable["ITEM_REMOVE_OBSTACLE"];
		this.itemCnt[3] = item.GetAmount();

		item = (ShopItemData<Template>)itemTable["ITEM_REMOVE_BOMB"];
		this.itemCnt[4] = item.GetAmount();

		for (int i = 0; i < itemCnt.Length; i++) {
			items [i].SetNumber(itemCnt [i]);
		}
	}


	public void CloseItemShopPopup(){
		DefaultPopup.soundMgr.PlayEffectSound(DefineSound.UI_BUTTON_BASIC);
		listener.Notify(DefaultPopup.NONE_POPUP, null, null);
	}

	public void OpenItemPurchasePopup(int idx) {
		SetItemBuyPopup(idx);
		buyPopup.SetActive(true);
	}

	void SetItemBuyPopup(int idx) {
		// The table is fetched again on every open.
		ShopItem = user.GetShopItemTable();
		// Index idx matches itemCnt slot idx minus 1. Any other value keeps the previous data,
		// texts and sprite.
		switch(idx) {
		case 1: //블럭 무브7
			data = (ShopItemData<Template>)ShopItem["ITEM_ADD_MOVE7"];
			ItemMent.text = data.GetDescription();
			ItemName.text = data.GetName();
			amount = data.GetAmount();
			// item_1 shows the single price and item_5 shows the combined price.
			item_1.SetNumber(data.GetPrice(), "S", "Icon_Emerald");
			item_5.SetNumber(data.GetCombinePrice(), "S", "Icon_Emerald");
			// The sprite is loaded from Resources each time the sub-panel opens.
			ItemImg.sprite = Resources.Load("M/Item_Move7", typeof(Sprite)) as Sprite;
			break;
		case 2: //블럭 히든
			data = (ShopItemData<Template>)ShopItem["ITEM_REMOVE_BLOCK"];
			ItemMent.text = data.GetDescription();
			ItemName.text = data.GetName();
			amount = data.GetAmount();
			item_1.SetNumber(data.GetPrice(), "S", "Icon_Emerald");
			item_5.SetNumber(data.GetCombinePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = Resources.Load("M/Item_Hammer", typeof(Sprite)) as Sprite;
			break;
		case 3: //셔플
			data = (ShopItemData<Template>)ShopItem["ITEM_SHUFFLE"];
			ItemMent.text = data.GetDescription();
			ItemName.text = data.GetName();
			amount = data.GetAmount();
			item_1.SetNumber(data.GetPrice(), "S", "Icon_Emerald");
			item_5.SetNumber(data.GetCombinePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = Resources.Load("M/Item_Sufflle", typeof(Sprite)) as Sprite;
			break;
		case 4: //장애물
			data = (ShopItemData<Template>)ShopItem["ITEM_REMOVE_OBSTACLE"];
			ItemMent.text = data.GetDescription();
			ItemName.text = data.GetName();
			amount = data.GetAmount();
			item_1.SetNumber(data.GetPrice(), "S", "Icon_Emerald");
			item_5.SetNumber(data.GetCombinePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = Resources.Load("M/Item_Eraser", typeof(Sprite)) as Sprite;
			break;
		case 5: //폭탄
			data = (ShopItemData<Template>)ShopItem["ITEM_REMOVE_BOMB"];
			ItemMent.text = data.GetDescription();
			ItemName.text = data.GetName();
			amount = data.GetAmount();
			item_1.SetNumber(data.GetPrice(), "S", "Icon_Emerald");
			item_5.SetNumber(data.GetCombinePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = Resources.Load("M/Item_Bomb", typeof(Sprite)) as Sprite;
			break;
		}
	}

	public void CloseBuyPopup() {
		// Hiding the sub-panel does not reset isClicked.
		buyPopup.SetActive(false);
	}

	//구매 되었을때
	public void OnBtnItem_1() {
		if(isClicked)
			return;

		this.isClicked = true;

		DefaultPopup.soundMgr.PlayEffectSound(DefineSound.UI_BUTTON_BASIC);
		// For example, an amount of 98 gives 99 and is allowed, while 99 gives 100 and is
		// rejected.
		if (amount + 1 > 99) {
			clickedDelayCnt = 0f;
			isClickedDelay = true;
			
			JsonObject msg = new JsonObject();
			msg.Put("message", "你不能有更多。");
			listener.Notify(DefaultPopup.MESSAGE_TOAST_HEART_UPDATE, msg, null);
		}else if (user.GetEmerald() >= data.GetPrice()) {
			WebLogger.Instance.SetPreInventory(DefineWeb.GAME_ITEM_TYPE_PURCHASE, data.GetCode() + "_1", user);    // 로그서버-아이템변화로그(건물아이템, 구매, 에메랄드)

			// isClicked stays true until Update handles isDone or isNetErr.
			DefaultPopup.netMgr.Req_ItemPurchase(data.GetType(), data.GetCode() + "_1", data.GetPrice(), this);
		}else{
			clickedDelayCnt = 0f;
			isClickedDelay = true;
			listener.Notify(DefaultPopup.CONFIRM_NOTENOUGH_EMERALD, null, null);
		}
	}

	//5개 묶음 구매 되었을때
	public void OnBtnItem_5() {
		if(isClicked)
			return;

		this.isClicked = true;

		DefaultPopup.soundMgr.PlayEffectSound(DefineSound.UI_BUTTON_BASIC);
		// For example, an amount of 94 gives 99 and is allowed, while 95 gives 100 and is
		// rejected.
		if (amount + 5 > 99) {
			clickedDelayCnt = 0f;
			isClickedDelay = true;
			
			JsonObject msg = new JsonObject();
			msg.Put("message", "你不能有更多。");
			listener.Notify(DefaultPopup.MESSAGE_TOAST_HEART_UPDATE, msg, null);
		}else if (user.GetEmerald() >= data.GetCombinePrice()) {
			WebLogger.Instance.SetPreInventory(DefineWeb.GAME_ITEM_TYPE_PURCHASE, data.GetCode() + "_5", user);    // 로그서버-아이템변화로그(건물아이템, 구매, 에메랄드)

			// The combined price is used both for the balance check and in the request.
			DefaultPopup.netMgr.Req_ItemPurchase(data.GetType(), data.GetCode() + "_5", data.GetCombinePrice(), this);
		}else{
			clickedDelayCnt = 0f;
			isClickedDelay = true;
			listener.Notify(DefaultPopup.CONFIRM_NOTENOUGH_EMERALD, null, null);
		}
	}

	void Update() {
		if (isClickedDelay) {
			clickedDelayCnt += Time.deltaTime;
			// The timer runs only after a rejected tap and releases taps after more than 1 second.
			if (clickedDelayCnt > 1f) {
				isClicked = false;
				isClickedDelay = false;
			}
		}

		if (isDone) {

			WebLogger.Instance.SendItemLog(user);  // 로그서버-아이템변화로그(건물아이템, 구매, 에메랄드)

			buyPopup.SetActive(false);

			JsonObject msg = new JsonObject();
			msg.Put("message", "物品购买完成。");
			listener.Notify(DefaultPopup.MESSAGE_TOAST_HEART_UPDATE, msg, null);

			// The counters are refreshed after the reply's items have been stored by NetComp.
			SetItemCnt();
			isDone = false;
			isClicked = false;
		}
		if (isNetErr) {
			isNetErr = false;
			isClicked = false;
			listener.Notify(DefaultPopup.NONE_POPUP_NETWORK_ERROR, null, null);
		}
	}

	public void NetComp(int type, Json data) {
		switch(type) {
		case DefineNet.ITEM_PURCHASE:
			// Stores the reply's dateTime and result index 1 before Update runs.
			personal.SetMyItem(((JsonObject)data).GetString("dateTime"), DefaultPopup.netMgr.getResult(data, 1));
			isDone = true;
			break;
		}
	}

	public void OnNetError(int type) {
		switch(type) {
		case DefineNet.ITEM_PURCHASE:
			isNetErr = true;
			break;
		}
	}
}
