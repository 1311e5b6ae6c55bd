/*
 * Sets up the pre-play popup for a regular stage numbered idx and starts that stage once the
 * server confirms. SetSelectMap must run first to fill the shared fields. Stages come 15 to a
 * chapter: getStageCode turns idx into the stage-table key, and GetNextStageCode advances a key,
 * rolling over after stage 15. The challenge button sends a play-start request. NetComp stores the
 * server time and raises isGamePlay, and Update then runs SetStageInfo, which writes the stage
 * into GameSetting and asks the listener to start play.
 */
using System;
using UnityEngine;
using TORLATIA.Net.JsonBase;
using UnityEngine.UI;
using System.Collections;


public class SelectMapPopup : DefaultPopup, NetListener
{
	private PopupListener listener;

    public GameObject RwdTag;
	public Image RwdItem;
	public GameObject[] ItemCheck;

	public ImageFontTool[] PlayItem;
	public GameObject[] Cnt0;
	/// <summary>
	/// Stock per item slot from GetItemCnt; OnClickItem reads it to choose between buying an item
	/// and toggling it.
	/// </summary>
	private int[] ItemCnt = new int[3];
	public bool[] ItemUse = new bool[3];

	public ImageFontTool stageNum;

	/// <summary>
	/// Shown instead of usable item slots while idx is 15 or less.
	/// </summary>
	public GameObject[] ItemLock;
	public GameObject[] ItemOpen;

	public MissionInfo[] missions;
	public Sprite[] missionSprite;

	private UserPreference user;
	private PersonalData personal;
	private bool isGamePlay = false;
	private Hashtable ShopItem;

	private int idx;
	private StageData<Template> stageData;
	/// <summary>
	/// Blocks a second play-start request until SetStageInfo clears it after a successful start.
	/// </summary>
	private bool isClicked = false;
	private bool isNetErr = false;

	private string startTime;

	public void SetSelectMap (int n, PopupListener l)
	{
		listener = l;
		idx = n;
		isClicked = false;
		isGamePlay = false;
		user = Singleton<UserPreference>.Instance;
		personal = Singleton<PersonalData>.Instance;
		ShopItem = user.GetShopItemTable ();
		SetPopup ();
	}

	private void SetPopup ()
	{
        // For example, idx 17 looks up "STAGE_02_02".
        stageData = (StageData<Template>)user.GetStageTable()[getStageCode(idx)];
        Debug.Log("SelectMap Popup : " + getStageCode(idx));

		JsonArray missionJ = Singleton<MapLoader>.Instance.GetStageMission (idx);
		SetMissionInfo (missionJ);

		// Up to idx 15 the three item slots show locks, and OnClickItem returns early, so no item
		// can be chosen. Later stages only clear the check marks.
		if (idx <= 15) {
			for (int i = 0; i < 3; i++) {
				ItemLock [i].SetActive (true);
				ItemOpen [i].SetActive (false);
			}
		} else {
			for (int i = 0; i < ItemCheck.Length; i++)
				ItemCheck [i].SetActive (false);
		}

		// Three stars hides the reward tag. Otherwise the icon comes from "M/Icon_" plus the
		// lowercased first segment that strEdit cuts from the reward code.
		if (stageData.GetStar () == 3) {
			RwdTag.SetActive (false);
		} else {
			RwdItem.sprite = Resources.Load ("M/Icon_" + strEdit (stageData.GetRewardCode ()) [0].ToLower(), typeof(Sprite)) as Sprite;
		}
		stageNum.SetNumber (idx);
		GetItemCnt ();
	}

    public override void Raise()
    {
        listener.Notify(-1, null, null);
    }

	/// <summary>
	/// Runs the work raised by network callbacks in the frame loop; each flag is cleared first, so
	/// each callback is handled once.
	/// </summary>
	void Update(){
		if (isGamePlay) {
			isGamePlay = false;
			SetStageInfo ();
		}

		if (isNetErr) {
			isNetErr = false;
			listener.Notify (Constants.POPUP_ERROR , null , null);		// Error처리
		}
	}

