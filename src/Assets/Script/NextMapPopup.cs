/*
 * Sells access to the next map for emerald or coin. SetNextMap finds the price for the current map
 * and the next stage code from the last stage code. A button checks funds and sends Req_NextMap.
 * NetComp records the new stage and sets isDone, and Update then shows a completion message and
 * sends POPUP_CALL_NEXT_MAP about 2 seconds later. btnClicked stops a second purchase click.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class NextMapPopup : DefaultPopup, NetListener {

	private PopupListener listener;
	private PersonalData personal;

	public GameObject Basic;
	public GameObject Message;

	public ImageFontToolWithIcon EmeraldCnt;
	public ImageFontToolWithIcon CoinCnt;

	public Text MsgMent;

	private UserPreference user;
	private bool canNext;
	private bool isGoNext;
	private bool btnClicked;
	/// <summary>
	/// First stage of the next map, or empty when the last stage isn't the map's final stage.
	/// </summary>
	private string nextCode;
	private Hashtable stageTbl;
	private StageData<Template> data;

	private bool isDone;
	private bool isFail;

	private float closeCnt;
	private bool timerStart;

	private Hashtable nextMapTbl;
	private NextMapData<Template> nMapData;

	public void SetNextMap(PopupListener l) {
		listener 	= l;
	    personal = Singleton<PersonalData>.Instance;

		canNext 	= false;
		btnClicked	= false;

		Singleton<GameSetting>.Instance.isMapEvent 	= false;

		user 		= Singleton<UserPreference>.Instance;
		nextMapTbl	= user.GetNextMap();
		stageTbl 	= user.GetStageTable();

		string lastStage	= user.GetLastStage();
		nextCode 			= GetNextStageCode ();

		// Characters 6 and 7 of the last stage code give the map number; for example,
		// "STAGE_03_15" gives 3 and the key "NEXT_MAP_3".
		int curMap	= int.Parse(lastStage.Substring(6, 2));
		nMapData	= (NextMapData<Template>)nextMapTbl["NEXT_MAP_" + curMap];

		Debug.Log("NEXT_MAP_" + curMap + " / " + nextMapTbl.Count + " / " + nMapData.GetEmeraldPrice() + " / " + nMapData.GetCoinPrice());

		EmeraldCnt.SetNumber (nMapData.GetEmeraldPrice(), "S", "Icon_Emerald");
		CoinCnt.SetNumber(nMapData.GetCoinPrice(), "S", "Icon_Coin");
		isGoNext 	= false;

		Basic.SetActive (true);
	}

	public override void Raise() {
		listener.Notify (-1, null, null);
	}

	void Update() {
		if (isDone) {
			Basic.SetActive(false);
			Singleton<WebLogger>.Instance.SendItemLog (user);

			MsgMent.text = "您的购买完成。\n转到下一张地图。";
			Message.SetActive (true);

			this.closeCnt	= 0f;
			this.timerStart	= true;

			// The last stage was already changed to nextCode in NetComp, so this resets the new
			// stage's record to zeros.
			data 			= (StageData<Template>)stageTbl[user.GetLastStage()];
			data.SetMyStageInfo(0, 0, 0, 0);

			isGoNext 		= true;
			isDone 			= false;
		}

		// The timer starts only after a purchase, so POPUP_CALL_NEXT_MAP follows the completion
		// message.
		if (timerStart) {
			closeCnt += Time.deltaTime;
			if(closeCnt > 2) {
				timerStart 	= false;
				listener.Notify(Constants.POPUP_CALL_NEXT_MAP, null, null);
			}
		}

		if (isFail) {
			isFail = false;
			listener.Notify(Constants.POPUP_ERROR, null, null);
		}
	}

	/// <summary>
	/// Only a last stage ending in "15" yields a code. For example, "STAGE_03_15" gives
	/// "STAGE_04_01" and "STAGE_09_15" gives "STAGE_10_01", with single-digit maps padded to two
	/// digits.
	/// </summary>
	private string GetNextStageCode() {
		string lastStage	= user.GetLastStage();
		string tail			= lastStage.Substring(9, 2);
		if(!tail.Equals("15")) {
			return string.Empty;
		}

		string next;
		int ns				= int.Parse(lastStage.Substring(6, 2));

		ns++;

		next				= ns.ToString().Length == 1 ? "0" + ns : ns.ToString();
		Debug.Log("Next Popup : " + "STAGE_" + next + "_01");

		return "STAGE_" + next + "_01";
	}

	public void OnBtnEmerald() {
		if (btnClicked)
		{
			return;
		}
		btnClicked = true;

		Singleton<SoundManager>.Instance.PlayEffectSound ("UI_Click01");
		if(user.GetEmerald() >= nMapData.GetEmeraldPrice()) {
			// With no next stage code, only canNext is set and no request is sent. A request is
			// also skipped while netMgr is loading.
			if(nextCode.Length == 0) {
				canNext		= true;
			} else {
				if(!netMgr.IsLoading()) {
					string p    = "NEXTMAP_EMERALD_" + nMapData.GetEmeraldPrice();
					Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", p, user);
					DefaultPopup.netMgr.Req_NextMap(p, nextCode, this);
				}
			}
		} else {
			// The guard is cleared only when funds are short, so the player can try again after
			// topping up.
			btnClicked = false;
			listener.Notify (Constants.POPUP_CALL_LACK_EMERALD, null, null);
		}
	}

	public void OnBtnCoin() {
		if (btnClicked)
		{
			return;
		}
		btnClicked = true;

		Singleton<SoundManager>.Instance.PlayEffectSound ("UI_Click01");
		if(user.GetCoin() >= nMapData.GetCoinPrice()) {
			if(nextCode.Length == 0) {
				canNext		= true;
			} else {
				if(!netMgr.IsLoading()) {
					string p    = "NEXTMAP_COIN_" + nMapData.GetCoinPrice();
					Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", p, user);
					DefaultPopup.netMgr.Req_NextMap(p, nextCode, this);
				}
			}
		} else {
			btnClicked = false;
			JsonObject req	= new JsonObject();
			req.Put("message", "金币不足。");
			listener.Notify (15, req, null);
		}
	}

	/// <summary>
	/// The stage update and the item refresh happen here; the UI change waits for Update through
	/// isDone.
	/// </summary>
	public void NetComp( int type, Json data ) {
		switch (type) {
		case PROTOCOL.REQ_NEXTMAP :
			user.SetLastStage(nextCode);
			personal.SetMyItem(((JsonObject)data).GetString("dateTime"), DefaultPopup.netMgr.getResult(data, 1));
			isDone 		= true;
			break;
		default :
			break;
		}
	}

	/// <summary>
	/// Any failed request, whatever its type, raises the error notice in Update.
	/// </summary>
	public void OnNetError (int type) {
		isFail 			= true;
	}

	public void OnBtnClose() {
		listener.Notify (Constants.POPUP_CLOSE, null, null);
	}
}
