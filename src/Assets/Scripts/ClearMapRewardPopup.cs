/*
 * Shows the reward for clearing one map and lets the player claim it. SetClearMapReward stores the
 * map index and medal counts and looks up the map's mission, then Raise asks the server which item
 * the reward is. The network callbacks only raise flags, and Update turns them into work on the
 * next frame: filling in the reward display, forwarding a claimed reward to the listener, or
 * reporting an error. GetReward sends the claim request for the same reward code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TORLATIA.Net.JsonBase;

public class ClearMapRewardPopup : DefaultPopup, NetListener {
	// 리스너
	private PopupListener listener;

	public Image rewardItem;
	public GameObject countBack;
	public Text itemCount;
	public GameObject rewardIcon;
	public ImageFontTool goldCnt;
	public ImageFontTool silverCnt;
	public ImageFontTool bronzeCnt;
	public Text totalCnt;
	public GameObject BtnReward;
	public GameObject BtnNotReward;

	private int mapIndex;
	private string rewardCode;
	private int gold;
	private int silver;
	private int bronze;
	private string total;
	private bool isRewardBtn;
	private bool isCheckReward;  
	private bool isClicked;
	
	private string itemCode;
	private int itemAmount;
	private string spriteName;
	private bool compRewardItem;
	private bool getRewardComp;
	private bool isNetErr;

	// 맵 클리어 보상 정보 설정
	public void SetClearMapReward(int idx, bool isClear, int g, int s, int b, PopupListener l) {
		listener = l;
		
		mapIndex = idx;
		rewardCode = "MAP_CLEAR_" + idx;
		MissionData<Template> info = (MissionData<Template>)Singleton<UserPreference>.Instance.GetMissionTbl()[rewardCode];

		gold = g;
		silver = s;
		bronze = b;
		// Gold, silver and bronze weigh 3, 2 and 1, and the integer sum is formed before the
		// string join, so 3 gold, 5 silver and 2 bronze give "21/45".
		total = gold * 3 + silver * 2 + bronze + "/45";
		
		// Set only when the mission is not yet marked clear and there are 15 golds, the count that
		// alone reaches 45; Raise sends this flag with the reward item request.
		isCheckReward = !info.IsClear() && gold == 15;

		isRewardBtn = isClear;
		// Re-arms GetReward, which ignores every click after the first until this runs again.
		isClicked = false;
	}

	public override void Raise() {
		listener.Notify(-1, null, null);
		netMgr.Req_ClearRewardItem(rewardCode, isCheckReward, this);
	}

	public void NetComp(int type, Json data) {
		switch (type) {
			case PROTOCOL.REQ_CLEARREWARD_ITEM:
				JsonObject obj = (JsonObject)((JsonArray)netMgr.getResult(data, 0)).Get(0);

				itemCode = obj.GetString("code");
				itemAmount = obj.GetInt("minAmount");
				compRewardItem = true;
				break;
			case PROTOCOL.REQ_GET_CLEARREWARD:
				getRewardComp = true;
				break;
		}
	}

	public void OnNetError(int type) {
		switch (type) {
			case PROTOCOL.REQ_CLEARREWARD_ITEM:
				isNetErr = true;
				break;
			case PROTOCOL.REQ_GET_CLEARREWARD:
				isNetErr = true;
				break;
		}
	}

	/// <summary>
	/// Each flag is cleared before it is handled, so a result is acted on once. The claim notice
	/// carries the spriteName and itemAmount left by SetRewardItem, so the item request must have
	/// completed first.
	/// </summary>
	private void Update() {
		if (compRewardItem) {
			compRewardItem = false;
			SetRewardItem();
		}
		if (getRewardComp) {
			getRewardComp = false;

			JsonObject param = new JsonObject();
			param.Put("mapIndex", mapIndex);
			param.Put("spriteName", spriteName);
			param.Put("itemAmount", itemAmount);
			listener.Notify(Constants.POPUP_CLEAR_MAP_GET_REWARD, param, null);
		}

		if (isNetErr) {
			isNetErr = false;
			listener.Notify(Constants.POPUP_ERROR, null, null);
		}
	}

	private void SetRewardItem() {
		goldCnt.SetNumber(gold);
		silverCnt.SetNumber(silver);
		bronzeCnt.SetNumber(bronze);
		totalCnt.text = total;

		// 보상 정보 얻기
		spriteName = "";

		// Item codes not listed here leave spriteName empty.
		switch (itemCode) {
			case "TICKET_GAMBLE_CHARACTER":
				spriteName = "Icon_Character"; break;
			case "TICKET_GAMBLE_CHARACTER_HIGH":
				spriteName = "Icon_Character_High"; break;
			case "EMERALD":
				spriteName = "Icon_emerald"; break;
			case "ROLLKEY":
				spriteName = "Icon_rollkey"; break;
			case "ITEM_GOLDBLOCK":
				spriteName = "Item_GoldBlock"; break;
			case "ITEM_SPECIALBLOCK":
				spriteName = "Item_Special"; break;
			case "ITEM_REMOVE_BLOCK":
				spriteName = "Item_Hammer"; break;
			case "ITEM_REMOVE_OBSTACLE":
				spriteName = "Item_Eraser"; break;
			case "ITEM_REMOVE_BOMB":
				spriteName = "Item_Bomb"; break;
			case "ITEM_ADD_MOVE5":
				spriteName = "Item_Move5"; break;
			case "ITEM_ADD_MOVE7":
				spriteName = "Item_Move7"; break;
			case "ITEM_SHUFFLE":
				spriteName = "Item_Sufflle"; break;
			case "COIN":
				spriteName = "Icon_coin"; break;
			case "HEART_INFINITE":
				// Only 60, 120 and 180 pick an icon, and any other amount leaves spriteName empty;
				// the amount is then forced to 1, which hides the count badge and is also what the
				// claim notice later sends.
				switch (itemAmount) {
					case 60:
						spriteName = "Icon_FreeHeart_1h"; break;
					case 120:
						spriteName = "Icon_FreeHeart_2h"; break;
					case 180:
						spriteName = "Icon_FreeHeart_3h"; break;
				}
				itemAmount = 1;
				break;
		}

		rewardItem.sprite = Resources.Load("L/" + spriteName, typeof(Sprite)) as Sprite;
		countBack.SetActive(itemAmount > 1);
		itemCount.text = itemAmount > 1 ? itemAmount + "" : "";

		rewardIcon.SetActive(true);

		BtnReward.SetActive(isRewardBtn);
		BtnNotReward.SetActive(!isRewardBtn);
	}

	// 보상받기 버튼 OnClick
	public void GetReward() {
		if (isClicked) {
			return;
		} else {
			isClicked = true;
		}
		
		netMgr.Req_GetClearReward(rewardCode, this);
	}

	// 맵클리어 보상 안내창 닫기 버튼 OnClick
	public void CloseClearMapReward() {
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
	
}