	private void SetStageInfo ()
	{
		Hashtable CharTbl = user.GetCharacterTbl ();
		CharacterData<Template> myChr = (CharacterData<Template>)CharTbl [ user.GetSelectCharacter () ];

		// The four branches cover every pairing of GetState being zero or not with idx being a
		// multiple of 15, so one runs. Only an uncleared stage that is not a multiple of 15 gets a
		// next-stage code. The friend challenger table is passed only while GetState is 0; cleared
		// stages get an empty table. A cleared stage keeps its reward code only while
		// GetRewardState is 0. For example, an uncleared idx 30 gets no next code but keeps its
		// friends table.
		if (stageData.GetState () == 0 && idx % 15 != 0) {
			Debug.Log ("SetStageInfo : 1");
			Singleton<GameSetting>.Instance.SetStageCode (
				stageData.GetCode (),
				GetNextStageCode (stageData.GetCode ()),
				stageData.GetRewardCode (),
				stageData.GetStar (),
				myChr.GetScoreAbility ());
			Singleton<GameSetting>.Instance.SetChallenger (
				stageData.GetChallengeFriendTbl ());
		} else if (stageData.GetState () != 0 && idx % 15 != 0) {	// 클리어 했는데, 15판은 아닌 경우
			Debug.Log ("SetStageInfo : 2");
			if (stageData.GetRewardState () == 0) {
				Singleton<GameSetting>.Instance.SetStageCode (
					stageData.GetCode (),
					string.Empty,
					stageData.GetRewardCode (),
					stageData.GetStar (),
					myChr.GetScoreAbility ());
			} else {
				Singleton<GameSetting>.Instance.SetStageCode (
					stageData.GetCode (),
					string.Empty,
					string.Empty,
					stageData.GetStar (),
					myChr.GetScoreAbility ());
			}
			Singleton<GameSetting>.Instance.SetChallenger (new Hashtable ());
		} else if (stageData.GetState () == 0 && idx % 15 == 0) {
			Debug.Log ("SetStageInfo : 3");
			Singleton<GameSetting>.Instance.SetStageCode (
				stageData.GetCode (),
				string.Empty,
				stageData.GetRewardCode (),
				stageData.GetStar (),
				myChr.GetScoreAbility ());
			Singleton<GameSetting>.Instance.SetChallenger (
				stageData.GetChallengeFriendTbl ());
		} else if (stageData.GetState () != 0 && idx % 15 == 0) {
			Debug.Log ("SetStageInfo : 4");
			if (stageData.GetRewardState () == 0) {
				Singleton<GameSetting>.Instance.SetStageCode (
					stageData.GetCode (),
					string.Empty,
					stageData.GetRewardCode (),
					stageData.GetStar (),
					myChr.GetScoreAbility ());
			} else {
				Singleton<GameSetting>.Instance.SetStageCode (
					stageData.GetCode (),
					string.Empty,
					string.Empty,
					stageData.GetStar (),
					myChr.GetScoreAbility ());
			}
			Singleton<GameSetting>.Instance.SetChallenger (new Hashtable ());
		}

		// Every GameSetting value, startTime included, is in place before the listener is told to
		// start play; isMapEvent is false here, where the event popup sets it true.
		Singleton<GameSetting>.Instance.SetStageNo (idx);
		Singleton<GameSetting>.Instance.isEnterGame = true;
		Debug.Log (Singleton<GameSetting>.Instance.GetCurStageCode ());
		Debug.Log (Singleton<GameSetting>.Instance.GetNextStageCode ());
		Debug.Log (Singleton<GameSetting>.Instance.GetCurStageReward ());
		Debug.Log (ItemUse [0] + " " + ItemUse [1] + " " + ItemUse [2]);

		isClicked = false;
        Singleton<GameSetting>.Instance.isMapEvent = false;
        Singleton<GameSetting>.Instance.SetStartTime(startTime);

		listener.Notify (Constants.POPUP_CALL_PLAY_GAME , null , null);
	}

