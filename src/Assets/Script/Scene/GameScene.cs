/*
 * Runs one puzzle stage scene. On Awake it picks up the shared singletons and registers for focus,
 * network and SDK callbacks. The preloader then calls PreLoadingStart and PreLoadingEnd to build
 * the map, character, items and board, and to fade in. Play is a state machine on curPhase: popups
 * report choices through Notify with integer codes, and the board manager calls back through
 * CheckAfterPhase, CheckBeforeControl, SubtractRemainTurn and GetPoint. Player input counts only
 * while the phase is Control and no forced pause is shown. NetComp and OnNetError only set flags
 * that Update turns into popups on a later frame, and a stage ends in OpenSuccess or OpenFailure,
 * which log the play and leave through GoTitle.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TORLATIA.Net.JsonBase;

/// <summary>
/// Implements the listener interfaces so that the preloader, popups, the wait icon, the network
/// manager and the SDK helper can all call back into the same scene object.
/// </summary>
public class GameScene : DefaultScene, WaitListener, PreLoadingListener, PopupListener, NetListener, SDKListener
{
	/// <summary>
	/// Set in SetData when GameSetting supplies test map text; results then skip logging and
	/// GoTitle loads the "Test" scene instead of the main scene.
	/// </summary>
	private bool isMapTest = false;
	public PreLoading preLoading;
	public GameObject preLoadingObj;
	public Fade fade;
	public Text tip;
	public Text shadow;
	public GameObject StageName;
	public Ticker ticker;
	private GameSetting setting;
	private SoundManager soundMgr;
	private NetManager netMgr;
	private UserPreference user;
	public Camera uiCamera;

	public GameObject mapBase;
	public GameObject characterBase;
	public SpotManager spotMgr;
	public GameObject itemBoard;
	public GameObject fakeItemBoard;
	public ScoreManager scoreMgr;
	public MissionManager missionMgr;
	public PopupManager popupMgr;
	public APaymentHelperDemo sdkHelper;
	/// <summary>
	/// Target for SDK responses. Notify code 64 points it at a popup's SDKListener and code 61
	/// restores the scene; ResSDK forwards only while it is something other than this scene.
	/// </summary>
	private SDKListener curSDKListener;

	public GameObject turnBase;
	public GameObject scoreBoard;
	public GameObject uiPanel;
	public GameObject effectBase;
	public GameObject popupBase;

	private enum Phase
	{
		Loading,
		MissionInfo,
		Tutorial,
		Hammer,
		Sholve,
		Control,
		Change,
		Down,
		Item,
		Shuffle,
		Bonus,
		Clear,
		Die,
		Result,
	}
	
	private int stageIdx;
	private int emeraldCnt;
	/// <summary>
	/// Four score thresholds read from the stage JSON (grade1, grade2, grade3, gradeMax);
	/// curPointGoalCnt counts how many of them the score has passed.
	/// </summary>
	private int[] pointGoal;
	private int remainMove;
	private int curScore;
	private int curPointGoalCnt;
	/// <summary>
	/// Keeps the fractional score from bonus percentages; curScore is always its truncated integer
	/// value.
	/// </summary>
	private float realScore;
	private float bonusRate;
	
	public Text item1Cnt;
	public Text item2Cnt;
	public Text item3Cnt;
	public Text item4Cnt;
	public Text item5Cnt;
	public GameObject item1Plus;
	public GameObject item2Plus;
	public GameObject item3Plus;
	public GameObject item4Plus;
	public GameObject item5Plus;

	/// <summary>
	/// Owned counts of the five in-game items, index 0 to 4 for buttons 1 to 5; filled from the
	/// shop table only for stages above 15.
	/// </summary>
	private int[] useItemCnt = new int[5];
	/// <summary>
	/// Per-item counters passed to the use and select popups and raised by one on each use.
	/// </summary>
	private int item1UseCnt;
	private int item2UseCnt;
	private int item3UseCnt;
	private int item4UseCnt;
	private int item5UseCnt;
	/// <summary>
	/// Passed to the continue popup and raised after each offer; it starts at 1 past stage 15 and
	/// at 4 otherwise.
	/// </summary>
	private int item6UseCnt;
	private bool canUseItem;

	private int comboCnt;
	
	[HideInInspector]
	public bool isEmeraldPurchase;

	public GameObject forcedPausePopup;
	private bool isForcedPause;

	private bool isTutorial;
	private int tutorialCnt;
	private int tutorialIdx;
	private string[] tutorialMent;
	private int[] tutorialType;
	private int[] tutorialFocusLoc;
	private int[] tutorialArriveLoc;
	private float[] tutorialDelay;
	private string[] tutorialImg;
	private const int TUTORIAL_TYPE_BLOCK = 0;
	private const int TUTORIAL_TYPE_OBSTACLE = 1;
	private const int TUTORIAL_TYPE_MISSION = 2;
	private const int TUTORIAL_TYPE_NONE = 3;
	private const int TUTORIAL_TYPE_START = 4;
	private const int TUTORIAL_TYPE_CHECKBOX = 5;

	/// <summary>
	/// Per-play usage counters sent by SendGameLog: 0 to 4 follow the in-game items in useItemCnt
	/// order, and 5 to 7 record the three pre-game choices.
	/// </summary>
	private int[] itemUseCnt = new int[8];

	//캐릭터
	private Character character;
	/// <summary>
	/// skillType from the character data chooses when character.Skill runs; for the each-turn type,
	/// skillProbability acts as the number of moves between triggers.
	/// </summary>
	private int skillType = 0;
	private int skillProbability = 0;
	private const int SKILL_TYPE_FIRST = 1;
	private const int SKILL_TYPE_EACHTURN = 2;
	private const int SKILL_TYPE_MOVEBLOCK = 3;
	private const int SKILL_TYPE_MATCHGOLDBLOCK = 4;
	private const int SKILL_TYPE_BOMB = 5;
	private const int SKILL_TYPE_ZEROTURN = 6;
	private const int SKILL_TYPE_PASSIVE = 7;

	/// <summary>
	/// Used by the gold-block skill type: set from outside and consumed once by
	/// CheckCharacterSkillBeforeControl.
	/// </summary>
	public bool checkSkill;
	private int skillTurnCount;
	

	private bool isComp;
	private bool isEndErr;
	private Phase curPhase;
	
	private bool isClose;
	private string closeMsg;
	private bool isTicker;
	private string tickerMsg;
	
	/// <summary>
	/// Play log payload, started in SetPreGameData and completed with result, move count, score and
	/// item use at the end of the stage.
	/// </summary>
	private JsonObject gameDataObj;
	private int moveCnt;
	private JsonArray spotArr;
	private JsonArray squareArr;
	private bool initBlock;
	/// <summary>
	/// Number of square rotations still running; control is handed back only once it returns to
	/// zero.
	/// </summary>
	private int squareCnt;
	/// <summary>
	/// One-shot flag so the low-moves warning sound plays at most once per scene.
	/// </summary>
	private bool warning;
	/// <summary>
	/// Remembers whether the continue offer came from a bomb, so ContinueComp also clears bombs.
	/// </summary>
	private bool isBomb;
	private string curStageCode;
	private string nextStageCode;
	private string curStageReward;
	private GameObject waitIcon;

	void Awake()
	{
		uiCamera.orthographicSize = Context.ORTHOGRAPHICS_SIZE;
		user = Singleton<UserPreference>.Instance;
		// This is a subscription to an event reached through the class, so every path that leaves
		// the scene (GoBackLoading and GoTitle) unsubscribes before loading another level.
		ApplicationStateManager.AfterApplicationFocus += AfterApplicationFocus;
		isForcedPause = false;
		fade.Initialize();
		SetTip();
		preLoadingObj.SetActive(true);

		setting = Singleton<GameSetting>.Instance;
		soundMgr = Singleton<SoundManager>.Instance;
		netMgr = Singleton<NetManager>.Instance;
		sdkHelper.setListener(this);
		netMgr.SetListener(this);

		// Without the title scene's loading flag, the player is sent straight back to the title.
		if (!TitleScene.isLoading)
		{
			GoBackLoading();
			return;
		}
	}

	void Start()
	{
		curPhase = Phase.Loading;
		curSDKListener = this;
		preLoading.StartLoading(this);
	}

	/// <summary>
	/// Ignored during a purchase phase, on the result phase, or while an emerald purchase is open.
	/// On regaining focus, a lost socket reloads the title; otherwise the forced pause opens, and
	/// CanControl stays false until CloseForcedPause.
	/// </summary>
	private void AfterApplicationFocus(bool focus)
	{
		if(user.IsPurchasePhase()) return;
		Debug.Log("AfterApplicationFocus : " + focus);
		if(focus && curPhase != Phase.Result && !isEmeraldPurchase)
		{
			if(!netMgr.SocketCheck())
			{
				GoBackLoading();
			}
			else
			{
				OpenForcedPause();
			}
		}
	}
	
	public void PreLoadingStart()
	{
		StartCoroutine("SetResource");
	}

	public void PreLoadingEnd()
	{
		StartCoroutine("StartGame");
	}

	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so idx is 0 to Length-1. A null or
	/// empty tip array throws, and the catch shows the fixed fallback text instead.
	/// </summary>
	private void SetTip()
	{
		try
		{
			string[] tmpTip = user.GetTips();
			int idx = UnityEngine.Random.Range(0, tmpTip.Length);
			tip.text = tmpTip[idx];
			shadow.text = tmpTip[idx];
		}
		catch (Exception)
		{
			tip.text = "家庭\n你可以对角线移动！\n总记得！";
			shadow.text = "家庭\n你可以对角线移动！\n总记得！";
		}
	}
	
	private IEnumerator SetResource()
	{
		// The popup manager is prepared before the data and game setup, and EndLoading runs only
		// after SetGame has finished; the preloader then calls PreLoadingEnd.
		popupMgr.SetPopupManager();
		SetPreGameData();
		yield return StartCoroutine("SetGame");
		preLoading.EndLoading();
	}

	public void GoBackLoading()
	{
		setting.Initialize();
		ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
		Application.LoadLevel(SCENE_TITLE);
	}
	
	private void Update()
	{
		// Each flag is cleared as it is handled, so one network event produces one popup.
		if(isClose)
		{
			isClose = false;
			popupMgr.CloseAllPopup();
			popupMgr.OpenAppClosePopup(closeMsg, this);
		}
		
		if(isTicker)
		{
			isTicker = false;
			ticker.SetTicker(tickerMsg);
		}
		
		// The play-end request succeeded: hide the wait icon, record the new score, send the log
		// and show the clear result.
		if(isComp)
		{
			Wait(false);
			gameDataObj.Put("currentScore", user.GetScore());
			SendGameLog();
			popupMgr.OpenResultClearPopup(stageIdx, pointGoal, curScore, this);
			isComp = false;
		}
		
		if(isEndErr)
		{
			Wait(false);
			popupMgr.OpenErrorPopup(this);
			isEndErr = false;
		}
	}

	private void SetPreGameData()
	{
		gameDataObj = new JsonObject();
		gameDataObj.Put("previousScore", user.GetScore());
		gameDataObj.Put("stageNo", setting.GetStageNo());
		gameDataObj.Put("startTime", setting.GetStartTime());
		// Slots 5 to 7 take the pre-game choices: GetUseItem index 0 is the five extra moves, and
		// 1 and 2 are the special-block choices.
		itemUseCnt[5] = (setting.GetUseItem() [0] ? 1 : 0); 
		itemUseCnt[6] = (setting.GetUseItem() [1] ? 1 : 0); 
		itemUseCnt[7] = (setting.GetUseItem() [2] ? 1 : 0); 

		moveCnt = 0;
	}

	private IEnumerator SetGame()
	{
		// Both coroutines yield only after all their work is done, and StartCoroutine runs a
		// coroutine up to its first yield, so map and character are fully set up before the lines
		// below run.
		StartCoroutine("SetMap");
		StartCoroutine("SetCharacter");
		
		stageIdx = setting.GetStageNo();

		// Stages above 15 unlock the real item board with counts from the shop table. At 15 or
		// below the fake board is shown and canUseItem stays false, so running out of moves or a
		// bomb goes straight to Die.
		if(stageIdx > 15)
		{
			fakeItemBoard.SetActive(false);
			Hashtable itemTable = user.GetShopItemTable();
			//버프 아이템
			useItemCnt[0] = ((ShopItemData<Template>)itemTable ["ITEM_ADD_MOVE7"]).GetAmount();
			useItemCnt[1] = ((ShopItemData<Template>)itemTable ["ITEM_REMOVE_BLOCK"]).GetAmount();
			useItemCnt[2] = ((ShopItemData<Template>)itemTable ["ITEM_SHUFFLE"]).GetAmount();
			useItemCnt[3] = ((ShopItemData<Template>)itemTable ["ITEM_REMOVE_OBSTACLE"]).GetAmount();
			useItemCnt[4] = ((ShopItemData<Template>)itemTable ["ITEM_REMOVE_BOMB"]).GetAmount();
			item1UseCnt = 1;
			item2UseCnt = 1;
			item3UseCnt = 1;
			item4UseCnt = 1;
			item5UseCnt = 1;
			item6UseCnt = 1;

			SetItemCnt();
			emeraldCnt = user.GetEmerald();

			canUseItem = true;

		}
		else
		{
			//콘티뉴 아이템
			item6UseCnt = 4;
			fakeItemBoard.SetActive(true);
			canUseItem = false;

		}

		isEmeraldPurchase = false;

		spotMgr.SetSpotManager();
		SetData();
		yield return null;
	}

	//맵셋팅
	private IEnumerator SetMap()
	{
		if(setting.isMapEvent)
		{
			AssetBundle bundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_EVENTMAP);
			GameObject mapObj = Instantiate(Resources.Load("EventMap_GameUI", typeof(GameObject))) as GameObject;
			mapObj.transform.SetParent(mapBase.transform);
			mapObj.transform.localPosition = Vector3.zero;
			mapObj.transform.localScale = Vector3.one;
			yield return null;
		}
		else
		{
			Hashtable tbl = user.GetMapTable();
			// Fifteen stages share one map: stages 1 to 15 give index 0, stage 16 gives 1, and
			// stage 31 gives 2.
			int mapIdx = (setting.GetStageNo() - 1) / 15;
			string curMapName = ((MapData<Template>)tbl[mapIdx]).GetName() + "_GameUI";
			AssetBundle bundle = AssetBundleManager.GetAssetBundle(((MapData<Template>)tbl[mapIdx]).GetName());
			GameObject mapObj = Instantiate(bundle.LoadAsset(curMapName)) as GameObject;
			mapObj.transform.SetParent(mapBase.transform);
			mapObj.transform.localPosition = Vector3.zero;
			mapObj.transform.localScale = Vector3.one;
			yield return null;
		}
	}
	
	private IEnumerator SetCharacter()
	{
		string defaultChar = user.GetSelectCharacter();
		// The bundle name keeps the first character and lowercases the rest up to the first
		// underscore; for example "ABC_01" gives "A" + "bc" = "Abc". A name without an underscore
		// makes the Substring length negative and throws.
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(defaultChar.Substring(0, 1) + defaultChar.Substring(1, defaultChar.IndexOf("_") - 1).ToLower());
		GameObject characterObj = Instantiate(bundle.LoadAsset(user.GetSelectCharacter())) as GameObject;
		user.SetCharacterAnim(characterObj);
		characterObj.transform.SetParent(characterBase.transform);
		characterObj.transform.localPosition = Vector3.zero;
		characterObj.GetComponent<RectTransform>().sizeDelta = new Vector2(133, 160);
		characterObj.transform.localScale = Vector3.one;
		character = characterObj.GetComponent<Character>();
		character.Setting(this);
		character.state = Character.State.Default;
		character.StartAnimation();
		
		JsonObject characterData = user.GetSelectCharacterData().GetSkill();
		skillType = characterData.GetInt("skillType");
		skillProbability = characterData.GetInt("skillProbability");

		yield return null;
	}

	/// <summary>
	/// Places a replacement character object exactly as SetCharacter does, without reloading the
	/// skill data.
	/// </summary>
	public void ResetCharacter(GameObject obj)
	{
		obj.transform.SetParent(characterBase.transform);
		obj.transform.localPosition = Vector3.zero;
		obj.GetComponent<RectTransform>().sizeDelta = new Vector2(133, 160);
		obj.transform.localScale = Vector3.one;
		character = obj.GetComponent<Character>();
		character.Setting(this);
		character.state = Character.State.Default;
		character.StartAnimation();

	}
	
	private void SetData()
	{
		JsonObject json;
		string mapData = setting.GetTestMap();
		// Test map text takes precedence over the bundled stage; the stage name label then shows
		// the test file name up to ".json".
		if(mapData.Length > 0)
		{
			isMapTest = true;
			json = (JsonObject)JsonParser.Parse(mapData);
			StageName.SetActive(true);
			StageName.GetComponent<Text>().text = setting.currentTestMap.Substring(0, setting.currentTestMap.IndexOf(".json"));
		}
		else
		{
			isMapTest = false;
			AssetBundle bundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GAME_MAP_DATA);
			// Bundled stage data is stored as text assets named "stage_" followed by the stage
			// number.
			TextAsset mapText = bundle.LoadAsset("stage_" + stageIdx) as TextAsset;
			json = (JsonObject)JsonParser.Parse(mapText.text);
			StageName.SetActive(false);
		}

		pointGoal = new int[4];
		pointGoal[0] = json.GetInt("grade1");
		pointGoal[1] = json.GetInt("grade2");
		pointGoal[2] = json.GetInt("grade3");
		pointGoal[3] = json.GetInt("gradeMax");
		curPointGoalCnt = 0;

		// A percentage added to every point in GetPoint.
		bonusRate = Singleton<GameSetting>.Instance.GetCurCharAbility();
		remainMove = json.GetInt("turn");
		scoreMgr.SetRemainMove(remainMove);
		scoreMgr.SetScoreData(pointGoal[0], pointGoal[1], pointGoal[2], pointGoal[3]);

		spotMgr.blockTypeCnt = json.GetInt("blockTypeCnt");

		// A "tutorial" array in the stage data is what turns the tutorial on.
		JsonArray tutorialArr = (JsonArray)json.Get("tutorial");
		if(tutorialArr != null)
		{
			isTutorial = true;
			SetTutorial(tutorialArr);
		}
		else
		{
			isTutorial = false;
		}

		realScore = 0;
		curScore = 0;
		scoreMgr.SetScore(curScore);

		JsonArray missionArr = (JsonArray)json.Get("mission");
		missionMgr.SetMissionData(missionArr);
		
		spotArr = (JsonArray)json.Get("spot");
		squareArr = (JsonArray)json.Get("square");

		spotMgr.SetSquare(squareArr);
		
		// SetSpot returning false marks the initial layout as unusable, so CheckBlock regenerates
		// it.
		initBlock = !spotMgr.SetSpot(spotArr);
		CheckBlock();

	}

	private void SetTutorial(JsonArray arr)
	{
		tutorialIdx = 0;
		tutorialCnt = arr.Size();
		tutorialMent = new string[tutorialCnt];
		tutorialType = new int[tutorialCnt];
		tutorialFocusLoc = new int[tutorialCnt];
		tutorialArriveLoc = new int[tutorialCnt];
		tutorialDelay = new float[tutorialCnt];
		tutorialImg = new string[tutorialCnt];
		for(int i = 0; i < tutorialCnt; i++)
		{
			JsonObject tutorialObj = (JsonObject)arr.Get(i);
			tutorialMent[i] = tutorialObj.GetString("ment");
			tutorialType[i] = tutorialObj.GetInt("focusType");
			tutorialFocusLoc[i] = tutorialObj.GetInt("focusLoc_1");
			tutorialArriveLoc[i] = tutorialObj.GetInt("focusLoc_2");
			tutorialDelay[i] = tutorialObj.GetFloat("delay");
			tutorialImg[i] = tutorialObj.GetString("imgName");
		}
	}

	/// <summary>
	/// Regenerates the spots until SetSpot succeeds and CheckInitBlock reports nothing; only then
	/// are the slots and the spot base built and the background music started.
	/// </summary>
	private void CheckBlock()
	{
		initBlock = spotMgr.CheckInitBlock() || initBlock;
		while(initBlock)
		{
			initBlock = !spotMgr.SetSpot(spotArr);
			initBlock = spotMgr.CheckInitBlock() || initBlock;

		}

		spotMgr.SetBlockSlot();
		spotMgr.SetSpotBase();
		soundMgr.PlayBGSound("BG_Game");
	}
	
	private void SetItemCnt()
	{
		item1Cnt.text = useItemCnt[0] + "";
		item2Cnt.text = useItemCnt[1] + "";
		item3Cnt.text = useItemCnt[2] + "";
		item4Cnt.text = useItemCnt[3] + "";
		item5Cnt.text = useItemCnt[4] + "";
		
		// The plus icon shows only at zero, matching OpenUseItemPopup, which offers a purchase
		// instead of use in that case.
		item1Plus.SetActive(useItemCnt[0] == 0);
		item2Plus.SetActive(useItemCnt[1] == 0);
		item3Plus.SetActive(useItemCnt[2] == 0);
		item4Plus.SetActive(useItemCnt[3] == 0);
		item5Plus.SetActive(useItemCnt[4] == 0);
	}
	
	private IEnumerator StartGame()
	{
		preLoadingObj.SetActive(false);
		yield return StartCoroutine(fade.FadeIn());

		// Confirming the mission info popup comes back as Notify code 16, which leads to
		// CheckBeforeStart.
		curPhase = Phase.MissionInfo;
		OpenMissionInfo();
	}
	
	private void OpenMissionInfo()
	{
		popupMgr.OpenMissionInfoPopup(missionMgr.GetMissionType(), missionMgr.GetMissionGoal(), this);
	}
	
	/// <summary>
	/// Shared result handler for every popup opened with this scene as its listener, dispatched on
	/// the popup's integer code.
	/// </summary>
	public void Notify(int type, Json data, GameObject obj)
	{
		switch (type)
		{
		case Constants.POPUP_CLOSE:
			popupMgr.ClosePopup();
			break;
			
		case Constants.POPUP_REFRESH:
			popupMgr.ClosePopup();
			GoBackLoading();
			break;
			
		case 16:
			popupMgr.ClosePopup();
			soundMgr.PlayEffectSound("SE_Voice_Start01");
			CheckBeforeStart();
			break;
		case 17:
			StopTutorial( ((JsonObject)data).GetBoolean("isSkip") );
			break;
		case 18:
			NextTutorial();
			break;
			
		case 22:
			popupMgr.OpenRewardPopup(this);
			break;

		// Codes 19, 21 and 20 leave after a clear; 23 and 24 call Exit and Retry with isClear
		// false.
		case 19:
			Exit(true);
			break;
		case 20:
			Next();
			break;
		case 21:
			Retry(true);
			break;
		case 23:
			Exit(false);
			break;
		case 24:
			Retry(false);
			break;
		case Constants.POPUP_CALL_LACK_EMERALD:
			popupMgr.OpenShortagePopup(this);
			break;
		case 25:
			CloseContinue();
			break;
		case 26:
			ContinueComp();
			break;
		case 27:
			popupMgr.OpenBtnMessagePopup("物品购买失败。", this);
			break;
		case 28:
			ForcedClear();
			break;
		case Constants.POPUP_CALL_EMERALD_SHOP:
			popupMgr.ClosePopup();
			popupMgr.OpenEmeraldShopPopup(this);
			break;
			
		case 61:
			popupMgr.ClosePopup();
			sdkHelper.setListener(this);
			curSDKListener = this;
			break;

		// Lets a popup receive SDK responses directly until code 61 restores the scene.
		case 64:
			curSDKListener = obj.GetComponent<SDKListener>();
			break;

		case 31:
			UseItem(((JsonObject)data).GetInt("type"));
			break;
			
		case 53:
			popupMgr.ClosePopup();
			curPhase = Phase.Control;
			break;
			
		case 33:
			WaitWithNoCover();
			break;
		case 35:
			ItemBuyComp(((JsonObject)data).GetInt("type"));
			break;
		case 36:
			popupMgr.ClosePopup();
			popupMgr.OpenBtnMessagePopup("物品购买失败。", this);
			break;
		case 37:
			CloseSelectObjectPopup();
			break;
		}
	}

	/// <summary>
	/// Exit, Next and Retry store stage type 3, 2 and 1 and the clear flag in GameSetting, then
	/// load the main scene through GoTitle.
	/// </summary>
	public void Exit(bool isClear)
	{
		setting.SetStageType(3);
		setting.SetClear(isClear);
		StartCoroutine("GoTitle");
	}
	
	public void Next()
	{
		setting.SetStageType(2);
		setting.SetClear(true);
		setting.isEnterGame = false;
		StartCoroutine("GoTitle");
	}
	
	public void Retry(bool isClear)
	{
		setting.SetStageType(1);
		setting.SetClear(isClear);
		StartCoroutine("GoTitle");
	}

	/// <summary>
	/// A tutorial runs before the pre-game items; without one the items are applied right away.
	/// </summary>
	private void CheckBeforeStart()
	{
		if(isTutorial)
		{
			curPhase = Phase.Tutorial;
			StartCoroutine("StartTutorial");
		}
		else
		{
			StartCoroutine("CheckUseItem");
		}
		spotMgr.SetExpression();
		spotMgr.InitCrayonTimer();
	}

	/// <summary>
	/// After a one-second delay the board is covered and special blocks are made for choices 1 and
	/// 2. Extra moves for choice 0 animate first; otherwise a 0.9-second pause lets any special
	/// block effect show. Both paths end in the skill check.
	/// </summary>
	private IEnumerator CheckUseItem()
	{
		//시작전 아이템 효과 딜레이 
		yield return StartCoroutine("Waitamoment", 1f);

		curPhase = Phase.Control;
		spotMgr.Cover(true);
		bool[] useItem = setting.GetUseItem();
		MakeSpecialItem(useItem[1], useItem[2]);
		if(useItem[0])
		{
			yield return StartCoroutine("IncreaseTurn", 5);
			spotMgr.StopPreItemEffect();
			CheckCharacterSkillBeforeStart();
		}
		else
		{
			if(useItem[1] || useItem[2])
			{
				//시작전 아이템 효과 딜레이 
				yield return StartCoroutine("Waitamoment", 0.9f);
			}
			spotMgr.StopPreItemEffect();
			CheckCharacterSkillBeforeStart();
		}
	}
	
	/// <summary>
	/// The turn counter is lifted under effectBase while it animates. Each step takes 0.2 s and is
	/// capped at 99, so 95 moves plus 7 steps ends at 99. With cnt 0 it only reparents back to the
	/// score board.
	/// </summary>
	private IEnumerator IncreaseTurn(int cnt)
	{
		if(cnt > 0)
		{
			turnBase.transform.SetParent(effectBase.transform);
			spotMgr.PreItemEffect();
		}
		while(cnt > 0)
		{
			soundMgr.PlayEffectSound("UI_MovementIncrease01");
			yield return StartCoroutine("Waitamoment", 0.2f);
			cnt--;
			if(remainMove < 99)
			{
				remainMove++;
			}
			scoreMgr.SetRemainMove(remainMove);
		}
		turnBase.transform.SetParent(scoreBoard.transform);
		
		yield return null;
	}

	private IEnumerator StartTutorial()
	{
		// isTutorial stays false during the delay, so ChangeSpot ignores swipes until the step is
		// shown.
		isTutorial = false;
		yield return StartCoroutine("Waitamoment", tutorialDelay[tutorialIdx]);
		isTutorial = true;
		spotMgr.Cover(true);

		switch(tutorialType[tutorialIdx])
		{
		//블록에대한 설명
		case TUTORIAL_TYPE_BLOCK:
			// For a block step, progress happens in ChangeSpot when the player makes exactly this
			// swipe; the other step types advance through Notify codes 17 and 18.
			spotMgr.RaiseTutorialBlock(tutorialFocusLoc[tutorialIdx], tutorialArriveLoc[tutorialIdx]);
			popupMgr.OpenTutorialPopup(tutorialMent[tutorialIdx], tutorialImg[tutorialIdx], -1, this);
			break;
		case TUTORIAL_TYPE_OBSTACLE:
			spotMgr.RaiseTutorialObstacle(popupBase, tutorialFocusLoc[tutorialIdx]);
			popupMgr.OpenTutorialPopup(tutorialMent[tutorialIdx], tutorialImg[tutorialIdx], 0, this);
			break;
		case TUTORIAL_TYPE_MISSION:
			missionMgr.RaiseMission(popupBase);
			spotMgr.CheckMissionLine();
			popupMgr.OpenTutorialPopup(tutorialMent[tutorialIdx], tutorialImg[tutorialIdx], 0, this);
			break;
		case TUTORIAL_TYPE_NONE:
			popupMgr.OpenTutorialPopup(tutorialMent[tutorialIdx], tutorialImg[tutorialIdx], 0, this);
			break;
		case TUTORIAL_TYPE_START:
			popupMgr.OpenTutorialPopup(tutorialMent[tutorialIdx], tutorialImg[tutorialIdx], 1, this);
			break;
		case TUTORIAL_TYPE_CHECKBOX:
			spotMgr.RaiseCheckBok((tutorialArriveLoc[tutorialIdx] == 0), tutorialFocusLoc[tutorialIdx]);
			popupMgr.OpenTutorialPopup(tutorialMent[tutorialIdx], tutorialImg[tutorialIdx], 0, this);
			break;
		}
	}
	
	/// <summary>
	/// The first-turn and passive skill types run the skill once before play; the other types go
	/// straight to CheckBeforeControl.
	/// </summary>
	private void CheckCharacterSkillBeforeStart()
	{
		switch(skillType)
		{
		case SKILL_TYPE_FIRST:
		case SKILL_TYPE_PASSIVE:
			character.Skill();
			break;
		default:
			CheckBeforeControl();
			break;
		}
	}
	
	/// <summary>
	/// Turn gate called after each phase. In Tutorial it starts the next step, or the pre-game
	/// items once all steps are done. Clear switches to Bonus and both spend leftover special
	/// blocks. Otherwise a skill may take the turn, a cleared mission starts the bonus, zero moves
	/// opens the continue offer, and anything else resets the combo and resumes control.
	/// </summary>
	public void CheckBeforeControl()
	{
		switch(curPhase)
		{
		case Phase.Tutorial:
			if(tutorialIdx == tutorialCnt)
			{
				isTutorial = false;
				StartCoroutine("CheckUseItem");
			}
			else
			{
				StartCoroutine("StartTutorial");
			}
			break;

		case Phase.Bonus:
			spotMgr.RemainSpecialBlock();
			break;

		case Phase.Clear:
			curPhase = Phase.Bonus;
			spotMgr.RemainSpecialBlock();
			break;

		default:
			if(CheckCharacterSkillBeforeControl())
			{
				if(missionMgr.IsClearAllMission(curScore))
				{
					curPhase = Phase.Clear;
					spotMgr.Bonus(remainMove);
				}
				else if(remainMove == 0)
				{
					OpenContinue(false);
				}
				else
				{
					ResetCombo();
					squareCnt = 0;
					// Control starts here only when InitializeBeforeControl returns false.
					if(!spotMgr.InitializeBeforeControl())
					{
						StartControlPhase();
					}
				}

			}
			break;
		}
	}
	
	/// <summary>
	/// Returns false when a skill fires, meaning the skill takes this turn and control is not
	/// started here. For example, with skillProbability 5 the each-turn skill fires at the check
	/// after the fifth move, and the count restarts at 0.
	/// </summary>
	private bool CheckCharacterSkillBeforeControl()
	{
		bool result = true;
		switch(skillType)
		{
		case SKILL_TYPE_EACHTURN:
			if(skillTurnCount >= skillProbability)
			{
				skillTurnCount = 0;
				character.Skill();
				result = false;
			}
			break;

		case SKILL_TYPE_MATCHGOLDBLOCK:
			if(checkSkill)
			{
				checkSkill = false;
				character.Skill();
				result = false;
			}
			break;

		default:
			break;
		}
		
		return result;
	}

	private void StartControlPhase()
	{
		StartCoroutine("StartControl");
	}
	
	/// <summary>
	/// Waits frame by frame until no monster remains. It then acts only if no square is rotating:
	/// with a hint available play resumes, and otherwise the board shuffles.
	/// </summary>
	private IEnumerator StartControl()
	{
		while(spotMgr.GetMonsterCnt() > 0)
		{
			yield return null;
		}

		if(squareCnt == 0)
		{
			if(spotMgr.GetHint())
			{
				curPhase = Phase.Control;
			}
			else
			{
				curPhase = Phase.Shuffle;
				spotMgr.Shuffle();
			}
		}
	}

	/// <summary>
	/// RotateSquare and RotateSquareEnd count overlapping rotations; the last one to finish
	/// restarts control.
	/// </summary>
	public void RotateSquare()
	{
		squareCnt++;
	}

	public void RotateSquareEnd()
	{
		squareCnt--;
		if(squareCnt == 0)
		{
			StartControlPhase();
		}
	}

	/// <summary>
	/// Lifts the score board above popups when isUp, and otherwise returns it to the UI panel.
	/// </summary>
	public void LocateScoreBoard(bool isUp)
	{
		scoreBoard.transform.SetParent(isUp ? popupBase.transform : uiPanel.transform);
	}

	/// <summary>
	/// Acts only in Control, and each branch changes the phase, which blocks swipes while the popup
	/// is open. The hammer (2) and shovel (4) enter board selection; the shovel needs an obstacle
	/// and item 5 needs a bomb. A zero count opens the purchase popup instead.
	/// </summary>
	public void OpenUseItemPopup(int idx)
	{
		if(curPhase != Phase.Control) return;
		switch(idx)
		{
		case 1:
			soundMgr.PlayEffectSound("UI_Click01");
			if(useItemCnt[0] > 0)
			{
				curPhase = Phase.Item;
				popupMgr.OpenUseItem(1, item1UseCnt, this);
			}
			else
			{
				popupMgr.OpenBuyItem(idx, this);
			}
			break;
		case 2:
			soundMgr.PlayEffectSound("UI_Click01");
			if(useItemCnt[1] > 0)
			{
				curPhase = Phase.Hammer;
				popupMgr.OpenSelectObject(2, item2UseCnt, this);
				spotMgr.StartSelectObject();
			}
			else
			{
				popupMgr.OpenBuyItem(idx, this);
			}
			break;
		case 3:
			soundMgr.PlayEffectSound("UI_Click01");
			if(useItemCnt[2] > 0)
			{
				curPhase = Phase.Item;
				popupMgr.OpenUseItem(3, item3UseCnt, this);
			}
			else
			{
				popupMgr.OpenBuyItem(idx, this);
			}
			break;
		case 4:
			soundMgr.PlayEffectSound("UI_Click01");
			if(spotMgr.HasObstacle())
			{
				if(useItemCnt[3] > 0)
				{
					curPhase = Phase.Sholve;
					popupMgr.OpenSelectObject(4, item4UseCnt, this);
					spotMgr.StartSelectSquare(popupBase);
				}
				else
				{
					popupMgr.OpenBuyItem(idx, this);
				}
			}
			else
			{
				popupMgr.OpenBtnMessagePopup("没有可消除的障碍物。", this);
			}
			break;
		case 5:
			soundMgr.PlayEffectSound("UI_Click01");
			if(spotMgr.HasBomb())
			{
				if(useItemCnt[4] > 0)
				{
					curPhase = Phase.Item;
					popupMgr.OpenUseItem(5, item5UseCnt, this);
				}
				else
				{
					popupMgr.OpenBuyItem(idx, this);
				}
			}
			else
			{
				popupMgr.OpenBtnMessagePopup("没有可解除的炸弹。", this);
			}
			break;
		}
	}
	
	/// <summary>
	/// For items 1, 3 and 5: raise the log counter, spend one owned item, raise the popup counter,
	/// log the inventory and send the use request before acting. Item 1 adds seven moves, 3
	/// shuffles and 5 clears bombs. Items 2 and 4 are spent in EndHammering and EndShoveling, after
	/// their board action.
	/// </summary>
	public void UseItem(int idx)
	{
		switch(idx)
		{
		case 1:
			itemUseCnt[0]++;
			useItemCnt[0]--;
			item1UseCnt++;
			Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "USE_ITEM_4", user);
			Singleton<WebLogger>.Instance.SendItemLog(user);
			netMgr.Req_ItemPurchase(0, "USE_ITEM_4", this);
			SetItemCnt();
			popupMgr.ClosePopup();
			StartCoroutine("UseItem1", 7);
			break;
		case 3:
			itemUseCnt[2]++;
			useItemCnt[2]--;
			item3UseCnt++;
			Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "USE_ITEM_8", user);
			Singleton<WebLogger>.Instance.SendItemLog(user);
			netMgr.Req_ItemPurchase(0, "USE_ITEM_8", this);
			SetItemCnt();
			popupMgr.ClosePopup();
			spotMgr.Cover(false);
			curPhase = Phase.Shuffle;
			spotMgr.Shuffle();
			break;
		case 5:
			itemUseCnt[4]++;
			useItemCnt[4]--;
			item5UseCnt++;
			Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "USE_ITEM_7", user);
			Singleton<WebLogger>.Instance.SendItemLog(user);
			netMgr.Req_ItemPurchase(0, "USE_ITEM_7", this);
			SetItemCnt();
			popupMgr.ClosePopup();
			spotMgr.Cover(false);
			spotMgr.ClearBomb();
			break;
		}
	}

	/// <summary>
	/// Keeps the board covered while moves are added, then reruns the turn gate; from 0 moves, for
	/// example, seven are added and the default branch resumes control.
	/// </summary>
	private IEnumerator UseItem1(int turn)
	{
		spotMgr.Cover(true);
		yield return StartCoroutine("IncreaseTurn", turn);
		spotMgr.Cover(false);
		CheckBeforeControl();
	}

	/// <summary>
	/// A due jelly appears first, with a 0.3-second pause, before the turn gate runs.
	/// </summary>
	public void CheckAfterPhase()
	{
		if(CheckJelly())
		{
			StartCoroutine("AppearJelly");
		}
		else
		{
			CheckBeforeControl();
		}
	}

	/// <summary>
	/// During a tutorial this goes through CheckBeforeControl so the next step starts instead of
	/// free control.
	/// </summary>
	public void ChangeContolPhase()
	{
		squareCnt = 0;
		if(isTutorial)
		{
			CheckBeforeControl();
		}
		else if(!spotMgr.InitializeBeforeControl())
		{
			StartControlPhase();
		}
	}

	public void AddCombo()
	{
		comboCnt++;
	}

	public void ResetCombo()
	{
		comboCnt = 0;
	}

	public int GetCombo()
	{
		return comboCnt;
	}

	private bool CheckJelly()
	{
		return spotMgr.CheckJelly();
	}
	
	private IEnumerator AppearJelly()
	{
		soundMgr.PlayEffectSound("SE_CreateJellyBlock01");
		spotMgr.AppearJelly();
		yield return StartCoroutine("Waitamoment", 0.3f);

		CheckBeforeControl();
	}

	private void MakeSpecialItem(bool unique, bool rare)
	{
		if(unique)
		{
			spotMgr.MakeUniqueItem();
		}
		if(rare)
		{
			spotMgr.MakeRareItem();
		}
	}

	public bool CanControl()
	{
		return curPhase == Phase.Control && !isForcedPause;
	}
	
	/// <summary>
	/// During a block tutorial step, only the scripted swipe from the focus spot to the arrive spot
	/// is accepted, and the step index advances before the swap.
	/// </summary>
	public void ChangeSpot(int startSpot, int moveSpot)
	{
		if(CanControl())
		{
			curPhase = Phase.Change;
			spotMgr.ChangeSpot(startSpot, moveSpot, false);
		}
		else if(isTutorial)
		{
			if(tutorialType[tutorialIdx] == TUTORIAL_TYPE_BLOCK && 
			   tutorialFocusLoc[tutorialIdx] == startSpot && 
			   tutorialArriveLoc[tutorialIdx] == moveSpot)
			{
				missionMgr.SetBase();
				spotMgr.DownBackBlock();
				spotMgr.RemoveFocus();
				popupMgr.ClosePopup();
				tutorialIdx++;
				spotMgr.ChangeSpot(startSpot, moveSpot, false);
			}
		}
	}

	/// <summary>
	/// Clicks matter only while a hammer target is being chosen.
	/// </summary>
	public void Click(int spot)
	{
		if(curPhase == Phase.Hammer)
		{
			spotMgr.Hammering(spot);
		}
	}

	/// <summary>
	/// Spends the hammer after its board action and leaves the phase at Change, the same phase a
	/// swap uses; EndShoveling instead returns straight to Control.
	/// </summary>
	public void EndHammering()
	{
		itemUseCnt[1]++;
		useItemCnt[1]--;
		item2UseCnt++;
		Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "USE_ITEM_5", user);
		Singleton<WebLogger>.Instance.SendItemLog(user);
		netMgr.Req_ItemPurchase(0, "USE_ITEM_5", this);
		SetItemCnt();
		curPhase = Phase.Change;
		spotMgr.Cover(false);
		popupMgr.ClosePopup();
	}
	
	public void EndShoveling()
	{
		itemUseCnt[3]++;
		useItemCnt[3]--;
		item4UseCnt++;
		Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "USE_ITEM_6", user);
		Singleton<WebLogger>.Instance.SendItemLog(user);
		netMgr.Req_ItemPurchase(0, "USE_ITEM_6", this);
		SetItemCnt();
		curPhase = Phase.Control;
		spotMgr.Cover(false);
		popupMgr.ClosePopup();
	}

	/// <summary>
	/// Also feeds skillTurnCount. The warning plays once, the first time the count drops below 4,
	/// for example from 4 to 3.
	/// </summary>
	public void SubtractRemainTurn()
	{
		moveCnt++;
		remainMove--;
		skillTurnCount++;
		if(remainMove < 4 && !warning)
		{
			warning = true;
			soundMgr.PlayEffectSound("UI_MovementWarning01");
		}
		scoreMgr.SetRemainMove(remainMove);
	}

	public void CheckMission(int type)
	{
		missionMgr.CountMission(type);
	}

	/// <summary>
	/// Each point adds its bonus percentage and five per combo: 100 points with bonusRate 10 and
	/// comboCnt 2 adds 100 + 10 + 10 = 120. The loop can award several stars in one call, needs a
	/// score strictly above each threshold, and stops after all four.
	/// </summary>
	public void GetPoint(int point)
	{
		realScore += point + point * bonusRate / 100f + comboCnt * 5;
		curScore = (int)realScore;
		scoreMgr.SetScore(curScore);
		
		while(curPointGoalCnt < pointGoal.Length && curScore > pointGoal[curPointGoalCnt])
		{
			soundMgr.PlayEffectSound("SE_GetStar01");
			curPointGoalCnt++;
			scoreMgr.GetPointGoal(curPointGoalCnt);
		}
	}

	public void OpenPause()
	{
		if(CanControl())
		{
			soundMgr.PlayEffectSound("UI_Click01");
			popupMgr.OpenPausePopup(this);
		}
	}

	/// <summary>
	/// While set, CanControl is false and the overlay stays up until CloseForcedPause.
	/// </summary>
	public void OpenForcedPause()
	{
		isForcedPause = true;
		forcedPausePopup.SetActive(true);
	}

	public void CloseForcedPause()
	{
		isForcedPause = false;
		forcedPausePopup.SetActive(false);
	}

	/// <summary>
	/// Always returns to Control, whatever the phase was before.
	/// </summary>
	public void ClosePopup()
	{
		popupMgr.ClosePopup();
		curPhase = Phase.Control;
	}

	/// <summary>
	/// Sets isEmeraldPurchase so focus changes during the purchase neither force a pause nor reload
	/// the title; this file clears it only in SetGame.
	/// </summary>
	public void GoEmeraldShop(bool isClose)
	{
		if(isClose)
		{
			popupMgr.CloseAllPopup();
		}
		else
		{
			popupMgr.ClosePopup();
		}
		isEmeraldPurchase = true;
		popupMgr.OpenEmeraldShopPopup(this);
	}

	/// <summary>
	/// Cancels hammer or shovel selection without spending the item.
	/// </summary>
	public void CloseSelectObjectPopup()
	{
		curPhase = Phase.Control;
		spotMgr.Cover(false);
		spotMgr.CancleSelectObject();
		popupMgr.ClosePopup();
	}

	/// <summary>
	/// After a purchase the count is set to one. Items 1, 3 and 5 are used at once, while 2 and 4
	/// reopen their selection because they need a target.
	/// </summary>
	public void ItemBuyComp(int idx)
	{
		Wait(false);
		emeraldCnt = user.GetEmerald();
		switch(idx)
		{
		case 1:
			useItemCnt[0] = 1;
			item1Cnt.text = useItemCnt[0] + "";
			item1Plus.SetActive(useItemCnt[0] == 0);
			UseItem(idx);
			break;
		case 2:
			useItemCnt[1] = 1;
			item2Cnt.text = useItemCnt[1] + "";
			item2Plus.SetActive(useItemCnt[1] == 0);
			popupMgr.ClosePopup();
			OpenUseItemPopup(idx);
			break;
		case 3:
			useItemCnt[2] = 1;
			item3Cnt.text = useItemCnt[2] + "";
			item3Plus.SetActive(useItemCnt[2] == 0);
			UseItem(idx);
			break;
		case 4:
			useItemCnt[3] = 1;
			item4Cnt.text = useItemCnt[3] + "";
			item4Plus.SetActive(useItemCnt[3] == 0);
			popupMgr.ClosePopup();
			OpenUseItemPopup(idx);
			break;
		case 5:
			useItemCnt[4] = 1;
			item5Cnt.text = useItemCnt[4] + "";
			item5Plus.SetActive(useItemCnt[4] == 0);
			UseItem(idx);
			break;
		}
	}

	public void Bomb()
	{
		OpenContinue(true);
	}

	/// <summary>
	/// The count is passed before it is raised, so each later offer sees a higher value; without
	/// items (stage 15 or below) this goes straight to Die.
	/// </summary>
	private void OpenContinue(bool bomb)
	{
		isBomb = bomb;
		if(canUseItem)
		{
			soundMgr.PlayEffectSound("SE_BombExplode01");
			popupMgr.OpenContinuePopup(item6UseCnt, this);
			item6UseCnt++;
		}
		else
		{
			Die();
		}
	}

	/// <summary>
	/// Lifts the score to the first star if needed, then shows success.
	/// </summary>
	public void ForcedClear()
	{
		popupMgr.ClosePopup();
		AmendScore();
		StartCoroutine("OpenSuccess");
	}

	/// <summary>
	/// Adds seven moves as item 1 does, and also clears bombs when the offer came from a bomb.
	/// </summary>
	public void ContinueComp()
	{
		emeraldCnt = user.GetEmerald();
		popupMgr.ClosePopup();
		StartCoroutine("UseItem1", 7);
		if(isBomb)
		{
			spotMgr.ClearBomb();
		}
	}

	public void CloseContinue()
	{
		popupMgr.ClosePopup();
		Die();
	}

	public void Die()
	{
		curPhase = Phase.Die;
		spotMgr.Die();
	}

	public void OpenFailurePopup()
	{
		StartCoroutine("OpenFailure");
	}
	
	/// <summary>
	/// Entering Result also stops AfterApplicationFocus from pausing or reloading. Test maps skip
	/// the log and popup.
	/// </summary>
	private IEnumerator OpenFailure()
	{
		curPhase = Phase.Result;
		soundMgr.PlayEffectSound("UI_MissionFail01");
		yield return StartCoroutine("Waitamoment", 1f);
		
		if(isMapTest)
		{
			yield return StartCoroutine("GoTitle");
		}
		else
		{
			gameDataObj.Put("result", "Failure");
			gameDataObj.Put("moveCount", moveCnt);
			gameDataObj.Put("currentScore", user.GetScore());
			SendGameLog();
			popupMgr.OpenResultFailPopup(stageIdx, this);
		}
	}

	public void OpenSuccessPopup()
	{
		AmendScore();
		StartCoroutine("OpenSuccess");
	}

	/// <summary>
	/// Stars sent to the server are capped at 3 although four thresholds exist, so a count of 4 is
	/// sent as 3. The wait icon stays until NetComp or OnNetError sets a flag for Update.
	/// </summary>
	private IEnumerator OpenSuccess()
	{
		curPhase = Phase.Result;
		yield return StartCoroutine("Waitamoment", 1f);
		
		if(isMapTest)
		{
			yield return StartCoroutine("GoTitle");
		}
		else
		{
			curStageCode = Singleton<GameSetting>.Instance.GetCurStageCode();
			nextStageCode = Singleton<GameSetting>.Instance.GetNextStageCode();
			curStageReward = Singleton<GameSetting>.Instance.GetCurStageReward();

			gameDataObj.Put("result", "Success");
			gameDataObj.Put("moveCount", moveCnt);
			netMgr.Req_PlayEnd(Singleton<PersonalData>.Instance, user, curScore, curPointGoalCnt < 3 ? curPointGoalCnt : 3, curStageCode, nextStageCode, curStageReward, this, false, setting.isMapEvent, setting.isHeartUnlimit);
			Wait(true);
		}
	}
	
	/// <summary>
	/// Unsubscribes from focus events before either scene load.
	/// </summary>
	private IEnumerator GoTitle()
	{
		if(isMapTest)
		{
			ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
			AsyncOperation async = Application.LoadLevelAsync("Test");
			yield return async;
		}
		else
		{
			Singleton<GameSetting>.Instance.isEnterGame = false;
			ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
			AsyncOperation async = Application.LoadLevelAsync(SCENE_MAIN);
			yield return async;
		}
	}
	
	/// <summary>
	/// Restores the board and mission display. Skipping sets tutorialIdx to tutorialCnt, so
	/// CheckBeforeControl in Tutorial phase moves on to the pre-game items.
	/// </summary>
	public void StopTutorial(bool isSkip)
	{
		missionMgr.SetBase();
		spotMgr.DownBackBlock();
		spotMgr.RemoveFocus();
		popupMgr.ClosePopup();
		if(isSkip)
		{
			spotMgr.RemoveCheckBox();
			tutorialIdx = tutorialCnt;
			CheckBeforeControl();
		}
	}
	
	/// <summary>
	/// The last step ends through the skip path; otherwise the current step is torn down and the
	/// next one started.
	/// </summary>
	public void NextTutorial()
	{
		tutorialIdx++;
		if(tutorialIdx == tutorialCnt)
		{
			StopTutorial(true);
		}
		else
		{
			spotMgr.RemoveCheckBox();
			StopTutorial(false);
			StartCoroutine("StartTutorial");
		}
	}
	
	/// <summary>
	/// Only one icon reference is kept, so a second open replaces the reference to the earlier
	/// icon.
	/// </summary>
	public void Wait(bool isOpen)
	{
		if(isOpen)
		{
			GameObject iconPrefab = Resources.Load("WaitIcon", typeof(GameObject)) as GameObject;
			waitIcon = Instantiate(iconPrefab, iconPrefab.transform.position, iconPrefab.transform.rotation) as GameObject;
			waitIcon.GetComponent<WaitIcon>().StartWait(this);
			waitIcon.transform.SetParent(popupBase.transform);
			waitIcon.transform.localPosition = Vector3.zero;
			waitIcon.transform.localScale = Vector3.one;
		}
		else
		{
			Destroy(waitIcon);
		}
	}
	
	public void WaitWithNoCover()
	{
		GameObject iconPrefab = Resources.Load("WaitIcon", typeof(GameObject)) as GameObject;
		waitIcon = Instantiate(iconPrefab, iconPrefab.transform.position, iconPrefab.transform.rotation) as GameObject;
		waitIcon.GetComponent<WaitIcon>().StartWaitWithNoCover(this);
		waitIcon.transform.SetParent(popupBase.transform);
		waitIcon.transform.localPosition = Vector3.zero;
		waitIcon.transform.localScale = Vector3.one;
	}
	
	public void TimeLimit()
	{
		popupMgr.OpenErrorPopup(this);
	}

	public void SetMonsterAttackDamage(int dam, GameObject icon)
	{
		spotMgr.monsterAttackDamage = dam;
	}

	/// <summary>
	/// A score below the first threshold is raised to one above it and a star is awarded; for
	/// example, with grade1 1000 a score of 800 becomes 1001.
	/// </summary>
	private void AmendScore()
	{
		if(curScore < pointGoal[0])
		{
			curScore = pointGoal[0] + 1;
			scoreMgr.SetScore(pointGoal[0] + 1);
			soundMgr.PlayEffectSound("SE_GetStar01");
			curPointGoalCnt++;
			scoreMgr.GetPointGoal(curPointGoalCnt);
		}
	}
	
	/// <summary>
	/// Only flags and text are stored here for Update to act on. The "force" and "newconn" close
	/// reasons are replaced with fixed text, and any other reason is shown as received.
	/// </summary>
	public void NetComp(int type, Json data)
	{
		switch (type)
		{
		case PROTOCOL.REQ_PLAYEND:
			isComp = true;
			break;
		case Constants.MESSAGE_CLOSE:
			closeMsg = ((JsonObject)data).GetString("reason");
			switch(closeMsg)
			{
			case "force":
				closeMsg = "系统维护中";
				break;

			case "newconn":
				closeMsg = "账号处于登录状态，请重试";
				break;
			}
			isClose = true;
			break;
		case Constants.MESSAGE_TICKER:
			tickerMsg = ((JsonObject)data).GetString("message");
			isTicker = true;
			break;
		}
	}
	
	public void OnNetError(int type)
	{
		switch (type)
		{
		case PROTOCOL.REQ_PLAYEND:
			isEndErr = true;
			break;
		}
	}
	
	/// <summary>
	/// Maps the eight usage counters to the shop item codes inside the play log.
	/// </summary>
	private void SendGameLog()
	{
		JsonObject json = new JsonObject();
		json.Put("ITEM_ADD_MOVE7", itemUseCnt[0]);
		json.Put("ITEM_REMOVE_BLOCK", itemUseCnt[1]);
		json.Put("ITEM_SHUFFLE", itemUseCnt[2]);
		json.Put("ITEM_REMOVE_OBSTACLE", itemUseCnt[3]);
		json.Put("ITEM_REMOVE_BOMB", itemUseCnt[4]);
		json.Put("ITEM_ADD_MOVE5", itemUseCnt[5]);
		json.Put("ITEM_GOLDBLOCK", itemUseCnt[6]);
		json.Put("ITEM_SPECIALBLOCK", itemUseCnt[7]);
		gameDataObj.Put("useItem", json);
		Singleton<WebLogger>.Instance.SendGameLog(gameDataObj, user);
	}

	/// <summary>
	/// Forwards only when a popup has registered itself through Notify code 64.
	/// </summary>
	public void ResSDK(int type, string res)
	{
		if(curSDKListener != this)
		{
			curSDKListener.ResSDK(type,res); 
		}
		else
		{

		}
	}
}
