/*
 * Lets the player buy one of three start items, chosen by idx 0, 1 or 2, singly or as a bundle,
 * before entering a map. Initialize reads the shop table and fills the labels. A buy button checks
 * emeralds, records the pre-purchase inventory and sends a purchase request with this popup as the
 * network listener. The network callbacks only set flags, and Update acts on them in a later
 * frame: it logs the purchase, toggles the item's selection in the map popup and notifies code 39
 * with a message. Initialize must run before any button is used, since it sets user, data and idx.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;
using System.Collections;


	public class StartItemBuyPopup : DefaultPopup, NetListener
	{
		PopupListener listener;
		private UserPreference user;
		private PersonalData personal;
		public Text ItemMent,ItemName;
		public Image ItemImg;
		public ImageFontToolWithIcon item_1;
		public ImageFontToolWithIcon item_5;
		
		private Hashtable ShopItem;
		private ShopItemData<Template> data;
		/// <summary>
		/// isDone and isNetErr carry results from the network callbacks to Update, and each is
		/// cleared once it has been handled.
		/// </summary>
		private bool isDone = false, isNetErr = false;
		private int idx;
		private SelectMapPopup selectMapPop;
		private GameObject selectEventMapPop;

		/// <summary>
		/// Blocks a second purchase request while one is pending; it is cleared only after a
		/// successful purchase is handled in Update.
		/// </summary>
		private bool isClicked;

		public void Initialize (int i, SelectMapPopup pop, PopupListener l)
		{
			listener = l;
			user = Singleton<UserPreference>.Instance;
			personal = Singleton<PersonalData>.Instance;
			idx = i;
			selectMapPop = pop;
			isClicked = false;
			this.isDone = false;
			ShopItem = user.GetShopItemTable();
			SetPopup();
		}

		private void SetPopup ()
		{
			// Each branch differs only in the shop key and the sprite path. An idx outside 0 to 2
			// leaves data unset, so the buy buttons then only play the click sound.
			if(idx.Equals(0))
			{
				data = (ShopItemData<Template>)ShopItem["ITEM_ADD_MOVE5"];
				ItemMent.text = data.GetDescription();
				ItemName.text = data.GetName();
				item_1.SetNumber(data.GetPrice(),"S","Icon_Emerald");
				item_5.SetNumber(data.GetCombinePrice(),"S","Icon_Emerald");
				ItemImg.sprite = Resources.Load("M/Item_Move5", typeof(Sprite)) as Sprite;
			}
			else if(idx.Equals(1))
			{
				data = (ShopItemData<Template>)ShopItem["ITEM_GOLDBLOCK"];
				ItemMent.text = data.GetDescription();
				ItemName.text = data.GetName();
				item_1.SetNumber(data.GetPrice(),"S","Icon_Emerald");
				item_5.SetNumber(data.GetCombinePrice(),"S","Icon_Emerald");
				ItemImg.sprite = Resources.Load("M/Item_GoldBlock", typeof(Sprite)) as Sprite;
			}
			else if(idx.Equals(2))
			{
				data = (ShopItemData<Template>)ShopItem["ITEM_SPECIALBLOCK"];
				ItemMent.text = data.GetDescription();
				ItemName.text = data.GetName();
				item_1.SetNumber(data.GetPrice(),"S","Icon_Emerald");
				item_5.SetNumber(data.GetCombinePrice(),"S","Icon_Emerald");
				ItemImg.sprite = Resources.Load("M/Item_Special", typeof(Sprite)) as Sprite;
			}
		}

		public override void Raise ()
		{
			listener.Notify(-1);
		}
		
		public void CloseBtnItemPurchasePopup ()
		{
			Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
			listener.Notify(Constants.POPUP_CLOSE);
		}

		void Update() 
		{
			// After a purchase completes, this logs it, refreshes the item count, flips both the
			// ItemUse flag and the check mark for idx, and then resets the flags so this runs
			// once.
			if(this.isDone) {

				// 로그 보내자.
				Singleton<WebLogger>.Instance.SendItemLog(user);
				
				selectMapPop.GetItemCnt();
				//아이템 체크 변경.
				selectMapPop.ItemUse[idx] = !selectMapPop.GetComponent<SelectMapPopup>().ItemUse[idx];
				selectMapPop.ItemCheck[idx].SetActive(!selectMapPop.ItemCheck[idx].activeSelf);
				
				this.isDone = false;
				isClicked = false;

				JsonObject extra = new JsonObject();
				extra.Put("message", "物品购买完成。");
				listener.Notify(39, extra);
			}
			if(this.isNetErr) {
				this.isNetErr = false;

				listener.Notify(Constants.POPUP_ERROR);
			}
		}

		/// <summary>
		/// Only REQ_ITEMPURCHASE is handled. The item and its timestamp are stored here, and the UI
		/// follow-up is left to Update.
		/// </summary>
		public void NetComp(int type, Json data)
		{
			switch(type) {
				case PROTOCOL.REQ_ITEMPURCHASE:	// 아이템 구매, 변경
					personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 1));
					this.isDone = true;
					break;
			}
		}
		
		/// <summary>
		/// A purchase failure sets isNetErr, and Update then sends POPUP_ERROR.
		/// </summary>
		public void OnNetError(int type)
		{
			switch(type) {
				case PROTOCOL.REQ_ITEMPURCHASE:	// 아이템 구매, 변경
					this.isNetErr = true;
					break;
			}
		}

		/// <summary>
		/// Single purchase at data.GetPrice(). The affordability check uses fixed numbers per idx
		/// (5, 7 and 5) rather than the price read from data, so the two can differ.
		/// </summary>
		public void OnBtnItem_1()
		{
			Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
			if (idx.Equals(0))
			{
				// If there are too few emeralds, the listener is asked to show the lack-of-emerald
				// popup, and no request is sent.
				if (user.GetEmerald () >= 5) {
					if (!isClicked) {
						isClicked = true;

						Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "ITEM_ADD_MOVE5_1", user);

						// The product key is the shop key plus a _1 suffix; the bundle button
						// below uses _5.
						netMgr.Req_ItemPurchase(data.GetType(), "ITEM_ADD_MOVE5_1", data.GetPrice(), this);
					}
				} else {
					listener.Notify(Constants.POPUP_CALL_LACK_EMERALD);
				}
			}
			else if(idx.Equals(1))
			{
				if (user.GetEmerald () >= 7){
					if (!isClicked) {
						isClicked = true;

						Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "ITEM_GOLDBLOCK_1", user);

						netMgr.Req_ItemPurchase(data.GetType(), "ITEM_GOLDBLOCK_1", data.GetPrice(), this);
					}
				} else {
					listener.Notify(Constants.POPUP_CALL_LACK_EMERALD);
				}
			}
			else if(idx.Equals(2))
			{
				if (user.GetEmerald () >= 5){
					if (!isClicked) {
						isClicked = true;

						Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "ITEM_SPECIALBLOCK_1", user);

						netMgr.Req_ItemPurchase(data.GetType(), "ITEM_SPECIALBLOCK_1", data.GetPrice(), this);
					}
				} else {
					listener.Notify(Constants.POPUP_CALL_LACK_EMERALD);
				}
			}
		}

		/// <summary>
		/// Bundle purchase at data.GetCombinePrice(). The emerald checks use fixed thresholds of
		/// 20, 28 and 20 for idx 0, 1 and 2.
		/// </summary>
		public void OnBtnItem_5()
		{
			Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
			//Buy the item_5.
			if (idx.Equals(0))
			{
				if (user.GetEmerald () >= 20) {
					if (!isClicked) {
						isClicked = true;

						Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "ITEM_ADD_MOVE5_5", user);

						netMgr.Req_ItemPurchase(data.GetType(), "ITEM_ADD_MOVE5_5", data.GetCombinePrice(), this);
					}
				} else {
					listener.Notify(Constants.POPUP_CALL_LACK_EMERALD);
				}
			}
			else if(idx.Equals(1))
			{
				if (user.GetEmerald () >= 28){
					if (!isClicked) {
						isClicked = true;

						Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "ITEM_GOLDBLOCK_5", user);

						netMgr.Req_ItemPurchase(data.GetType(), "ITEM_GOLDBLOCK_5", data.GetCombinePrice(), this);
					}
				} else {
					listener.Notify(Constants.POPUP_CALL_LACK_EMERALD);
				}
			}
			else if(idx.Equals(2))
			{
				if (user.GetEmerald () >= 20){
					if (!isClicked) {
						isClicked = true;

						Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "ITEM_SPECIALBLOCK_5", user);

						netMgr.Req_ItemPurchase(data.GetType(), "ITEM_SPECIALBLOCK_5", data.GetCombinePrice(), this);
					}
				} else {
					listener.Notify(Constants.POPUP_CALL_LACK_EMERALD);
				}
			}
		}
	}