	/// <summary>
	/// Multiples of 15 are the last stage of the previous chapter, so idx 30 gives "STAGE_02_15",
	/// not "STAGE_03_00". Other values use chapter idx / 15 + 1 and stage idx % 15: idx 17 gives
	/// "STAGE_02_02", and idx 5 gives "STAGE_01_05". Numbers below 10 are padded to two digits.
	/// </summary>
	private string  getStageCode (int idx)
	{
		string tmpStr = string.Empty;

		if (idx % 15 == 0) {
			int frontNum = idx / 15;
			int backNum = 15;
			string frontStr = frontNum.ToString().Length == 1 ? "0" + frontNum : frontNum.ToString();
			tmpStr = "STAGE_" + frontStr + "_" + backNum;
		}
		else {
			int frontNum = (idx / 15) + 1;
			int backNum = idx % 15;
			string frontStr = frontNum.ToString().Length == 1 ? "0" + frontNum : frontNum.ToString();
			string backStr = backNum.ToString().Length == 1 ? "0" + backNum : backNum.ToString();
			tmpStr = "STAGE_" + frontStr + "_" + backStr;
		}

		return tmpStr;
	}

	/// <summary>
	/// Reads the chapter from characters 6–7 and the stage from 9–10, so the key must have the form
	/// "STAGE_NN_NN". For example, "STAGE_01_05" gives "STAGE_01_06", and "STAGE_02_15" rolls over
	/// to "STAGE_03_01".
	/// </summary>
	private string GetNextStageCode (string str)
	{
		string tmpStr = str.Substring (6, 2);
		string backStr;
		int frontNum, backNum;
		frontNum = int.Parse (str.Substring (6, 2));
		backNum = int.Parse (str.Substring (9, 2));

		if (backNum == 15) {
			backNum = 1;
			frontNum++;
		} else {
			backNum++;
		}

		backStr = backNum.ToString().Length == 1 ? "0" + backNum : backNum.ToString();
		tmpStr = frontNum.ToString().Length == 1 ? "0" + frontNum : frontNum.ToString();
		return "STAGE_" + tmpStr + "_" + backStr;
	}

