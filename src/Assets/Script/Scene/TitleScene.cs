/*
 * Runs the title screen's startup as one chain of coroutines. The chain goes through terms
 * agreement, an SDK login, a local version lookup, the server connect and version check, and the
 * download of a bundle version list and every asset bundle. It then does the game login, with an
 * optional nickname entry, and loads personal data and the friend list before switching to the
 * main scene. The static loadingState is the shared handshake: each step sends a request or shows
 * a popup, then polls loadingState every frame until a NetComp callback, SDK callback or button
 * handler sets the value it waits for. Update watches for error states and opens the matching
 * popup, and a network or bundle error reloads the title scene two seconds later. SetDataInfo must
 * run before LoadAndInitAssetBundle, because it fills the character bundle list and map table that
 * the loader walks.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using TORLATIA.Net;
using JsonBase = TORLATIA.Net.JsonBase;
using UnityEngine.UI;

public class TitleScene : DefaultScene, NetListener, SDKListener
{
	/// <summary>
	/// Values for loadingState, grouped by phase. The code only ever tests them with == and !=, so
	/// the gaps between groups carry no meaning here.
	/// </summary>
	public const int LOADING_INIT = 0;
	public const int LOADING_TERMS = 1;
	public const int LOADING_TERMS_COMP = 2;
	public const int LOADING_EVENT = 3;
	
	public const int LOADING_LE = 100;
	public const int LOADING_LE_FINISH = 109;
	
	public const int LOADING_CHECK_DISK = 200;
	
	public const int LOADING_NET_CONNECT = 201;
	public const int LOADING_NET_CONNECT_COMP = 202;
	
	public const int LOADING_CHECK_VERSION = 203;
	public const int LOADING_CHECK_VERSION_COMP = 204;
	public const int LOADING_ASEET_SETTING = 205;
	public const int LOADING_ASSET = 206;
	public const int LOADING_START_LOGIN = 207;
	public const int LOADING_COMBAT_LOGIN_CHECK = 208;
	public const int LOADING_COMBAT_LOGIN = 209;
	public const int LOADING_PERSONAL_DATA = 300;
	public const int LOADING_PERSONAL_DATA_START = 301;
	public const int LOADING_PERSONAL_DATA_END = 302;
	public const int LOADING_PERSONAL_DATA_RESTART = 303;
	public const int LOADING_PERSONAL_DATA_COMPLETE = 304;
	
	public const int LOADING_FRIEND_LIST = 400;
	public const int LOADING_FRIEND_LIST_START = 401;
	public const int LOADING_FRIEND_LIST_COMPLETE = 402;
	
	/// <summary>
	/// Error states come in pairs. Update reacts to the first value by opening a popup, and the
	/// popup opener moves loadingState to the second value so Update does not open the popup again
	/// on the next frame.
	/// </summary>
	public const int LOADING_NET_ERROR = 800;
	public const int LOADING_NET_ERR_POP = 801;
	public const int LOADING_NET_SERVERDOWN = 850;
	public const int LOADING_NET_SERVERDOWN_POP = 851;
	public const int LOADING_NET_UPDATE = 860;
	public const int LOADING_NET_UPDATE_POP = 861;
	
	public const int LOADING_NEXT = 900;
	public const int LOADING_COMPLETE = 1100;
	public const int LOADING_BLACK = 1200;
	public const int LOADING_NICKNAME = 1300;
	public const int LOADING_NICKNAME_POPUP = 1301;

	/// <summary>
	/// Type codes that NetComp switches on; each network response arrives tagged with one of them.
	/// </summary>
	private const int REQ_CONNECT = 0;
	private const int REQ_GET_VERSION = 1;
	private const int REQ_LOGIN_CHECK = 2;
	private const int REQ_PERSONAL_DATA = 3;
	private const int REQ_UPDATE_LAST_STAGE = 4;
	/// <summary>
	/// Not a request type. It is the index passed to netMgr.getResult to pull the monthly event
	/// array out of the personal data response.
	/// </summary>
	private const int RESULT_MONTHLY_EVENT = 12;
	private const int REQ_STAGE_FRIEND_LIST = 27;
	private const int REQ_GAME_USER_ID_UPDATE = 29;
	private const int IEVT_NTF_CLOSE = 100;
	private const int IEVT_NTF_INFORM = 101;
	
	/// <summary>
	/// Static, so other scripts can read the current phase. Awake resets it to LOADING_INIT each
	/// time the scene loads, including the reload after a network error.
	/// </summary>
	public static int loadingState = TitleScene.LOADING_INIT;
	/// <summary>
	/// Set only once the whole chain has finished, just before the switch to the main scene.
	/// </summary>
	public static bool isLoading = false;
	
	public Camera camera;
	public GameObject cover;
	public Fade fade;
	public Image loadingBar;
	public Text progressText;
	public Text versionText;
	public GameObject WaitIcon;
	public GameObject loadingUI;
	public GameObject netErrPopup;
	public GameObject termsPopup;
	public GameObject leLoginButton;
	public GameObject serverDownPopup;	//To close game.
	public GameObject newVersionPopup;	//To close game.
	
	public GameObject nickNamePopup;
	public Text defaultNickName;
	public Text nickName;

	public APaymentHelperDemo sdkHelper;
	
	private UserPreference user;
	private PersonalData personal;
	private EventManager eventMgr;
    private NetManager netMgr;
	private Button btnAgree;
    private string PANDA_VERSION_PATH;
	private string provision;
	private string packageBundleVersion;
	private string cacheVersion;
	/// <summary>
	/// Elapsed seconds for the connect and version-check timeouts. StartLogin and
	/// StartLoadingPersonalData also use it as a simulated progress counter, but only the two
	/// timeout steps reset it.
	/// </summary>
	private float netTimer;
	private bool netError;
	private string errorMsg = string.Empty;
	private string serverDownMent = string.Empty;
	private string storeUrl;
	/// <summary>
	/// Once OpenNetErrorPopup sets timerStart, Update adds frame time here and reloads the title
	/// scene after more than two seconds.
	/// </summary>
	private float closeCnt = 0f;
	private bool timerStart = false;
	/// <summary>
	/// Set by Wait(false) so that Update hides the wait icon on its next frame rather than at the
	/// call site.
	/// </summary>
	private bool isWaitIcon = false;
	/// <summary>
	/// Appended as the rnd query value to the resource URLs built here. Because Random.value lies
	/// in [0,1], the key ranges from 0 to 1000 and changes each time Awake runs.
	/// </summary>
	private int wwwRandomKey;
	private int connectTryCnt;
	private string gameID;
	/// <summary>
	/// The BUNDLE_VERSION object from bundle.json, mapping bundle keys to cache versions. It stays
	/// null until the GetBundleVersion coroutine succeeds.
	/// </summary>
	private JsonBase.JsonObject versionList;
	/// <summary>
	/// Filled by SetDataInfo from BUNDLE_CHARACTER and read by LoadAndInitAssetBundle, so the
	/// setting bundle must be parsed first.
	/// </summary>
	private string[] CharactertBundleName;
	public bool editorRemoveCache = false;
	/// <summary>
	/// loadFileNum is the total shown in the "(count/total)" progress text. Each loader increments
	/// loadFileCount before checking whether its bundle is already registered, so skipped bundles
	/// still count.
	/// </summary>
	private int loadFileNum;
	private int loadFileCount;
	
	/// <summary>
	/// Unity calls this before Start, so the managers, user settings and SDK listener are in place
	/// before the startup chain begins.
	/// </summary>
	void Awake()
    {
		camera.orthographicSize = Context.ORTHOGRAPHICS_SIZE;
		
		loadingState = LOADING_INIT;
		cover.SetActive(false);
		fade.Initialize();
		
		user = UserPreference.Instance;
		personal = PersonalData.Instance;
		eventMgr = EventManager.Instance;
		netMgr = NetManager.Instance;
		netMgr.SetUserPreference();

		// Loads the stored setting flags into the user preference before any step runs.
		bool[] settings = LocalDataManager.GetSettingData();
		this.user.UserSettings(settings, false);

		// Random.value is inclusive at both ends, so multiplying by 1000 and truncating gives
		// 0..1000.
		wwwRandomKey = (int)(UnityEngine.Random.value * 1000);
		sdkHelper.setListener(this);
		connectTryCnt = 0;
	}
	
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine. Each yield return StartCoroutine waits for
	/// that step to end before the next line runs, so the order below is the order of the phases.
	/// </summary>
	IEnumerator Start()
	{
		StartCoroutine(this.fade.FadeIn());

		// When an account change is pending, terms, event setup and the first loading bar text are
		// skipped and the chain goes straight to the SDK login; LeLogin then clears the change
		// flag.
		if (!user.IsChangeAccount())
		{
			SetLoadingProgress(0f);
			SetProgressText("服务正在加载。");
			yield return null;
			SetLoadingProgress(0.78f);
			
			yield return StartCoroutine("LoadTerms");
			
			loadingState = LOADING_TERMS;
			yield return StartCoroutine("CheckTerms");
			
			loadingState = LOADING_EVENT;
			yield return StartCoroutine("LoadEvent");
		}
		
		loadingState = TitleScene.LOADING_LE;
		yield return StartCoroutine("CheckLe");

		SetLoadingProgress(0f);
		loadingState = TitleScene.LOADING_CHECK_DISK;
		SetProgressText("正在扫描文件。");
		yield return null;
		
		SetLoadingProgress(0.1f);
		yield return StartCoroutine("CheckDisk");

		SetLoadingProgress(1f);
		
		yield return null;
		loadingState = TitleScene.LOADING_NET_CONNECT;
		// Wait(true) shows the spinner at once. The matching hide comes from a NetComp case or
		// from a popup opener on error.
		Wait(true);
		SetProgressText("您正在连接到网络。");
		yield return null;
		yield return StartCoroutine("NetworkConnect");
		SetLoadingProgress(1f);
		
		yield return null;

		// Runs only after the connect step, once the resource root URL has been set.
		Singleton<WebLogger>.Instance.Initialize();
		
		loadingState = TitleScene.LOADING_CHECK_VERSION;
		Wait(true);
		SetProgressText("检查版本。");
		yield return null;
		yield return StartCoroutine("CheckServerVersion");
		SetLoadingProgress(1f);
		
		
		yield return null;
		
		//bundle version json 가져오기
		yield return StartCoroutine("GetBundleVersion");
		
		SetLoadingProgress(0f);
		// LoadSettingBundle parses the setting data that fills CharactertBundleName and the map
		// table, and the next step walks both.
		loadingState = TitleScene.LOADING_ASEET_SETTING;
		yield return StartCoroutine("LoadSettingBundle");
		
		loadingState = TitleScene.LOADING_ASSET;
		yield return StartCoroutine("LoadAndInitAssetBundle");
		
		SetLoadingProgress(0f);
		SetProgressText("登录中。");
		yield return StartCoroutine("StartLogin");
		SetLoadingProgress(1f);
		yield return null;
		
		SetLoadingProgress(0f);
		loadingState = TitleScene.LOADING_PERSONAL_DATA;
		Wait(true);
		SetProgressText("和熊猫伙伴一起游戏。");
		yield return StartCoroutine("StartLoadingPersonalData");
		SetLoadingProgress(1f);
		
		yield return null;

		loadingState = TitleScene.LOADING_FRIEND_LIST;
		yield return StartCoroutine("LoadingFriendList");

		// Marks loading as finished before the scene switch starts.
		isLoading = true;
		SetProgressText("转到主屏幕。");
		StartCoroutine(this.ChangeScene(TitleScene.SCENE_MAIN));
	}

	void Update()
	{
		// These checks run every frame. Each opener changes loadingState to its _POP value, so a
		// popup opens only once per error.
		if( TitleScene.loadingState == TitleScene.LOADING_NET_ERROR )
		{
			OpenNetErrorPopup();
		}
		if( TitleScene.loadingState == TitleScene.LOADING_NET_SERVERDOWN )
		{
			OpenServerDownPopup();
		}
		if( TitleScene.loadingState == TitleScene.LOADING_NET_UPDATE )
		{
			OpenUpdatePopup();
		}
		
		// Only OpenNetErrorPopup sets timerStart, either directly or through BundleError.
		// Reloading the title scene restarts the whole chain from Awake.
		if (timerStart) {
			closeCnt += Time.deltaTime;
			if (closeCnt > 2.0f) {
				Application.LoadLevel(TitleScene.SCENE_TITLE);
				timerStart = false;
			}
		}
		
		// The deferred hide requested by Wait(false).
		if (isWaitIcon) {
			WaitIcon.SetActive(false);
			isWaitIcon = false;
		}
	}
	
	private void SetLoadingProgress(float value)
	{
		// Image.fillAmount is clamped to 0..1 by Unity, so callers may pass ratios slightly over
		// 1.
		loadingBar.fillAmount = value;
	}
	
	private void SetProgressText(string txt)
	{
		progressText.text = txt;
	}
	
	/// <summary>
	/// Showing the icon is immediate; hiding is only flagged here and carried out in the next
	/// Update.
	/// </summary>
	public void Wait(bool isOpen) {
		if (isOpen) {
			WaitIcon.SetActive(true);	
		} else {
			isWaitIcon = true;
		}
	}
	
	public void TimeLimit() {
		
	}
	
	private IEnumerator LoadTerms()
	{
		// Loads the bundled Terms text. provision is kept so that SetTermsPopup can fill the
		// Content text later.
		TextAsset termsFile = Resources.Load("Terms") as TextAsset;
		provision = termsFile.text;
		user.SetProvision(provision);
		
		yield return null;
	}
	
	private IEnumerator CheckTerms()
	{
		// If the terms were already accepted on this device, the step returns at once. Otherwise
		// it waits for the Agree button to set LOADING_TERMS_COMP.
		bool userTerms = LocalDataManager.GetTerms();
		if(userTerms == false)
		{
			SetTermsPopup();
			while(loadingState != LOADING_TERMS_COMP)
			{
				yield return null;
			}
		}
	}
	
	private IEnumerator LoadEvent()
	{
		eventMgr.SetWholeEvent();
		yield return null;
	}
	
	/// <summary>
	/// Finds children by name. BtnAgree is cached into btnAgree, and Content gets the terms text,
	/// resized to its preferred height at width 508 and moved down by half that height plus 3. For
	/// example, a text 400 units tall ends at y = -203.
	/// </summary>
	private void SetTermsPopup()
	{
		cover.SetActive(true);
		termsPopup.SetActive(true);

		Transform[] terms = termsPopup.GetComponentsInChildren<Transform>();

		for (int i = 0; i < terms.Length; i++) {
			if(terms[i].name == "BtnAgree")
			{
				btnAgree = terms[i].gameObject.GetComponent<Button>();
			}
			else if(terms[i].name == "Content")
			{
				terms[i].gameObject.GetComponent<Text>().text = provision;
				float textH = terms[i].gameObject.GetComponent<Text>().preferredHeight;
				float posY = textH / 2f;
				terms[i].gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(508,	textH);
				terms[i].transform.localPosition = new Vector3(0f, -posY - 3, 0f);
			}
		}
	}
	
	/// <summary>
	/// Button handler that releases CheckTerms and stores the acceptance, so later launches skip
	/// the popup until GoAppStore deletes it.
	/// </summary>
	public void Agree()
	{
		loadingState = LOADING_TERMS_COMP;
		LocalDataManager.SetTerms(true);
		cover.SetActive(false);
		termsPopup.SetActive(false);
	}
	
	/// <summary>
	/// Shows the login button and waits until LeLoginFinish sets LOADING_LE_FINISH. That happens on
	/// success in LEPluginResult or on SDK_COMPLETE_LOGIN in ResSDK. A failure or cancel only shows
	/// the button again, so this step has no timeout and waits for the user.
	/// </summary>
	private IEnumerator CheckLe()
	{
		ShowLeLogin();
		
		while(loadingState != LOADING_LE_FINISH)
		{
			yield return null;
		}
	}
	
	private void ShowLeLogin()
	{
		leLoginButton.SetActive(true);
	}
	
	/// <summary>
	/// Both branches call sdkHelper.OnLogin. With an account change pending, the flag is also
	/// cleared, so the next launch takes the normal path through terms and events.
	/// </summary>
	public void LeLogin()
	{
		if (user.IsChangeAccount()){
			sdkHelper.OnLogin();
			user.ChangeAccount(false);
		} else {
			sdkHelper.OnLogin();
		}
	}
	
	/// <summary>
	/// Hides the login button and shows the loading UI. Setting LOADING_LE_FINISH releases
	/// CheckLe's wait.
	/// </summary>
	private void LeLoginFinish()
	{
		leLoginButton.SetActive(false);
		loadingUI.SetActive(true);
		loadingState = LOADING_LE_FINISH;
	}
	
	/// <summary>
	/// Prefers the stored last version and falls back to the bundled Version text asset.
	/// SetCacheVersion substitutes 0.0.0 for an empty value, so cacheVersion is non-empty after
	/// either call and the wait loop below exits at once.
	/// </summary>
	private IEnumerator CheckDisk()
	{
		print("CheckDisk Called");
		string lastVersion = LocalDataManager.GetLastVersion();
		
		if( string.IsNullOrEmpty(lastVersion) )
		{
			ReadNativeVersion();
		}
		else
		{
			SetCacheVersion(lastVersion);
		}
		
		while( string.IsNullOrEmpty( cacheVersion ))
		{
			yield return null;
		}
	}
	
	private void ReadNativeVersion()
	{
		TextAsset nativeVersion = Resources.Load("Version") as TextAsset;
		SetCacheVersion(nativeVersion.text.Trim());
	}

	/// <summary>
	/// Sets both the field that the REQ_GET_VERSION case later trims into the resource path and the
	/// on-screen version label, for example "v1.2.3".
	/// </summary>
	private void SetCacheVersion(string v)
	{
		if( string.IsNullOrEmpty(v) )
		{
			cacheVersion = "0.0.0";
		}
		else
		{
			cacheVersion = v;
		}
		versionText.text = "v" + cacheVersion;
	}
	
	/// <summary>
	/// 코루틴 처리후 return의 타입을 맞춰주어야 Unity 버젼 차이 존재
	/// </summary>
	private IEnumerator NetworkConnect()
	{
		// Two waits follow. The first drives the bar as netTimer/30, half full after 15 seconds,
		// and raises error -2 once 30 seconds pass. The second waits for LOADING_NET_CONNECT_COMP,
		// which only the REQ_CONNECT response sets. After an error the second loop keeps waiting,
		// and Update's popup and reload timer take over instead.
		netTimer = 0f;
		netError = false;
		
		netMgr.Req_Connect( this );

		float timeout = 30f;
		while(loadingState == LOADING_NET_CONNECT)
		{
			netTimer += Time.deltaTime;
			SetLoadingProgress(netTimer / timeout);
			if(netTimer > timeout)
			{
				OnNetError(-2);
				break;
			}
			yield return null;
		}
		
		while(loadingState != LOADING_NET_CONNECT_COMP)
		{
			yield return null;
		}
	}
	#region NetListener
	/// <summary>
	/// Handles each network response by type. Each case stores what it needs and advances
	/// loadingState so that the coroutine polling for that value can continue; several cases also
	/// hide the wait icon.
	/// </summary>
	public void NetComp(int type, JsonBase.Json j)
	{
		switch (type)
		{
		case REQ_CONNECT:
			// The connect response carries envVars. The resource root is webHost + "/" + webBase;
			// for example, host "h" with base "b/" gives "h/b/", and "china/" is then appended for
			// Context.PANDA_RES_URL.
			JsonBase.JsonObject envVars = (JsonBase.JsonObject)((JsonBase.JsonObject)j).Get("envVars");
			string webHost = envVars.GetString("webHost");
			string webBase = envVars.GetString("webBase");
			string rsPath = webHost + "/" + webBase;
			string appVer = envVars.GetString("appVer");

			print("appVer : " + appVer + ", rsPath : " + rsPath);
			
			PANDA_VERSION_PATH = rsPath + "version.json?rnd=" + wwwRandomKey;
			
			if(string.IsNullOrEmpty(rsPath) == false)
			{
				Context.PANDA_RES_URL = rsPath;

				Context.PANDA_RES_URL += "china/";
				Wait(false);
				loadingState = LOADING_NET_CONNECT_COMP;
			}
			else
			{
				OnNetError( -3 );
			}
		break;
		case REQ_GET_VERSION:
			Wait(false);
			// Replaces the last version component with 0 and appends the result as a folder. For
			// example, cacheVersion "1.2.3" gives "1.2.0", so the bundle root becomes
			// PANDA_RES_URL + "1.2.0/", and every patch number of 1.2 maps to the same folder.
			string realVersion = cacheVersion.Substring(0, cacheVersion.LastIndexOf(".")+1) + "0";
			Context.PANDA_RES_URL += realVersion + "/";
			print("PANDA_RES_URL : " + Context.PANDA_RES_URL);
			// Releases the second wait in CheckServerVersion.
			loadingState = LOADING_CHECK_VERSION_COMP;
		break;
		case REQ_LOGIN_CHECK:
			// The result object carries the user id, the manner value and dateLastConn, which are
			// read below.
			JsonBase.JsonObject JLoginCheck = (JsonBase.JsonObject)((JsonBase.JsonObject)j).Get("result");
			print(JLoginCheck);

			string userId = JLoginCheck.GetString("userId");

			user.SetName(userId);
			
			// Ids that start with this fixed prefix send the player to the nickname popup.
			bool isImsi = userId.StartsWith("DORREVIK_");

			// Any non-zero manner value counts as true.
			bool isBlack = (JLoginCheck.GetInt("manner") == 0) ? false : true;
			
			bool isDateEvent = false;
			// eventResult is optional. Any entry with type 201 sets the flag, and any exception
			// while walking the array resets it to false instead of failing the login.
			if(((JsonBase.JsonObject)j).Get ("eventResult") != null)
			{
				JsonBase.JsonArray eventResult = (JsonBase.JsonArray)((JsonBase.JsonObject)j).Get("eventResult");
				try
				{
					for(int i = 0; i < eventResult.Size(); i++)
					{
						
						JsonBase.JsonObject eventObj = (JsonBase.JsonObject)eventResult.Get(i);
						print(eventObj.ToJsonStringPretty());
						if( eventObj.GetInt("type") == 201 )
						{
							isDateEvent = true;
							break;
						}
					}
				}
				catch(Exception err)
				{
					isDateEvent = false;
				}
			}
			eventMgr.SetTodayEvent(((JsonBase.JsonObject)((JsonBase.JsonObject)j).Get("result")).GetString("dateLastConn"), isDateEvent);
			
			user.SetMonthlyGift(isDateEvent);
			
			Wait(false);

			// A non-zero manner takes precedence over the nickname check. LOADING_BLACK is neither
			// complete nor nickname, so StartLogin keeps looping without advancing the bar.
			if(isBlack)
			{
				loadingState = LOADING_BLACK;
			}
			else if(isImsi)
			{
				loadingState = LOADING_NICKNAME;
			}
			else
			{
			loadingState = LOADING_COMPLETE;
			}
			
		break;
		// Stores the plain nickname, not the Base64 form sent to the server, then ends
		// StartLogin's wait.
		case REQ_GAME_USER_ID_UPDATE:
			user.SetName(gameID);
			loadingState = LOADING_COMPLETE;
		break;
		case REQ_PERSONAL_DATA:
			personal.SetPersonalData(j);
			
			// Only the first monthly event entry's eventCnt is used, and only when the array is
			// non-empty.
			print((JsonBase.JsonArray)netMgr.getResult(j, RESULT_MONTHLY_EVENT));
			if(((JsonBase.JsonArray)netMgr.getResult(j, RESULT_MONTHLY_EVENT)).Size() > 0)
			{
				int monthlyCnt = ((JsonBase.JsonObject)((JsonBase.JsonArray)netMgr.getResult(j, RESULT_MONTHLY_EVENT)).Get(0)).GetInt("eventCnt");
				print("monthlyCnt : " + monthlyCnt);
				user.SetMonthlyEventCnt(monthlyCnt);
			}

			// A player with no recorded last stage triggers a second request. Completion then
			// waits for REQ_UPDATE_LAST_STAGE, which records STAGE_01_01 as the last stage.
			loadingState = LOADING_PERSONAL_DATA_END;
			string stageCode = user.GetLastStage();
			if(stageCode.Length == 0)
			{
				loadingState = LOADING_PERSONAL_DATA_RESTART;
				netMgr.Req_UpdateLastStage(this);
			}
			else
			{
				Wait(false);
				loadingState = LOADING_PERSONAL_DATA_COMPLETE;
			}
		break;
		// Releases the wait in LoadingFriendList.
		case REQ_STAGE_FRIEND_LIST:
			personal.SetStageFriendList(j);
			loadingState = LOADING_FRIEND_LIST_COMPLETE;
		break;
		case REQ_UPDATE_LAST_STAGE:
			Wait(false);
			user.SetLastStage("STAGE_01_01");
			personal.CompLastStageUpdt(j);
			loadingState = LOADING_PERSONAL_DATA_COMPLETE;
		break;
		// Close and inform notifications are accepted and ignored.
		case IEVT_NTF_CLOSE:
			//nothing
		break;
		case IEVT_NTF_INFORM:
		break;
		}
	}
	
	/// <summary>
	/// Only flags the error; the popup opens from Update on the next frame. The type is printed and
	/// nothing else: -2 comes from the timeouts here and -3 from an empty resource path.
	/// </summary>
	public void OnNetError( int type )
	{
		print("OnNetError " + type);
		netError = true;
		TitleScene.loadingState = LOADING_NET_ERROR;
	}
	
	/// <summary>
	/// Clears the stored version, shows the error popup over the cover, and starts the two-second
	/// reload timer that Update runs.
	/// </summary>
	private void OpenNetErrorPopup()
	{
		Wait(false);
		LocalDataManager.DeleteVersion();
		
		TitleScene.loadingState = LOADING_NET_ERR_POP;
		SetProgressText(errorMsg);
		cover.SetActive(true);
		netErrPopup.SetActive(true);
		
		closeCnt = 0f;
		timerStart = true;
	}
	#endregion
	#region SDKListener
	/// <summary>
	/// Login and change-account results are handled alike. On Success, the user id and nickname
	/// from data are stored and CheckLe is released. On Failure or Cancle, the login button is
	/// shown again. Other function names and results are ignored.
	/// </summary>
	public void LEPluginResult(string fncName, string result, Hashtable data)
	{
		print("LEPluginResult " + fncName + " : " + result);
		switch(fncName)
		{
		case LE_LOGIN:
		case LE_CHANGE_ACCOUNT:
			switch(result)
			{
			case "Success":
				user.SetLeUserId( Convert.ToString( data["userId"]));
				user.SetLeNickName( Convert.ToString( data["NickName"]));
				LeLoginFinish();
				break;
			case "Failure":
			case "Cancle":
				ShowLeLogin();
				break;
			}
			break;
		}
	}
	#endregion SDKListener

	/// <summary>
	/// Uses the same two-stage wait as NetworkConnect, with a 60-second limit, so the bar is a
	/// third full after 20 seconds. The step moves on only once NetComp handles a REQ_GET_VERSION
	/// response.
	/// </summary>
	private IEnumerator CheckServerVersion()
	{
		netTimer = 0f;
		netError = false;
		
		print("packageBundleVersion : " + packageBundleVersion);
		netMgr.Req_LoginCheck(this, packageBundleVersion);
		
		float timeout = 60f;
		while(loadingState == LOADING_CHECK_VERSION)
		{
			netTimer += Time.deltaTime;
			SetLoadingProgress(netTimer / timeout);
			if(netTimer > timeout)
			{
				OnNetError( -2 );
				break;
			}
			yield return null;
		}
		
		while(loadingState != LOADING_CHECK_VERSION_COMP)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Unlike the network error popup, no reload timer starts here. The popup text is passed in
	/// from serverDownMent.
	/// </summary>
	private void OpenServerDownPopup()
	{
		Wait(false);
		LocalDataManager.DeleteVersion();
		
		TitleScene.loadingState = TitleScene.LOADING_NET_SERVERDOWN_POP;
		SetProgressText(errorMsg);
		loadingUI.SetActive(false);
		cover.SetActive(true);
		serverDownPopup.SetActive(true);
		serverDownPopup.GetComponent<ServerDownPopup>().SetMent(serverDownMent);
	}
	
	/// <summary>
	/// Only shows the popup; OnNewVersionPopupOk sends the player to the store.
	/// </summary>
	private void OpenUpdatePopup()
	{
		Wait(false);
		TitleScene.loadingState = TitleScene.LOADING_NET_UPDATE_POP;
		loadingUI.SetActive(false);
		cover.SetActive(true);
		newVersionPopup.SetActive(true);
	}
	
	public void OnNewVersionPopupOk()
	{
		GoAppStore();
	}
	
	/// <summary>
	/// Called from StartLogin's loop. Switching to LOADING_NICKNAME_POPUP makes it run once. The
	/// suggested name is the SDK nickname, or the login user id when that nickname is empty.
	/// </summary>
	private void OpenNickNamePopup()
	{
		Wait(false);
		
		TitleScene.loadingState = TitleScene.LOADING_NICKNAME_POPUP;
		loadingUI.SetActive(false);
		cover.SetActive(true);

		if (user.GetLeNick().Length > 0) {
			defaultNickName.text = user.GetLeNick();
		} else {
			defaultNickName.text = user.GetName();
		}
		nickNamePopup.SetActive(true);
	}
	
	/// <summary>
	/// An empty entry falls back to the suggested name. The name goes to the server Base64-encoded,
	/// and the REQ_GAME_USER_ID_UPDATE response completes the login.
	/// </summary>
	public void OnNickNamePopupOK()
	{
		gameID = nickName.text;
		if (gameID.Length == 0 && defaultNickName.text.Length > 0) {
			gameID = defaultNickName.text;
		}
		netMgr.Req_GameUserIDUpdate (NickBase64Encoding(gameID), this);
	}
	
	/// <summary>
	/// Encodes the string as UTF-8, then as Base64; for example, "ab" becomes "YWI=". If encoding
	/// throws, as it does for null input, the input is returned unchanged.
	/// </summary>
	public static string NickBase64Encoding(string str)
	{
		try
		{
			byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(str);
			return System.Convert.ToBase64String(encbuff);
		}
		catch(Exception error)
		{
			return str;
		}
	}
	
	/// <summary>
	/// Clears the stored version and terms acceptance. Both mobile platforms open the same
	/// storeUrl, other platforms only log it, and the application quits in every case.
	/// </summary>
	public void GoAppStore()
	{
		LocalDataManager.DeleteVersion();
		LocalDataManager.DeleteTerms();
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL(storeUrl);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL(storeUrl);
		}
		else
		{
			print("GoAppStore " + storeUrl);
		}
		Application.Quit();
	}
	
	/// <summary>
	/// Sends the login request and waits for LOADING_COMPLETE, set either directly by the login
	/// response or after the nickname update. Progress is simulated: netTimer rises by 8 per second
	/// and is capped at 60, so the bar fills in 7.5 seconds from zero. netTimer is not reset here,
	/// so it continues from the version check's value.
	/// </summary>
	private IEnumerator StartLogin()
	{
		
		TitleScene.loadingState = TitleScene.LOADING_START_LOGIN;
		
		netMgr.Req_Login(this);
		while(TitleScene.loadingState != TitleScene.LOADING_COMPLETE)
		{
			if(TitleScene.loadingState == TitleScene.LOADING_NICKNAME)
			{
				OpenNickNamePopup();
			}
			else if (TitleScene.loadingState != TitleScene.LOADING_BLACK)
			{
				netTimer += (Time.deltaTime * 8f);
				if(netTimer > 60f)
				{
					netTimer = 60f;
				}
				SetLoadingProgress(netTimer / 60f);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Closes the nickname popup and cover and restores the loading UI, whether or not the popup
	/// was shown. The bar uses the same simulated counter, which continues from StartLogin, so if
	/// StartLogin already capped netTimer at 60 the bar shows full at once.
	/// </summary>
	private IEnumerator StartLoadingPersonalData()
	{
		
		loadingState = LOADING_PERSONAL_DATA;
		
		nickNamePopup.SetActive(false);
		loadingUI.SetActive(true);
		cover.SetActive(false);
		
		loadingState = TitleScene.LOADING_PERSONAL_DATA_START;
		netMgr.Req_PersonalData(this);
		
		while(loadingState != TitleScene.LOADING_PERSONAL_DATA_COMPLETE)
		{
			netTimer += (Time.deltaTime * 8f);
			if(netTimer > 60f)
			{
				netTimer = 60f;
			}
			SetLoadingProgress(netTimer / 60f);
			yield return null;
		}
	}
	
	/// <summary>
	/// Waits for the REQ_STAGE_FRIEND_LIST response, with no timeout.
	/// </summary>
	private IEnumerator LoadingFriendList()
	{
		loadingState = TitleScene.LOADING_FRIEND_LIST_START;
		netMgr.Req_StageFriendList(this);
		while(loadingState != TitleScene.LOADING_FRIEND_LIST_COMPLETE)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Downloads bundle.json from the versioned resource root set by REQ_GET_VERSION and keeps its
	/// BUNDLE_VERSION object. On error it hands off to BundleError, which never returns, so the
	/// chain stops there.
	/// </summary>
	private IEnumerator GetBundleVersion()
	{
		string url = Context.PANDA_RES_URL + "bundle.json?rnd=" + wwwRandomKey;
		print (url);
		WWW www = new WWW(url);
		
		while (!www.isDone)
		{
			SetLoadingProgress(www.progress);
			yield return null;
		}
		
		if(www.error != null)
		{
			yield return StartCoroutine("BundleError", www.error);
		}
		else
		{
			JsonBase.JsonObject jo = (JsonBase.JsonObject)JsonBase.JsonParser.Parse(www.text);

			versionList = (JsonBase.JsonObject)jo.Get("BUNDLE_VERSION");
		}
		www.Dispose();
	}
	
	/// <summary>
	/// Returns 0 on any failure, including a missing key or versionList still being null. The
	/// result is passed as the cache version to LoadFromCacheOrDownload.
	/// </summary>
	private int GetBundleVersion(string bundleKey)
	{
		try
		{
			return versionList.GetInt(bundleKey);
		}
		catch
		{}
		return 0;
	}
	
	private IEnumerator LoadSettingBundle()
	{
		yield return StartCoroutine("LoadSettingFile");
	}
	
	/// <summary>
	/// The total is the character bundles plus the maps plus the 15 fixed loaders that follow; for
	/// example, 10 characters and 20 maps give 45. Map entries are read by integer key 0..Count-1,
	/// which matches how SetDataInfo stores the map table.
	/// </summary>
	private IEnumerator LoadAndInitAssetBundle()
	{
		loadFileCount = 0;
		Hashtable mapTbl = user.GetMapTable();
		loadFileNum = CharactertBundleName.Length + mapTbl.Count + 15;
		for(int i = 0; i < CharactertBundleName.Length; i++)
		{
			yield return StartCoroutine("LoadCharacter", CharactertBundleName[i]);
		}
		for(int i = 0; i < mapTbl.Count; i++)
		{
			MapData<Template> data = ((MapData<Template>)mapTbl[i]);

			yield return StartCoroutine("LoadMap", data.GetName());
		}
		yield return StartCoroutine("LoadEventMap");
		yield return StartCoroutine("LoadCharacterGallery");
		yield return StartCoroutine("LoadCashProduct");
		yield return StartCoroutine("LoadSoundEffect");
		yield return StartCoroutine("LoadSoundGame");
		yield return StartCoroutine("LoadSoundMovingPlane");
		yield return StartCoroutine("LoadSoundResult");
		yield return StartCoroutine("LoadSoundTitle");
		yield return StartCoroutine("LoadRoulette");
		yield return StartCoroutine("LoadGameMapData");
		yield return StartCoroutine("LoadGameUI");
		yield return StartCoroutine("LoadGameBlock");
		yield return StartCoroutine("LoadGameSquare");
		yield return StartCoroutine("LoadGameEffect");
		yield return StartCoroutine("LoadPackage");
	}
	
	/// <summary>
	/// If the setting bundle is already registered with AssetBundleManager, the download is skipped
	/// and its data is only parsed again.
	/// </summary>
	private IEnumerator LoadSettingFile()
	{
		SetProgressText("正在加载资源设置文件。");
		String path = Context.PANDA_RES_URL + "Data/setting.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_SETTING_FILE ))
		{
			SetDataInfo();
			yield break;
		}
		
		int bv = GetBundleVersion(ASSET_BUNDLE_SETTING_FILE);
		print("setting : " + bv);
		// LoadFromCacheOrDownload reuses a cached copy of version bv when one exists. The using
		// block disposes the WWW after the bundle has been registered.
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_SETTING_FILE : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_SETTING_FILE);
			}
			// Reached only when the download succeeded, because BundleError never returns.
			SetDataInfo();
		}
	}
	
	/// <summary>
	/// Parses the JSON text asset inside the setting bundle and pushes each section into
	/// UserPreference. Tables keyed by ID overwrite on duplicates: a repeated character ID keeps
	/// only the last entry in characterTable, while characterCode still lists it twice.
	/// </summary>
	public void SetDataInfo()
	{
		print("SetDataInfo called!!");
		AssetBundle setting;
		setting = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_SETTING_FILE);
		
		//CHARACTER
		TextAsset JSON1 = ((TextAsset)setting.LoadAsset(ASSET_BUNDLE_SETTING_FILE));
		string value = JSON1.text;

		JsonBase.JsonObject jo = (JsonBase.JsonObject)JsonBase.JsonParser.Parse(value);
		JsonBase.JsonArray cList = (JsonBase.JsonArray)jo.Get(ASSET_BUNDLE_CHARACTER);
		Hashtable characterTable = new Hashtable();
		int cSize = cList.Size();
		string[] characterCode = new string[cSize];
		for(int i=0; i < cSize; i++)
		{
			JsonBase.JsonObject json = (JsonBase.JsonObject)cList.Get(i);
			CharacterData<Template> cd = new CharacterData<Template>();
			
			string code = json.GetString("ID");
			int index = json.GetInt("index");
			int starNum = json.GetInt("stargrade");
			string name = json.GetString("name");
			string description = json.GetString("description");
			string state = json.GetString("state");
			int scoreAbility = json.GetInt("scoreability");
			JsonBase.JsonObject skill = (JsonBase.JsonObject)(((JsonBase.JsonArray)json.Get("skill")).Get(0));
			
			characterCode[i] = code;
			cd.SetBasicInfo(name, starNum, description, code, index, scoreAbility, skill, state);
			characterTable[code] = cd;
		}
		print("characterTable count : " + characterTable.Count);
		user.SetCharacterCode(characterCode);
		user.SetCharacterTable(characterTable);
		
		//MAP
		JsonBase.JsonArray mList = (JsonBase.JsonArray)jo.Get(ASSET_BUNDLE_MAP);
		Hashtable mapTable = new Hashtable();
		int mSize = mList.Size(); 
		for(int i=0;i<mSize; i++)
		{
			JsonBase.JsonObject json = (JsonBase.JsonObject)mList.Get(i);
			MapData<Template> md = new MapData<Template>();
			
			string name = json.GetString("name");
			int index = json.GetInt("index");
			int mapCnt = json.GetInt("mapcnt");
			JsonBase.JsonArray locX = (JsonBase.JsonArray)json.Get("locationX");
			JsonBase.JsonArray locY = (JsonBase.JsonArray)json.Get("locationY");
			// Y values are read at the same indices as X, so locationY needs at least as many
			// entries as locationX.
			int[] mapLocationX = new int[locX.Size()];
			int[] mapLocationY = new int[locX.Size()];
			for(int j=0; j<mapLocationX.Length; j++)
			{
				mapLocationX[j] = locX.GetInt(j);
				mapLocationY[j] = locY.GetInt(j);
			}
			md.SetMapInfo(name, index, mapCnt, mapLocationX, mapLocationY);
			// Entries are keyed by position 0..n-1, which LoadAndInitAssetBundle relies on when it
			// reads them back.
			mapTable[i] = md;
		}
		print("mapTable count : " + mapTable.Count);
		user.SetMapTable(mapTable);

		//SHOP
		JsonBase.JsonArray shopList = (JsonBase.JsonArray)jo.Get("Shop_Item");
		Hashtable shopTable = new Hashtable();
		int shopSize = shopList.Size(); 
		for(int i=0; i<shopSize; i++)
		{
			JsonBase.JsonObject json = (JsonBase.JsonObject)shopList.Get(i);
			ShopItemData<Template> shop = new ShopItemData<Template>();
			
			string code = json.GetString("ID");
			string name = json.GetString("name");
			string contents = json.GetString("contents");
			int price = json.GetInt("price");
			int combinePrice = json.GetInt("combinePrice");
			int inGamePrice = json.GetInt("inGamePrice");
			int type = json.GetInt("type");
			int minValue = json.GetInt("minValue"); 
			int maxValue = json.GetInt("maxValue"); 
			
			shop.SetBasicInfo( name, code, contents, type, price, minValue, maxValue, combinePrice, inGamePrice );
			shopTable[code] = shop;
		}
		print("ShopItemTable count : " + shopTable.Count);
		user.SetShopItem(shopTable);

		
		JsonBase.JsonArray nextMapList = (JsonBase.JsonArray)jo.Get("NEXT_MAP");
		Hashtable nextMapTable = new Hashtable();
		int nmSize = nextMapList.Size(); 
		for(int i=0; i<nmSize; i++)
		{
			JsonBase.JsonObject json = (JsonBase.JsonObject)nextMapList.Get(i);
			NextMapData<Template> nm = new NextMapData<Template>();
			
			string code = json.GetString("code");
			int coin = json.GetInt("coin");
			int emerald = json.GetInt("emerald");

			// A one-based position in NEXT_MAP order, so the first entry gets 1.
			int edit_index = i + 1;

			nm.SetNextMapInfo(code, coin, emerald, edit_index);
			nextMapTable[code] = nm;
		}
		print("NextMapTable count : " + nextMapTable.Count);
		user.SetNextMap(nextMapTable);

		//CHARACTER_SCOREABILITY
		JsonBase.JsonArray ab = (JsonBase.JsonArray)jo.Get("CHARACTER_SCOREABILITY");
		int aSize = ab.Size(); 
		Hashtable abTable = new Hashtable();
		for(int i=0; i<aSize; i++)
		{
			JsonBase.JsonObject json = (JsonBase.JsonObject)ab.Get(i);
			// Element i is an object whose array sits under the key i as text; for example,
			// element 0 holds key "0". The resulting float array is stored under the integer key
			// i.
			JsonBase.JsonArray item = (JsonBase.JsonArray)json.Get(i.ToString());
			float[] iArr = new float[item.Size()];
			for(int j=0; j<iArr.Length; j++)
			{
				iArr[j] = item.GetFloat(j);
			}
			abTable[i] = iArr;
		}
		user.SetCharacterAbility(abTable);

		JsonBase.JsonArray chaList = (JsonBase.JsonArray)jo.Get("BUNDLE_CHARACTER");
		CharactertBundleName = new string[chaList.Size()];
		for(int i = 0; i < CharactertBundleName.Length; i++)
		{
			CharactertBundleName[i] = chaList.GetString(i);
		}
		print("CharactertBundleName size : " + CharactertBundleName.Length);
		user.SetLimitedCharacter( jo.GetBoolean("LIMITED_CHARACTER"));
		user.SetCharacterEvent( jo.GetBoolean("CHARACTER_EVENT"));

		JsonBase.JsonArray tipList = (JsonBase.JsonArray)jo.Get("Tip");
		string[] tipArr = new string[tipList.Size()];
		for(int i = 0; i < tipArr.Length; i++)
		{
			tipArr[i] = tipList.GetString(i);
		}
		print("tipArr size : " + tipArr.Length);
		user.SetTips(tipArr);
		
		user.SetClaimUrl( jo.GetString("CLAIM_URL") );
		
		JsonBase.JsonArray probCoinList = (JsonBase.JsonArray)jo.Get("PROB_COIN");
		int[] probCoinArr = new int[probCoinList.Size()];
		for(int i = 0; i < probCoinArr.Length; i++)
		{
			probCoinArr[i] = probCoinList.GetInt(i);
		}
		print("probCoinArr size : " + probCoinArr.Length);
		user.SetProbCoin(probCoinArr);
		
		JsonBase.JsonArray probEmeralList = (JsonBase.JsonArray)jo.Get("PROB_EMERALD");
		int[] probEmeralArr = new int[probEmeralList.Size()];
		for(int i = 0; i < probEmeralArr.Length; i++)
		{
			probEmeralArr[i] = probEmeralList.GetInt(i);
		}
		print("probEmeraldArr size : " + probEmeralArr.Length);
		user.SetProbEmerald(probEmeralArr);
		
		JsonBase.JsonArray probEmeralList10 = (JsonBase.JsonArray)jo.Get("PROB_EMERALD10");
		int[] probEmeralArr10 = new int[probEmeralList10.Size()];
		for(int i = 0; i < probEmeralArr10.Length; i++)
		{
			probEmeralArr10[i] = probEmeralList10.GetInt(i);
		}
		print("probEmeraldArr10 size : " + probEmeralArr10.Length);
		user.SetProbEmerald10(probEmeralArr10);
		
		JsonBase.JsonArray probList = (JsonBase.JsonArray)jo.Get("PROB_GATCHA");
		int[] probArr = new int[probList.Size()];
		for(int i = 0; i < probArr.Length; i++)
		{
			probArr[i] = probList.GetInt(i);
		}
		print("probGatchaArr size : " + probArr.Length);
		user.SetProbGatcha(probArr);
		
		JsonBase.JsonArray char1 = (JsonBase.JsonArray)jo.Get("GAMBLE_CHARACTER1");
		string[] char1Arr = new string[char1.Size()];
		for(int i = 0; i < char1Arr.Length; i++)
		{
			char1Arr[i] = char1.GetString(i);
		}
		print("char1Arr size : " + char1Arr.Length);
		user.SetGamebleChar1Star(char1Arr);
		
		JsonBase.JsonArray char2 = (JsonBase.JsonArray)jo.Get("GAMBLE_CHARACTER2");
		string[] char2Arr = new string[char2.Size()];
		for(int i = 0; i < char2Arr.Length; i++)
		{
			char2Arr[i] = char2.GetString(i);
		}
		print("char2Arr size : " + char2Arr.Length);
		user.SetGamebleChar2Star(char2Arr);
		
		JsonBase.JsonArray char3 = (JsonBase.JsonArray)jo.Get("GAMBLE_CHARACTER3");
		string[] char3Arr = new string[char3.Size()];
		for(int i = 0; i < char3Arr.Length; i++)
		{
			char3Arr[i] = char3.GetString(i);
		}
		print("char3Arr size : " + char3Arr.Length);
		user.SetGamebleChar3Star(char3Arr);
		
		JsonBase.JsonArray char4 = (JsonBase.JsonArray)jo.Get("GAMBLE_CHARACTER4");
		string[] char4Arr = new string[char4.Size()];
		for(int i = 0; i < char4Arr.Length; i++)
		{
			char4Arr[i] = char4.GetString(i);
		}
		print("char4Arr size : " + char4Arr.Length);
		user.SetGamebleChar4Star(char4Arr);
		
		// Only the exact string T counts as true for this flag and the share flag below.
		user.PackageExist( jo.GetString("PACKAGE_EXIST").Equals("T") );
		
		user.ShareExist( jo.GetString("SHARE_EXIST").Equals("T") );
		
		JsonBase.JsonArray attendList = (JsonBase.JsonArray)jo.Get("ATTENDANCE_EVENT");
		string[] attendArr = new string[attendList.Size()];
		for(int i = 0; i < attendArr.Length; i++)
		{
			attendArr[i] = attendList.GetString(i);
		}
		user.SetAttendanceEvent( attendArr );
		

		JsonBase.JsonArray shareSDK = (JsonBase.JsonArray)jo.Get("SHARESDK");
		Hashtable sharesdkTable = new Hashtable();
		for(int i = 0; i < shareSDK.Size(); i++)
		{
			JsonBase.JsonObject json = (JsonBase.JsonObject)shareSDK.Get(i);
			ShareSDKData<Template> sharesdk = new ShareSDKData<Template>();
			
			string type = json.GetString("Type");
			string contents = json.GetString("Title");
			string text = json.GetString("Text");
			// Takes the third URL entry (index 2), so each URL array needs at least three items.
			string pageURL = ((JsonBase.JsonArray)json.Get("URL")).GetString(2);
			string image = json.GetString("ImageURL");
			
			sharesdk.SetShareSDK(type, contents, text, pageURL, image);
			sharesdkTable[type] = sharesdk;
		}
		user.SetShareSDKTable(sharesdkTable);
	}
	
	/// <summary>
	/// Every loader below follows the same pattern. It counts the file and updates the
	/// "(count/total)" text, then skips the download if the key is already registered. Otherwise it
	/// downloads with the version from versionList, mirrors download progress on the bar, and
	/// registers the bundle under its key. An error goes to BundleError, which does not return.
	/// </summary>
	private IEnumerator LoadCharacter(string charater)
	{
		loadFileCount++;
		print("LoadCharacter start : " + charater);
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Character/" + charater + UNITY_EXTENTION;
		print("path : " + path);
		if (AssetBundleManager.ContainsAssetBundle(charater)) yield break;
		
		int bv = GetBundleVersion(charater);
		print(charater + " : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "character : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, charater);
			}
		}
		print("LoadCharacter end : " + charater);
	}
	
	/// <summary>
	/// Same pattern as LoadCharacter, reading from the Map folder and keyed by the map name taken
	/// from the map table.
	/// </summary>
	private IEnumerator LoadMap(string map)
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Map/" + map + UNITY_EXTENTION;
		if (AssetBundleManager.ContainsAssetBundle(map)) yield break;
		
		int bv = GetBundleVersion(map);
		print(map + " : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", map + " : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, map);
			}
		}
	}
	
	/// <summary>
	/// From here on, the loaders use fixed names and differ only in path and bundle key. Each one
	/// counts toward the 15 fixed files in loadFileNum.
	/// </summary>
	private IEnumerator LoadEventMap()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Map/EventMap.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_EVENTMAP)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_EVENTMAP);
		print("EventMap : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_EVENTMAP : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_EVENTMAP);
			}
		}
	}
	private IEnumerator LoadCharacterGallery()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "UI/Gallery.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_GALLERY)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_GALLERY);
		print("Gallery : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_GALLERY : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_GALLERY);
			}
		}
	}
	private IEnumerator LoadCashProduct()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "UI/CashProduct.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_CASHPRODUCT)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_CASHPRODUCT);
		print("CashProduct : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_CASHPRODUCT : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_CASHPRODUCT);
			}
		}
	}
	/// <summary>
	/// The five sound bundles come from the Sound folder under the resource root.
	/// </summary>
	private IEnumerator LoadSoundEffect()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Sound/SoundEffect.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_SOUND_EFFECT)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_SOUND_EFFECT);
		print("SoundEffect : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "SoundEffect : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_SOUND_EFFECT);
			}
		}
	}
	private IEnumerator LoadSoundGame()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Sound/SoundGame.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_SOUND_GAME)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_SOUND_GAME);
		print("SoundGame : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "SoundGame : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_SOUND_GAME);
			}
		}
	}
	private IEnumerator LoadSoundMovingPlane()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Sound/SoundMovingPlane.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_SOUND_MOVINGPLANE)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_SOUND_MOVINGPLANE);
		print("SoundMovingPlane : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "SoundMovingPlane : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_SOUND_MOVINGPLANE);
			}
		}
	}
	private IEnumerator LoadSoundResult()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Sound/SoundResult.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_SOUND_RESULT)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_SOUND_RESULT);
		print("SoundResult : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "SoundResult : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_SOUND_RESULT);
			}
		}
	}
	private IEnumerator LoadSoundTitle()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Sound/SoundTitle.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_SOUND_TITLE)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_SOUND_TITLE);
		print("SoundTitle : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "SoundTitle : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_SOUND_TITLE);
			}
		}
	}
	private IEnumerator LoadRoulette()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "UI/Roulette.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_ROULETTE)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_ROULETTE);
		print("Roulette : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_ROULETTE : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_ROULETTE);
			}
		}
	}
	/// <summary>
	/// The four game bundles that start here come from the Game folder.
	/// </summary>
	private IEnumerator LoadGameMapData()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Game/MapData.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_GAME_MAP_DATA)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_GAME_MAP_DATA);
		print("GameMapData : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_GAME_MAP_DATA : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_GAME_MAP_DATA);
			}
		}
	}
	private IEnumerator LoadGameUI()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Game/UI.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_GAME_UI)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_GAME_UI);
		print("GameUI : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_GAME_UI : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_GAME_UI);
			}
		}
	}
	private IEnumerator LoadGameBlock()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Game/Block.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_GAME_BLOCK)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_GAME_BLOCK);
		print("GameBlock : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_GAME_BLOCK : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_GAME_BLOCK);
			}
		}
	}
	private IEnumerator LoadGameSquare()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Game/Square.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_GAME_SQUARE)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_GAME_SQUARE);
		print("GameSquare : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_GAME_SQUARE : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_GAME_SQUARE);
			}
		}
	}
	private IEnumerator LoadGameEffect()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "Game/Effect.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_GAME_EFFECT)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_GAME_EFFECT);
		print("GameEffect : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_GAME_EFFECT : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_GAME_EFFECT);
			}
		}
	}
	/// <summary>
	/// The last of the 15 fixed loaders, so loadFileCount reaches loadFileNum here.
	/// </summary>
	private IEnumerator LoadPackage()
	{
		loadFileCount++;
		SetProgressText("正在加载资源。(" + loadFileCount + "/" + loadFileNum + ")");
		String path = Context.PANDA_RES_URL + "UI/Package.asb";
		if (AssetBundleManager.ContainsAssetBundle(ASSET_BUNDLE_PACKAGE)) yield break;
		
		int bv = GetBundleVersion(ASSET_BUNDLE_PACKAGE);
		print("Package : " + bv);
		using (WWW www = WWW.LoadFromCacheOrDownload(path, bv))
		{
			while (!www.isDone)
			{
				SetLoadingProgress(www.progress);
				yield return null;
			}
			
			if(www.error != null)
			{
				yield return StartCoroutine("BundleError", "ASSET_BUNDLE_PACKAGE : " + www.error);
			}
			else
			{
				AssetBundleManager.AddAssetBundle(www, ASSET_BUNDLE_PACKAGE);
			}
		}
	}

	#region SDKListener
	/// <summary>
	/// The second login path. SDK_COMPLETE_LOGIN stores res as the user id, with no nickname, and
	/// releases CheckLe; type 1 is accepted and ignored.
	/// </summary>
	public void ResSDK(int type, string res)
	{
		switch(type)
		{
		case Constants.SDK_COMPLETE_LOGIN:
			Singleton<UserPreference>.Instance.SetLeUserId(res);
			LeLoginFinish();
			break;
		case 1:
			break;
		}
	}
	#endregion SDKListener
	
	/// <summary>
	/// Shows the error popup, which starts the reload timer, then yields forever. The caller's
	/// yield return therefore never completes, and no later step runs before the scene reloads.
	/// </summary>
	private IEnumerator BundleError(string error)
	{
		print(error);
		OpenNetErrorPopup();
		while(true)
		{
			yield return null;
		}
	}
}
