/*
 * Popup for buying a single in-game item chosen by a type from 1 to 5. SetItemBuyPopup fills the
 * name, description, in-game price and sprite from the shop table. OnBtnItem checks emeralds and
 * sends a purchase request whose code has "_INGAME" appended. The reply flags are handled in
 * Update, which notifies the listener with code 35 and the item type on success, or 36 on failure.
 * Once a request is sent, canTouch blocks both buying and closing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class ItemBuyPopup : DefaultPopup, NetListener {

	PopupListener listener;
	PersonalData personal;
	UserPreference user;

	public Text ItemName;
	public Text ItemDec;
	public Image ItemImg;

	Hashtable ShopItem;
	ShopItemData<Template> data;

	bool isSuccess = false;
	bool isFailure = false;
	public ImageFontToolWithIcon item;
	public Button btnClose;

	public Sprite[] items;

	/// <summary>
	/// Kept so that the success notification can report which item was bought.
	/// </summary>
	int curItemType = 0;

	/// <summary>
	/// This class turns it on only in SetItemBuyPopup and off only when a request is sent.
	/// </summary>
	bool canTouch = false;

	public ItemBuyPopup() {}


	public void SetItemBuyPopup(int type, PopupListener l) {
		this.listener = l;
		this.personal = PersonalData.Instance;
		this.user = UserPreference.Instance;
		this.ShopItem = UserPreference.Instance.GetShopItemTable();
		SetPopup(type);
		this.curItemType = type;
		this.canTouch = true;

		this.btnClose.onClick.AddListener(() => {
			Close();
		});
	}

	public override void Raise() {
		listener.Notify(-1, null, null);
	}

	void SetPopup(int type) {
		// The sprite index is type minus 1. A type outside 1 to 5 leaves data and the texts
		// unchanged.
		switch(type) {
		case 1: //블럭 무브7
			data = (ShopItemData<Template>)ShopItem["ITEM_ADD_MOVE7"];
			ItemDec.text = data.GetDescription();
			ItemName.text = data.GetName();
			item.SetNumber(data.GetInGamePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = items[0];
			break;
		case 2: //블럭 히든
			data = (ShopItemData<Template>)ShopItem["ITEM_REMOVE_BLOCK"];
			ItemDec.text = data.GetDescription();
			ItemName.text = data.GetName();
			item.SetNumber(data.GetInGamePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = items[1];
			break;
		case 3: //셔플 아이템
			data = (ShopItemData<Template>)ShopItem["ITEM_SHUFFLE"];
			ItemDec.text = data.GetDescription();
			ItemName.text = data.GetName();
			item.SetNumber(data.GetInGamePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = items[2];
			break;
		case 4: //장애물
			data = (ShopItemData<Template>)ShopItem["ITEM_REMOVE_OBSTACLE"];
			ItemDec.text = data.GetDescription();
			ItemName.text = data.GetName();
			item.SetNumber(data.GetInGamePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = items[3];
			break;
		case 5: //폭탄
			data = (ShopItemData<Template>)ShopItem["ITEM_REMOVE_BOMB"];
			ItemDec.text = data.GetDescription();
			ItemName.text = data.GetName();
			item.SetNumber(data.GetInGamePrice(), "S", "Icon_Emerald");
			ItemImg.sprite = items[4];
			break;
		}
		// Resizes the image to the chosen sprite's native size.
		ItemImg.SetNativeSize();
	}

	void Update() {
		if (isSuccess) {
			isSuccess = false;

			WebLogger.Instance.SendItemLog(user);  // 로그서버-아이템변화로그(건물아이템, 구매, 에메랄드)

			JsonObject data = new JsonObject();
			data.Put("type", this.curItemType);
			// The listener receives the item type under the "type" key.
			listener.Notify(35, data, null);
		}

		if (isFailure) {
			isFailure = false;
			listener.Notify(36, null, null);
		}
	}

	public void NetComp(int type, Json data) {
		switch(type) {
		case DefineNet.ITEM_PURCHASE:
			personal.SetMyItem(((JsonObject)data).GetString("dateTime"), DefaultPopup.netMgr.getResult(data, 1));
			isSuccess = true;
			break;
		}
	}

	public void OnNetError(int type) {
		switch(type) {
		case DefineNet.ITEM_PURCHASE:
			isFailure = true;
			break;
		}
	}

	//=====================================================
	//버튼구매
	//=====================================================
	public void OnBtnItem() {
		if(!canTouch)
			return;
		SoundManager.Instance.PlayEffectSound(DefineSound.UI_BUTTON_BASIC);
		// The check uses the in-game price, the same price the request sends.
		if (user.GetEmerald() < data.GetInGamePrice()) {
			listener.Notify(DefaultPopup.CONFIRM_NOTENOUGH_EMERALD, null, null);
		}else {
			canTouch = false;
			// Code 33 is sent to the listener before the request goes out.
			listener.Notify(33, null, null);
			// The same suffixed code, for example "ITEM_SHUFFLE_INGAME", is used in the log and in
			// the request.
			WebLogger.Instance.SetPreInventory(DefineWeb.GAME_ITEM_TYPE_PURCHASE, data.GetCode() + "_INGAME", user);    // 로그서버-아이템변화로그(건물아이템, 구매, 에메랄드)
			DefaultPopup.netMgr.Req_ItemPurchase(data.GetType(), data.GetCode() + "_INGAME", data.GetInGamePrice(), this);
		}
	}


	//=====================================================
	//닫기
	//=====================================================
	public void Close() {
		// While a request is in flight, the close button does nothing.
		if(!canTouch)
			return;
		SoundManager.Instance.PlayEffectSound(DefineSound.UI_BUTTON_BASIC);
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
}