	/// <summary>
	/// The first len of the four slots are shown with their type, sprite and goal; the rest are
	/// hidden.
	/// </summary>
	private void SetMissionInfo (JsonArray arr)
	{
		int len = arr.Size ();
		int[] missionArr = new int[len];
		int[] missionGoal = new int[len];
		for (int i = 0; i < len; ++i) {
			JsonObject mission = (JsonObject)arr.Get (i);
			int type = mission.GetInt ("type");
			int goal = mission.GetInt ("goal");
			missionArr [i] = type;
			missionGoal [i] = goal;
		}
		for (int i = 0; i < 4; ++i) {
			if (i < len) {
				missions [i].gameObject.SetActive (true);
				missions [i].SetMissionData (missionArr [i], missionSprite [missionArr [i]], missionGoal [i]);
				// Centres the row at 100 units apart: for len = 3 the slots land at x = -100, 0
				// and 100.
				float x = (1 - len) * 50 + 100 * i;
				missions [i].transform.localPosition = new Vector3 (x, -55, 0);
			} else {
				missions [i].gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Removes the first six characters and splits the rest on '_'.
	/// </summary>
	private string[] strEdit (string str)
	{
		string tmpStr = str.Substring (6);
		return tmpStr.Split ('_');
	}

	/// <summary>
	/// Slots 0 to 2 map to ITEM_ADD_MOVE5, ITEM_GOLDBLOCK and ITEM_SPECIALBLOCK. A zero amount
	/// shows the Cnt0 marker instead of a count, and every amount is cached in ItemCnt.
	/// </summary>
	public void GetItemCnt ()
	{
        for (int i = 0; i < PlayItem.Length; ++i)
        {
            if (i.Equals(0))
            {
                ShopItemData<Template> shopItem = (ShopItemData<Template>)ShopItem["ITEM_ADD_MOVE5"];
                if (shopItem.GetAmount() == 0)
                {
                    Cnt0[i].SetActive(true);
                }
                else
                {
                    Cnt0[i].SetActive(false);
                    PlayItem[i].SetNumber(shopItem.GetAmount());
                }
                ItemCnt[i] = shopItem.GetAmount();
            }
            else if (i.Equals(1))
            {
                ShopItemData<Template> shopItem = (ShopItemData<Template>)ShopItem["ITEM_GOLDBLOCK"];
                if (shopItem.GetAmount() == 0)
                {
                    Cnt0[i].SetActive(true);
                }
                else
                {
                    Cnt0[i].SetActive(false);
                    PlayItem[i].SetNumber(shopItem.GetAmount());
                }
                ItemCnt[i] = shopItem.GetAmount();
            }
            else if (i.Equals(2))
            {
                ShopItemData<Template> shopItem = (ShopItemData<Template>)ShopItem["ITEM_SPECIALBLOCK"];
                if (shopItem.GetAmount() == 0)
                {
                    Cnt0[i].SetActive(true);
                }
                else
                {
                    Cnt0[i].SetActive(false);
                    PlayItem[i].SetNumber(shopItem.GetAmount());
                }
                ItemCnt[i] = shopItem.GetAmount();
            }
		}
	}

	public void OnClickItem (string n)
	{
        Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");

		if (idx <= 15) {    // 1장은 제외
			return;
		}

		// The UI passes a 1-based slot. With no stock, the buy-item popup is requested with
		// itemIdx; otherwise the use flag and the check mark flip together.
		int i = int.Parse (n) - 1;
		if (ItemCnt [i] == 0) {
			JsonObject j = new JsonObject ();
			j.Put ("itemIdx", i);
			listener.Notify (Constants.POPUP_CALL_BUY_ITEM_1, j, this.gameObject);
        } else {
            ItemUse[i] = !ItemUse[i];
            ItemCheck[i].SetActive(!ItemCheck[i].activeSelf);
        }
		
	}

    public void OnClickChallenge()
    {
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
        // No hearts sends the player to the heart shop instead of starting a request.
        if (user.GetHeart() == 0)
            listener.Notify(Constants.POPUP_CALL_HEART_SHOP, null, null);
        else if (!isClicked)
        {
            isClicked = true;
            Singleton<WebLogger>.Instance.SetPreInventory(string.Empty, string.Empty, user);
            Singleton<GameSetting>.Instance.SetUseItem(ItemUse);
            netMgr.Req_PlayStart(user.GetShopItemTable(),this);
        }
    }

    #region NetListener implementation

    public void NetComp(int type, Json data)
    {
        switch (type)
        {
            case PROTOCOL.REQ_PLAYSTART :
			{
				// Saves the server time for SetStageInfo, passes the last results entry to
				// PersonalData, then lets Update finish the start.
				startTime = ((JsonObject)data).GetString ("dateTime");
				JsonArray results = (JsonArray)((JsonObject)data).Get("results");
				int idx = results.Size () - 1;
				personal.SetMyItem (startTime, netMgr.getResult (data, idx));
                isGamePlay = true;
			}
            break;
        }
    }

    public void OnNetError(int type)
    {
        switch (type)
        {
            case PROTOCOL.REQ_PLAYSTART :
                isNetErr = true;
            break;
        }
    }

	#endregion


	public void CloseSelectMapPopup ()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound ("UI_Click01");
		listener.Notify (Constants.POPUP_CLOSE, null, null);
	}

}
