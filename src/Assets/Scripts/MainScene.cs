/*
 * Runs the main map screen: it builds a scrollable list of map panels with 15 stage buttons each,
 * shows the heart, coin and emerald counters, and routes every popup, network and SDK callback.
 * Awake and Start hand control to the preloader, which calls PreLoadingStart (popup setup, then
 * SetMain builds singletons, maps and counters) and later PreLoadingEnd (fade-in, the event popup
 * chain, then SetCurrentState). Popups report back through Notify with a type code, and the isOpen
 * flag stops a second Open* call until a code clears it. NetComp and some Notify codes only set
 * flags (isClose, isTicker, checkEvent) that Update acts on during its next frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using TORLATIA.Net.JsonBase;
using TORLATIA.Font;

public partial class MainScene : DefaultScene, PopupListener, WaitListener, PreLoadingListener, NetListener, SDKListener
{
    /// <summary>
    /// Used only when Notify handles POPUP_CALL_MAKE_FRIEND, where it is passed to the friend-add
    /// popup.
    /// </summary>
    public GameObject device;
    public Camera camera;
    /// <summary>
    /// Start passes this scene to StartLoading as its listener, which is how PreLoadingStart and
    /// PreLoadingEnd get called.
    /// </summary>
    public PreLoading preLoading;
    /// <summary>
    /// Shown in Awake and hidden again in StartMain, just before the fade-in.
    /// </summary>
    public GameObject preLoadingObj;
    /// <summary>
    /// Initialized in Awake, faded in by StartMain, and passed to ChangeScene when a game starts
    /// from Notify.
    /// </summary>
    public Fade fade;
    /// <summary>
    /// Both labels get the same string in SetTip, so shadow stays an exact copy of tip.
    /// </summary>
    public Text tip, shadow;
    public GameObject blocker;
    /// <summary>
    /// Every popup opened by this scene goes through this manager, and SetResource calls
    /// SetPopupManager on it before any popup can open.
    /// </summary>
    public PopupManager popupMgr;
    /// <summary>
    /// Receives tickerMsg from Update once NetComp has stored a ticker message.
    /// </summary>
    public Ticker ticker;
    /// <summary>
    /// Gets this scene as its listener in Awake and again when account creation is cancelled;
    /// Notify also calls its OnExit and OnLogout.
    /// </summary>
    public APaymentHelperDemo sdkHelper;

    /// <summary>
    /// ResSDK forwards results here when it is some other listener. Start and
    /// POPUP_CANCEL_CONFIRM_CREATE set it back to this scene, and POPUP_CONFIRM_EMAIL sets it to
    /// the popup's own SDKListener.
    /// </summary>
    private SDKListener curSDKListener;

    /// <summary>
    /// Public so other objects can reach it, but hidden from the inspector because Setting assigns
    /// it from the singleton at runtime.
    /// </summary>
    [HideInInspector]
    public UserPreference user;
    /// <summary>
    /// Filled from the GameSetting singleton in Setting; it holds the stage that was just played,
    /// its type and the clear result read by SetStageList and SetCurrentState.
    /// </summary>
    [HideInInspector]
    public GameSetting setting;

    /// <summary>
    /// Setting registers this scene with it so that close and ticker messages arrive in NetComp.
    /// </summary>
    private NetManager netMgr;
    private EventManager eventMgr;
    /// <summary>
    /// Component of the share prefab that Setting instantiates as a child of this scene;
    /// OpenPromotion uses it.
    /// </summary>
    private ShareSDKManager ssdkMgr;

    /// <summary>
    /// Cached in SetMain, and CheckEvent reads the table again on every call so its length matches
    /// the user's current event count.
    /// </summary>
    private EventData<Template>[] events;

    /// <summary>
    /// Found by name in SetTitleObject; SetTag needs it assigned first, which is why SetMain calls
    /// Setting before SetTag.
    /// </summary>
    private GameObject NewMail;

    /// <summary>
    /// Parent that GoNext uses for the moving plane, outside the scrolling stage containers.
    /// </summary>
    public Transform mapTransform;
    /// <summary>
    /// Grid whose children are the instantiated map title panels; SetStageList uses its cell height
    /// and spacing to size the scroll content.
    /// </summary>
    public GridLayoutGroup mapListLayOut;
    /// <summary>
    /// Its sizeDelta.y is the full scroll height, which is used by the culling in Update and by
    /// every scroll target calculation.
    /// </summary>
    public RectTransform mapListContent;
    public ScrollRect mapListScroll;
    /// <summary>
    /// One entry per map in table order, taken from the children whose names start with "Map_";
    /// Update turns them on and off as the scroll moves.
    /// </summary>
    private GameObject[] MapList;
    /// <summary>
    /// Container per map that SetStageList fills with stage buttons; DeleteStageList empties it
    /// again while keeping the container itself.
    /// </summary>
    private GameObject[] StageList;
    /// <summary>
    /// Per-map objects that show the sum of stars over the map's 15 stages.
    /// </summary>
    private GameObject[] MapStarList;
    /// <summary>
    /// Flat array of stage buttons indexed by map * 15 + stage, both zero-based, so map 2 stage 4
    /// is entry 18.
    /// </summary>
    private GameObject[] EachStageList;
    /// <summary>
    /// Per-map clear reward holder with "Clear" and "NotClear" children; Notify hides both once the
    /// reward has been taken.
    /// </summary>
    private GameObject[] ClearRewardList;
    /// <summary>
    /// Per map, column 0 counts 3-star stages, column 1 counts 2-star stages and column 2 counts
    /// 1-star stages; SetStageList fills it and the clear reward buttons read it.
    /// </summary>
    private int[,] MapEachStarList;

    /// <summary>
    /// This and the next three objects are switched by SetHeart: the timer shows while hearts are
    /// below 5, the full marker shows at 5 and above, and the extra counter shows only above 5.
    /// </summary>
    public GameObject heartRemainTime;
    public GameObject heartFull;
    public GameObject heartCount;
    public GameObject heartAdditional;
    /// <summary>
    /// Four digit images that show the remaining heart time as MM:SS, filled one character each by
    /// SetHeart.
    /// </summary>
    public GameObject TimeMin1, TimeMin2, TimeSec1, TimeSec2;
    public Text heartAdditionalCnt;
    /// <summary>
    /// Indexed by the heart count capped at 5, so it needs sprites for 0 through 5.
    /// </summary>
    public Sprite[] HeartFont;
    /// <summary>
    /// Indexed by a single decimal digit, so it needs ten sprites, 0 through 9.
    /// </summary>
    public Sprite[] HeartRemainFont;
    public ImageFontTool coinCnt;
    public ImageFontTool emeraldCnt;

    /// <summary>
    /// Shown by SetTitleObject only when the user has a package to offer.
    /// </summary>
    public GameObject BtnPackage;
    /// <summary>
    /// Shown by SetTitleObject only when share data exists; its button is expected to call
    /// OpenPromotion.
    /// </summary>
    public GameObject BtnPromotion;

    /// <summary>
    /// Change effect placed on a stage that was just cleared with more stars than GetCurStageGrade;
    /// it stays hidden until SetCurrentState plays it.
    /// </summary>
    private GameObject ChangeStage;
    /// <summary>
    /// Stage 15 of the player's current map, left null on the last map; the plane is placed 285
    /// units above it.
    /// </summary>
    private GameObject PlaneStage;
    /// <summary>
    /// Stage button that the opening scroll animation targets; its name suffix gives the flat stage
    /// number.
    /// </summary>
    private GameObject MoveToStage;
    /// <summary>
    /// Button of the user's last stage; Update parses its name, and curStageState holds that
    /// stage's state.
    /// </summary>
    private GameObject currentChalStage;
    /// <summary>
    /// Anchor that holds the player character; GoNext hides it while the plane flies.
    /// </summary>
    private GameObject MyCharacterParent;
    private GameObject MyCharacter;
    /// <summary>
    /// Static plane icon shown above PlaneStage; GoNext replaces it with movingPlane and destroys
    /// it.
    /// </summary>
    private GameObject plane;
    private GameObject movingPlane;

    /// <summary>
    /// Found by name in SetTitleObject, which then starts its "RouletteBtn" animation.
    /// </summary>
    private GameObject BtnRoulette;
    private GameObject BtnRouletteLight;

    /// <summary>
    /// Turned on while SetCurrentState waits or GoNext runs, so clicks cannot start other actions;
    /// it is turned off at the end of SetCurrentState and on POPUP_GOTO_DEFAULT.
    /// </summary>
    public GameObject Blocker;

    [HideInInspector]
    public GameObject EffectCharacterAppear;

    /// <summary>
    /// Overwritten for each map in SetMapList and SetStageList, so after either loop it holds the
    /// bundle of the last map.
    /// </summary>
    private AssetBundle mapBundle;

    /// <summary>
    /// Zero-based map index of the user's last stage; Update resets the character when that map's
    /// panel turns back on.
    /// </summary>
    private int curMyMap;
    /// <summary>
    /// State of the last stage; OpenNextMapPopup allows the next map only when it equals 1 and the
    /// last stage is stage 15.
    /// </summary>
    private int curStageState;

    /// <summary>
    /// Seconds left until the next heart, counted down by FlowTime with unscaled time;
    /// remainSeconds is its whole-second part shown by SetHeart.
    /// </summary>
    private float remainTime;
    private int remainSeconds;
    /// <summary>
    /// Lets Update call FlowTime; SetHeart sets it on while hearts are below 5 and off otherwise.
    /// </summary>
    private bool checkAvailable;
    /// <summary>
    /// Set by POPUP_RECHECK so that CheckEvent runs from Update in the next frame, after the
    /// closing popup has returned.
    /// </summary>
    private bool checkEvent;
    /// <summary>
    /// Turns on the map culling in Update only after SetStageList has finished, because the culling
    /// reads currentChalStage and MapList.
    /// </summary>
    private bool setStageMap;

    /// <summary>
    /// Set by POPUP_GOTO_NEXT_MAP and cleared at the start of SetStageList; while it is set, the
    /// last stage's character and effect use appear mode.
    /// </summary>
    private bool isNextMap;
    /// <summary>
    /// Cleared in SetStageList; OpenSelectMapPopup reads it to pick between the next-map popup and
    /// the cannot-open popup.
    /// </summary>
    private bool isPlane;
    /// <summary>
    /// Gate shared by the Open* methods: each opens only while it is false and then sets it, and
    /// specific Notify codes or tutorial branches clear it again.
    /// </summary>
    private bool isOpen;

    /// <summary>
    /// Set when SetStageList places a change effect and cleared when SetCurrentState plays it, so
    /// the effect runs once per build.
    /// </summary>
    private bool isAppear;

    /// <summary>
    /// NetComp only stores the close reason and raises this flag; Update closes every popup and
    /// opens the app close popup on its next frame.
    /// </summary>
    private bool isClose;
    private string closeMsg;

    /// <summary>
    /// Same hand-off as isClose, for ticker text shown through ticker in Update.
    /// </summary>
    private bool isTicker;
    private string tickerMsg;

    /// <summary>
    /// Spinner made by Wait(true) and destroyed by Wait(false); only the latest instance is kept
    /// here.
    /// </summary>
    private GameObject waitIcon;

    /// <summary>
    /// Runs before Start. It subscribes the focus handler, which GoBackLoading removes again before
    /// the scene changes.
    /// </summary>
    void Awake()
    {
        camera.orthographicSize = Context.ORTHOGRAPHICS_SIZE;

        // 메인화면 리액티브
        ApplicationStateManager.AfterApplicationFocus += AfterApplicationFocus;

        // Fade, tip text and the preloading view are set up before the first frame so the loading
        // screen is what appears first.
        fade.Initialize();
        SetTip();
        preLoadingObj.SetActive(true);

        // Registers this scene for SDK callbacks, which then arrive in ResSDK.
        sdkHelper.setListener(this);

        // Entering this scene without the title having loaded sends the app to build index 0, so
        // the singletons used below exist.
        if (!TitleScene.isLoading) 
        {
            // LoadLevel does not stop this Awake; the rest of the scene's startup still runs until
            // the level switch takes effect.
            Application.LoadLevel(0);
        }
    }

    /// <summary>
    /// Fires on both focus gain and focus loss, since the flag is only logged; a failed socket
    /// check sends the user back to the title scene through GoBackLoading.
    /// </summary>
    void AfterApplicationFocus(bool focus) {
        //결제시 체크함수 제외 시키기
        if (user.IsPurchasePhase())
            return;

        Debug.Log("AfterApplicationFocus : " + focus);
        if (!Singleton<NetManager>.Instance.SocketCheck())
        {            
            GoBackLoading();
        }
    }

    /// <summary>
    /// isAppear is cleared before SetStageList can set it, and curSDKListener starts as this scene
    /// so SDK results are handled by ResSDK here.
    /// </summary>
    void Start() 
    {
        isAppear = false;
        curSDKListener = this;
        preLoading.StartLoading(this);
    }

    /// <summary>
    /// Preloader callback; the coroutine is started by name, so renaming SetResource needs this
    /// string changed too.
    /// </summary>
    public void PreLoadingStart() 
    {
        StartCoroutine("SetResource");
    }

    /// <summary>
    /// Second preloader callback, which runs the fade-in and the start-up popups.
    /// </summary>
    public void PreLoadingEnd()
    {
        StartCoroutine("StartMain");
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so a table of 4 tips gives n in 0..3. An
    /// empty or missing tip table throws on indexing or on null, and the catch falls back to a
    /// fixed text.
    /// </summary>
    void SetTip()
    {
        try
        {
            string[] tipRef = Singleton<UserPreference>.Instance.GetTips();
            int n = Random.Range(0, tipRef.Length);
            tip.text = tipRef[n];
            shadow.text = tipRef[n];
        }
        catch (System.Exception)
        {
            tip.text = "家庭\n你可以对角线移动！\n总记得！";
            shadow.text = "家庭\n你可以对角线移动！\n总记得！";
        }
    }

    /// <summary>
    /// The popup manager is prepared before SetMain, and EndLoading is called only once SetMain has
    /// finished.
    /// </summary>
    IEnumerator SetResource()
    {
        popupMgr.SetPopupManager();

        yield return StartCoroutine(SetMain());

        preLoading.EndLoading();
    }

    /// <summary>
    /// Runs every frame: the back key, the flags queued by NetComp and Notify, the map culling and
    /// the heart timer.
    /// </summary>
    void Update()
    {
        // Escape opens the exit popup only while no popup is open; OpenExitPopup also checks
        // isOpen.
        if (Input.GetKeyDown(KeyCode.Escape) && !popupMgr.IsPopupOpen())
        {
            OpenExitPopup();
        }

        // Each flag is cleared before it is acted on, so each queued message produces one popup or
        // ticker.
        if (isClose)
        {
            isClose = false;
            popupMgr.CloseAllPopup();
            popupMgr.OpenAppClosePopup(closeMsg, this);
        }

        if (isTicker)
        {
            isTicker = false;
            ticker.SetTicker(tickerMsg);
        }

        if (checkEvent) 
        {
            checkEvent = false;
            CheckEvent();
        }

        // Culling runs only once SetStageList has set setStageMap and at least one map exists.
        if (setStageMap && MapList.Length > 0)
        {
            // 스크롤 현재 위치 받아오기
            float scrollY = mapListScroll.verticalNormalizedPosition;

            // 전체 MapList 갯수
            int totalCnt = MapList.Length;

            // 현재 도착지 스테이지 번호
            int index = int.Parse(currentChalStage.name.Substring(6)) / 15;

            // Each map is kept active only while the scroll position lies within its slice of the
            // content, widened by 1280 units on both sides.
            for (int i = 0; i < MapList.Length; i++)
            {
                // Content height is split evenly across maps. With height 8400 and 4 maps each
                // slice is 2100, so map 1 stays on while scrollY is between (2100 - 1280) / 8400 ≈
                // 0.098 and (4200 + 1280) / 8400 ≈ 0.652.
                if (scrollY >= (((mapListContent.sizeDelta.y / totalCnt) * i) - 1280) / mapListContent.sizeDelta.y && scrollY < (((mapListContent.sizeDelta.y / totalCnt) * (i + 1)) + 1280) / mapListContent.sizeDelta.y)
                {
                    // Only a panel that was off is switched on, so panels already shown are not
                    // touched again.
                    if (!MapList[i].activeSelf)
                    {
                        MapList[i].SetActive(true);

                        // When the player's own map comes back on screen, its character is reset
                        // after being switched off.
                        if (i == curMyMap)
                        {
                            MyCharacter.GetComponent<StageMyCharacter>().ResetCharacter();
                        }
                    }
                }
                else
                {
                    // Out-of-range panels are switched off on every frame, not only when they
                    // leave the range.
                    MapList[i].SetActive(false);
                }
            }
        }

        // Turned on by SetMain and SetHeart only while hearts are below 5.
        if (checkAvailable)
        {
            FlowTime();
        }
    }

    /// <summary>
    /// Unscaled time keeps the countdown running even if timeScale changes. The display stops
    /// updating once remainTime passes 0 while hearts are still below 5, and a value of 125.7
    /// becomes remainSeconds 125, shown as 02:05.
    /// </summary>
    void FlowTime()
    {
        // 다음 게임 시간 확인하기
        remainTime -= Time.unscaledDeltaTime;

        if (!(remainTime < 0 && user.GetHeart() < 5))
        {
            remainSeconds = (int)remainTime;
            SetHeart();
        }
    }

    /// <summary>
    /// All work runs in one pass before the single yield; Setting must come first because it
    /// assigns user, soundMgr, eventMgr and setting, which every later step uses.
    /// </summary>
    IEnumerator SetMain()
    {
        // 셋팅 할 것 세팅
        Setting ();
        // 사운드 셋팅
        soundMgr.SoundInit ();
        
        // 백그라운드에서 이벤트 처리
        events = user.GetEventTable();
        // 월간 이벤트일경우
        if (user.GetMonthlyGift())
        {
            // With a monthly gift, the local event record keys are reset before the server's keys
            // are stored.
            LocalDataManager.InitEventReckey();
        }
        LocalDataManager.SetEventRecKey(user.GetAllEventReckey());
        
        // Needs NewMail, which SetTitleObject found while Setting ran.
        SetTag();

        // 맵 레이아웃 세팅
        SetMapList ();

        // 하트 리텐션
        remainTime = user.GetHeartRemainTime();
        // Timer is started here, but SetInfo below calls SetHeart, which turns it off again when
        // the user has 5 or more hearts.
        checkAvailable = true;

        // 정보 세팅
        SetInfo();

        // Lets SetResource wait on this method with yield; the method already finished all of its
        // work synchronously.
        yield return null;
    }

    /// <summary>
    /// Hides the preloader, waits for the fade-in, then starts the event popup chain,
    /// SetCurrentState and the title music.
    /// </summary>
    IEnumerator StartMain()
    {
        preLoadingObj.SetActive(false);
        yield return StartCoroutine(fade.FadeIn());
        CheckEvent();
        StartCoroutine("SetCurrentState");
        soundMgr.PlayBGSound("BG_Title");
    }

    /// <summary>
    /// Resets timeScale to 1 and fetches the singletons used by the rest of this class, so it must
    /// run before anything else in SetMain.
    /// </summary>
    void Setting()
    {
        Time.timeScale = 1;

        //SDK 추가했는데 맨 첨에 들어가는 SDKManager 로 하니까 강제로 초기화 되면서 객체가 날라감, 그래서 커스텀 삼아 씬에 하나만 추가함. 
        user = UserPreference.Instance;
        netMgr = NetManager.Instance;
        soundMgr = SoundManager.Instance;
        eventMgr = EventManager.Instance;
        setting = GameSetting.Instance;
        // The share prefab is loaded from Resources and parented to this scene, so it is destroyed
        // with this scene.
        GameObject ssdkObj = Instantiate(Resources.Load("ShareSDK")) as GameObject;
        ssdkObj.transform.SetParent(transform);
        ssdkMgr = ssdkObj.GetComponent<ShareSDKManager>();

        print(ssdkMgr);

        // Registers this scene as network listener; NetComp receives close and ticker messages
        // from then on.
        netMgr.SetListener(this);
        checkAvailable = false;

        // Character asset bundle is handed to the user preference before any character prefab is
        // built.
        AssetBundle characterBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_CHARACTER);
        user.SetCharacterBundle(characterBundle);

        // The menu buttons are set after the singletons exist, because the event map and character
        // event checks use eventMgr and user.
        SetTitleObject();
    }
                                                
    /// <summary>
    /// Walks the menu hierarchy to find NewMail and BtnRoulette and to show BtnEvent and
    /// TagCharacterEvent. GetComponentsInChildren without arguments skips inactive objects, so a
    /// button switched off here is not found on a later call.
    /// </summary>
    public void SetTitleObject()
    {
        Debug.Log("SetTitleObject called!");
        GameObject Object = GameObject.Find("Canvas/Main/Menu");
        Transform[] tr = Object.GetComponentsInChildren<Transform>();
        for (int i = 0; i < tr.Length; i++)
        {
            if (tr[i].name.Equals("NewMail"))
            {
                NewMail = tr[i].gameObject;
            }
            else if (tr[i].name.Equals("BtnEvent"))
            {
                if (eventMgr.HasEventMap())
                {
                    tr[i].gameObject.SetActive(true);
                }
                else
                {
                    tr[i].gameObject.SetActive(false);
                }
            }
            else if (tr[i].name.Equals("TagCharacterEvent"))
            {
                if (user.GetCharacterEvent())
                {
                    tr[i].gameObject.SetActive(true);
                }
                else
                {
                    tr[i].gameObject.SetActive(false);
                }
            }
            else if (tr[i].name.Equals("BtnRoulette"))
            {
                BtnRoulette = tr[i].gameObject;
            }
        }

        // Package and promotion buttons are inspector fields, so they are set directly and not
        // searched for.
        BtnPackage.SetActive(user.IsExistPackage());
        BtnPromotion.SetActive(user.IsExistShare());

        // BtnRoulette must have been found above; otherwise GetComponent is called on null.
        Animator rouletteAnim = BtnRoulette.GetComponent<Animator>();

        rouletteAnim.Play("RouletteBtn");
    }

    /// <summary>
    /// Walks the event table from the user's event counter: an event already recorded today is
    /// skipped by incrementing and recursing, and the first one not yet shown opens a popup. When
    /// the counter reaches the table length, the chain continues with the monthly gift. With 3
    /// events and counter 0, where event 0 was seen today, the counter moves to 1 and event 1's
    /// popup opens, leaving the counter at 2.
    /// </summary>
    public void CheckEvent() 
    {
        events = user.GetEventTable();
        Debug.Log("user.GetEventCnt() : " + user.GetEventCnt() + " / " + events.Length);

        // 이벤트 팝업이 남아있는지?
        if (user.GetEventCnt() < events.Length)
        {
            if (LocalDataManager.GetEventToday(user.GetEventCnt()))
            {
                Debug.Log("LocalDataManager.GetEventToday");
                user.AddEventCnt();
                // Recursion depth is bounded by the number of events, since the counter grows by
                // one per call.
                CheckEvent();
            }
            else
            {
                Debug.Log("LocalDataManager.GetEventToday else");
                popupMgr.OpenEventPopup(events[user.GetEventCnt()], this);
                // The counter advances right after the popup opens; POPUP_RECHECK later sets
                // checkEvent so Update calls this again for the next event.
                user.AddEventCnt();
            }
        }
        else
        {
            CheckMonthlyGift ();
        }
    }

    /// <summary>
    /// Step two of the start-up chain. The attendance popup pauses the chain, and only the no-gift
    /// branch continues to the solar event directly.
    /// </summary>
    public void CheckMonthlyGift()
    {
        // 월간 데일리 이벤트 체크
        if (user.GetMonthlyGift())
        {
            popupMgr.OpenAttendancePopup(this);
        }
        else
        {
            CheckTodaySolarEvent();
        }
    }

    /// <summary>
    /// Step three: a solar-date reward opens special popup type 0; POPUP_CLOSE_CHECK_SOLAR_EVENT
    /// reruns this check, and without a reward the lunar check follows.
    /// </summary>
    void CheckTodaySolarEvent()
    {
        // 당일 양력 이벤트
        if (eventMgr.HasSolarAttendReward())
        {
            string eventName = eventMgr.GetSolarEventName();
            string rewardCode = eventMgr.GetSolarAttendRewardCode();
            popupMgr.OpenSpecialEventPopup(0, eventName, rewardCode, this);
        }
        else
        {
            CheckTodayLunarEvent();
        }
    }

    /// <summary>
    /// Step four, same pattern with special popup type 1 for the lunar-date reward.
    /// </summary>
    void CheckTodayLunarEvent()
    {
        // 당일 음력 이벤트
        if (eventMgr.HasLunarAttendReward())
        {
            string eventName = eventMgr.GetLunarEventName();
            string rewardCode = eventMgr.GetLunarAttendRewardCode();
            popupMgr.OpenSpecialEventPopup(1, eventName, rewardCode, this);
        }
        else
        {
            CheckEventMap();
        }
    }

    /// <summary>
    /// Step five: the event map popup, type 2, appears once, because OpenEventMap marks it as
    /// opened before the popup shows.
    /// </summary>
    void CheckEventMap()
    {
        if (eventMgr.HasEventMap() && !eventMgr.IsOpenEventMap())
        {
            eventMgr.OpenEventMap();
            popupMgr.OpenSpecialEventPopup(2, this.name, string.Empty, this);
        }
        else
        {
            CheckPlusOne();
        }
    }

    /// <summary>
    /// Last step of the chain: the plus event popup, type 3, also marked as opened before it shows;
    /// nothing follows it.
    /// </summary>
    void CheckPlusOne()
    {
        if (eventMgr.HasPlusEvent() && !eventMgr.IsOpenPlusEvent())
        {
            eventMgr.OpenPlusEvent();
            popupMgr.OpenSpecialEventPopup(3, this.name, string.Empty, this);
        }
    }
    
    /// <summary>
    /// Refreshes the new-mail marker; POPUP_CALL_REFRESH_TAG calls this again after mail changes.
    /// </summary>
    public void SetTag()
    {
        Debug.Log("SetTage called " + user.IsNewMail());
        NewMail.SetActive(user.IsNewMail()); 
    }

    /// <summary>
    /// Rebuilds every map panel from the map table and then calls SetStageList. Stage codes have
    /// the form STAGE_MM_SS, so Substring(6, 2) is the map and Substring(9, 2) the stage;
    /// "STAGE_03_07" gives map 3, stage 7.
    /// </summary>
    public void SetMapList()
    {
        // Stops the culling in Update while the arrays are replaced.
        setStageMap = false;

        // Destroy takes effect at the end of the frame, so old panels still exist in the hierarchy
        // while new ones are added.
        DeleteMapList();

        string lastStage = user.GetLastStage();
        Hashtable mapTbl = user.GetMapTable();
        Hashtable stageTbl = user.GetStageTable();

        int setMapIndex = int.Parse(lastStage.Substring(6, 2));
        int setStageIndex = int.Parse(lastStage.Substring(9, 2));

        // All per-map arrays are sized from the map table, and stage buttons get 15 slots per map.
        MapList = new GameObject[mapTbl.Count];
        StageList = new GameObject[mapTbl.Count];
        MapStarList = new GameObject[mapTbl.Count];
        EachStageList = new GameObject[mapTbl.Count * 15];
        MapEachStarList = new int[mapTbl.Count, 3];
        ClearRewardList = new GameObject[mapTbl.Count];
        int stageCnt = 0;
        int mapCnt = 0;
        int starCnt = 0;
        int clearRewardCnt = 0;

        for (int i = 0; i < MapList.Length; i++)
        {
            // The map table is keyed by integers 0..n-1 in display order.
            MapData<Template> data = (MapData<Template>)mapTbl[i];

            mapBundle = AssetBundleManager.GetAssetBundle(data.GetName());
            // Each map's bundle must hold a prefab named after the map with the suffix "_TitleUI".
            GameObject obj = mapBundle.LoadAsset(data.GetName() + "_TitleUI") as GameObject;
            GameObject newElement = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
            newElement.transform.SetParent(mapListLayOut.transform);
            // SetParent keeps the world scale, so the scale is reset to 1 to match the layout.
            newElement.transform.localScale = Vector3.one;
            Transform[] comp;
            comp = newElement.gameObject.GetComponentsInChildren<Transform>();

            // Children are sorted into the arrays by name prefix. The checks are separate ifs, and
            // each counter advances only on a match, so the arrays fill in hierarchy order across
            // all maps.
            for (int j = 0; j < comp.Length; j++)
            {
                if (comp[j].name.StartsWith("Map_"))
                {
                    MapList[mapCnt] = comp[j].gameObject;
                    // Renamed to "Map_" plus the table index, which still matches the prefix.
                    comp[j].name = "Map_" + i;
                    mapCnt++;
                }
                if (comp[j].name.StartsWith("Stage"))
                {
                    StageList[stageCnt] = comp[j].gameObject;
                    stageCnt++;
                }
                if (comp[j].name.StartsWith("GetCnt"))
                {
                    MapStarList[starCnt] = comp[j].gameObject;
                    starCnt++;
                }
                if (comp[j].name.StartsWith("ComingSoon"))
                {
                    // The "ComingSoon" marker is shown on the final map only.
                    if (i == MapList.Length-1)
                    {
                        comp[j].gameObject.SetActive(true);
                    }
                    else
                    {
                        comp[j].gameObject.SetActive(false);
                    }
                }
                if (comp[j].name.StartsWith("ClearReward"))
                {
                    ClearRewardList[clearRewardCnt] = comp[j].gameObject;
                    clearRewardCnt++;
                }
            }
        }

        // Stage buttons need StageList, MapStarList and ClearRewardList from the loop above.
        SetStageList();
    }

    /// <summary>
    /// Entry 0 of GetComponentsInChildren is the layout object itself, so it is kept and only its
    /// descendants are destroyed.
    /// </summary>
    void DeleteMapList()
    {
        Transform[] comp = mapListLayOut.GetComponentsInChildren<Transform>();

        for (int i = 0; i < comp.Length; i++)
        {
            if (i != 0)
            {
                Destroy(comp[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Places 15 stage buttons on each map, styles them from each stage's state and star count,
    /// places the player and friend characters, wires the clear reward buttons, then sizes the
    /// scroll content, scrolls toward MoveToStage and places the plane. It must follow SetMapList,
    /// whose arrays it fills.
    /// </summary>
    public void SetStageList()
    {
        DeleteStageList();

        // Cleared so objects from the previous build are not reused; they are reassigned in the
        // loop below when a stage matches.
        isNextMap = false;
        ChangeStage = null;
        PlaneStage = null;

        string lastStage = user.GetLastStage();
        Hashtable mapTbl = user.GetMapTable();
        Hashtable stageTbl = user.GetStageTable();

        int mapIndex = int.Parse(lastStage.Substring(6, 2));
        // Map number from the stage code is 1-based, and curMyMap is zero-based.
        curMyMap = mapIndex - 1;
        int stageIndex = int.Parse(lastStage.Substring(9, 2));
        string defaultStage = lastStage;
        // The scroll target is the stage just played, unless no stage code is set or the stage
        // came from the event map, in which case the last stage is used.
        string moveToStage = setting.GetCurStageCode().Length == 0 || setting.isMapEvent ? lastStage : setting.GetCurStageCode();
        // Stores the flat zero-based index: "STAGE_02_04" gives (2 - 1) * 15 + (4 - 1) = 18.
        user.SetStage((mapIndex - 1) * 15 + (stageIndex - 1));

        // 레이아웃 그리기
        isPlane = false;
        GameObject stage = Resources.Load("Stage", typeof(GameObject)) as GameObject;
        for (int i = 0; i < MapList.Length; i++)
        {
            int mapStarCnt = 0;
            MapData<Template> data = (MapData<Template>)mapTbl[i];

            mapBundle = AssetBundleManager.GetAssetBundle(data.GetName());

            // Stages are created from 15 down to 1; SetParent appends each as the last sibling, so
            // stage 1 ends up last and draws on top of the others.
            for (int j = 14; j >= 0; j--)
            {
                GameObject element = Instantiate(stage, stage.transform.position, stage.transform.rotation) as GameObject;
                // Name carries the flat index, which later code reads with Substring(6): map 2
                // stage 5 is "Stage_19".
                element.name = "Stage_" + (i * 15 + j);
                element.transform.SetParent(StageList[i].transform);
                // Per-map location arrays give the position of each stage inside its map
                // container.
                element.transform.localPosition = new Vector3(data.GetLocationX()[j], data.GetLocationY()[j], 0);
                element.transform.localScale = Vector3.one;
                element.GetComponentInChildren<Stage>().SetStage(this);

                EachStageList[i * 15 + j] = element;

                // Stage data is looked up by the padded 1-based code, so map index 0 and stage 0
                // give "STAGE_01_01".
                StageData<Template> sData = (StageData<Template>)stageTbl[GetStageCode(i + 1, j + 1)];
                // Marks the user's last stage, read by the culling in Update and by
                // OpenNextMapPopup.
                if (sData.GetCode() == defaultStage)
                {
                    currentChalStage = element;
                    curStageState = sData.GetState();

                    Debug.Log(sData.GetCode() + "   /   " + curStageState);
                }

                if (sData.GetCode() == moveToStage)
                {
                    MoveToStage = element;
                }

                // Matches stage 15 of the last stage's map, because the prefix comes from
                // lastStage, and skips the final map so the plane never points past it.
                if(sData.GetCode() == lastStage.Substring(0,9)+"15" && i != MapList.Length-1)
                {
                    PlaneStage = element;
                }

                Transform[] compT = element.GetComponentsInChildren<Transform>();

                // Stars are summed for the map total and also counted by grade for the reward
                // buttons.
                mapStarCnt += sData.GetStar();

                switch (sData.GetStar())
                {
                    case 1:
                        MapEachStarList[i, 2]++;
                        break;
                    case 2:
                        MapEachStarList[i, 1]++;
                        break;
                    case 3:
                        MapEachStarList[i, 0]++;
                        break;
                }

                for (int k = 0; k < compT.Length; k++)
                {
                    // A state below 1 shows the map's default sprite from its bundle; otherwise
                    // the sprite shows bronze, silver or gold by star count.
                    if (compT[k].name.StartsWith("StageImg"))
                    {
                        if (sData.GetState() < 1)
                        {
                            compT[k].gameObject.GetComponent<Image>().sprite = mapBundle.LoadAsset(data.GetName() + "_Stage_Default", typeof(Sprite)) as Sprite;
                        }
                        else
                        {
                            // The change effect is attached when the stage just played was cleared
                            // and its stored star count is above GetCurStageGrade. It starts
                            // hidden, and isAppear tells SetCurrentState to play it.
                            if (setting.IsClear() && setting.GetCurStageCode() == sData.GetCode() && setting.GetCurStageGrade() < sData.GetStar())
                            {
                                GameObject effect = Resources.Load("ChangeEffect", typeof(GameObject)) as GameObject;
                                GameObject se = Instantiate(effect);
                                ChangeStage = se;
                                se.GetComponent<ChangeEffect>().SetListener(this);
                                se.transform.SetParent(compT[k]);
                                se.transform.localScale = Vector3.one;
                                se.transform.localPosition = Vector3.zero;
                                se.SetActive(false);
                                isAppear = true;
                            }

                            if (sData.GetStar().Equals(1))
                            {
                                compT[k].gameObject.GetComponent<Image>().sprite = Resources.Load("Stage/Stage_Bronze", typeof(Sprite)) as Sprite;
                            }
                            else if (sData.GetStar().Equals(2))
                            {
                                compT[k].gameObject.GetComponent<Image>().sprite = Resources.Load("Stage/Stage_Silver", typeof(Sprite)) as Sprite;
                            }
                            else if (sData.GetStar().Equals(3))
                            {
                                compT[k].gameObject.GetComponent<Image>().sprite = Resources.Load("Stage/Stage_Gold_1", typeof(Sprite)) as Sprite;
                            }
                        }
                    }
                    else if (compT[k].name == "ShineStage")
                    {
                        if (sData.GetStar().Equals(3))
                        {
                            compT[k].gameObject.SetActive(true);
                        }
                        else
                        {
                            compT[k].gameObject.SetActive(false);
                        }
                    }
                    else if (compT[k].name == "StageNum")
                    {
                        // The plain number shows only for stages with state below 1, as the
                        // 1-based flat number: map 2 stage 5 shows 20.
                        if (sData.GetState() < 1)
                        {
                            compT[k].gameObject.SetActive(true);
                            compT[k].gameObject.GetComponent<Text>().text = (i * 15 + j + 1).ToString();
                        }
                        else
                        {
                            compT[k].gameObject.SetActive(false);
                        }
                    }
                    else if (compT[k].name == "StageNumTag")
                    {
                        // The number tag and its text show only for state 1, with the tag sprite
                        // chosen by star count.
                        if (sData.GetState() == 1)
                        {
                            if (sData.GetStar().Equals(1))
                            {
                                compT[k].gameObject.GetComponent<Image>().sprite = Resources.Load("Stage/Back_StageNumber_Bronze", typeof(Sprite)) as Sprite;
                            }
                            else if (sData.GetStar().Equals(2))
                            {
                                compT[k].gameObject.GetComponent<Image>().sprite = Resources.Load("Stage/Back_StageNumber_Silver", typeof(Sprite)) as Sprite;
                            }
                            else if (sData.GetStar().Equals(3))
                            {
                                compT[k].gameObject.GetComponent<Image>().sprite = Resources.Load("Stage/Back_StageNumber_Gold", typeof(Sprite)) as Sprite;
                            }

                            compT[k].gameObject.SetActive(true);
                            compT[k].gameObject.SetActive(true);
                        }
                        else
                        {
                            compT[k].gameObject.SetActive(false);
                        }
                    }
                    else if (compT[k].name == "TagNum")
                    {
                        if (sData.GetState() == 1)
                        {
                            compT[k].gameObject.SetActive(true);
                            compT[k].gameObject.GetComponent<Text>().text = (i * 15 + j + 1).ToString();
                        }
                        else
                        {
                            compT[k].gameObject.SetActive(false);
                        }
                    }
                    else if (compT[k].name == "BtnReward")
                    {
                        // The reward sprite name comes from the second '_'-separated part of the
                        // reward code, so a code "A_B_C" loads "Stage/Reward_B". The button hides
                        // once the stage has 3 stars.
                        compT[k].gameObject.GetComponent<Image>().sprite = Resources.Load("Stage/Reward_" + sData.GetRewardCode().Split('_')[1], typeof(Sprite)) as Sprite;

                        if (sData.GetStar().Equals(3))
                        {
                            compT[k].gameObject.SetActive(false);
                        }
                        else
                        {
                            compT[k].gameObject.SetActive(true);
                        }
                    }
                    else if (compT[k].name == "MyCharacter")
                    {
                        // && binds tighter than ||, so appear mode is used when the just-cleared
                        // stage's next code matches, or after moving to a new map when this is the
                        // last stage. Otherwise the character is placed normally only on the last
                        // stage.
                        if (setting.IsClear() && setting.GetNextStageCode() == sData.GetCode()
                            || (isNextMap && sData.GetCode() == lastStage))
                        {
                            MyCharacterParent = compT[k].gameObject;
                            GameObject characterRef = Resources.Load("StageMyCharacter", typeof(GameObject)) as GameObject;
                            GameObject character = Instantiate(characterRef);
                            character.transform.SetParent(compT[k]);
                            character.transform.localPosition = Vector3.zero;
                            character.transform.localScale = Vector3.one;
                            character.GetComponent<StageMyCharacter>().SetMyCharacter(sData, true, this);
                            MyCharacter = character;
                            //User Character Appear
                        }
                        else if (sData.GetCode() == lastStage)
                        {
                            MyCharacterParent = compT[k].gameObject;
                            GameObject characterRef = Resources.Load("StageMyCharacter", typeof(GameObject)) as GameObject;
                            GameObject character = Instantiate(characterRef);
                            character.transform.SetParent(compT[k]);
                            character.transform.localPosition = Vector3.zero;
                            character.transform.localScale = Vector3.one;
                            character.GetComponent<StageMyCharacter>().SetMyCharacter(sData, false, this);
                            MyCharacter = character;
                        }
                    }
                    else if (compT[k].name == "FriendCharacter")
                    {
                        // A friend marker is added where friends have played, except on the
                        // player's own last stage.
                        if (sData.GetChallFriendCount() > 0 && lastStage != sData.GetCode())
                        {
                            compT[k].gameObject.SetActive(true);

                            GameObject characterRef = Resources.Load("StageFriendCharacter", typeof(GameObject)) as GameObject;
                            GameObject character = Instantiate(characterRef);
                            character.transform.SetParent(compT[k]);
                            character.transform.localPosition = Vector3.zero;
                            character.transform.localScale = Vector3.one;
                            character.GetComponent<StageFriendCharacter>().Initialize(sData);
                        }
                    }
                    else if (compT[k].name == "AppearEffect")
                    {
                        // Same condition as the appear-mode character above, so the effect and the
                        // character end up on the same stage; the effect starts hidden in every
                        // case.
                        if (setting.IsClear() && setting.GetNextStageCode() == sData.GetCode()
                            || (isNextMap && sData.GetCode() == lastStage))
                        {
                            Debug.Log((setting.IsClear() && Singleton<GameSetting>.Instance.GetNextStageCode() == sData.GetCode()) + " / " + (isNextMap && sData.GetCode() == lastStage));
                            EffectCharacterAppear = compT[k].gameObject;
                        }
                        compT[k].gameObject.SetActive(false);
                    }
                }
            }

            // Map clear missions are keyed by the 1-based map number, such as "MAP_CLEAR_1".
            MissionData<Template> msData = (MissionData<Template>)user.GetMissionTbl()["MAP_CLEAR_" + (i + 1)];
            Transform[] rewardComp = ClearRewardList[i].GetComponentsInChildren<Transform>();

            // A C# for loop shares one i across all iterations, so the lambdas capture this
            // per-map copy; capturing i would give every button the final count.
            int currentIdx = i;

            for (int j = 0; j < rewardComp.Length; j++)
            {
                if (rewardComp[j].name.Equals("Clear"))
                {
                    if (msData.IsGetReward())
                    {
                        rewardComp[j].gameObject.SetActive(false);
                    }
                    else
                    {
                        // The reward becomes claimable when the mission is cleared or all 15
                        // stages on the map have 3 stars. The listener reads the star counts when
                        // clicked.
                        if (msData.IsClear() || MapEachStarList[currentIdx, 0] == 15)
                        {
                            rewardComp[j].gameObject.SetActive(true);
                            rewardComp[j].gameObject.GetComponentInChildren<Button>().onClick.AddListener (() => {
                                OpenClearMap (currentIdx + 1, true, MapEachStarList [currentIdx, 0], MapEachStarList [currentIdx, 1], MapEachStarList [currentIdx, 2]);
                            });
                        }
                        else
                        {
                            rewardComp[j].gameObject.SetActive(false);
                        }
                    }
                }
                // "NotClear" is the opposite state and opens the same popup with isClear set to
                // false.
                if (rewardComp[j].name.Equals("NotClear"))
                {
                    if (msData.IsGetReward())
                    {
                        rewardComp[j].gameObject.SetActive(false);
                    }
                    else
                    {
                        if (msData.IsClear() || MapEachStarList[currentIdx, 0] == 15)
                        {
                            rewardComp[j].gameObject.SetActive(false);
                        }
                        else
                        {
                            rewardComp[j].gameObject.SetActive(true);
                            rewardComp[j].gameObject.GetComponent<Button>().onClick.AddListener(() => {
                                OpenClearMap(currentIdx + 1, false, MapEachStarList[currentIdx, 0], MapEachStarList[currentIdx, 1], MapEachStarList[currentIdx, 2]);
                            });
                        }
                    }
                }
            }

            // Shows the map's total stars, from 0 to 45.
            MapStarList[i].GetComponent<NumberFontImage>().SetNumberFont();
            MapStarList[i].GetComponent<NumberFontImage>().GetNumberFont(mapStarCnt + string.Empty);
        }

        // 맵 레이아웃 화면 결정
        int cnt = MapList.Length;
        // Content height is the map cells, plus spacing counted as cnt - 2, plus 400. With 4 cells
        // of 2000 and spacing 10 that is 8000 + 20 + 400 = 8420 by 720 wide.
        float hSize = cnt * mapListLayOut.cellSize.y;
        float reSize = hSize + (cnt - 2) * mapListLayOut.spacing.y;     // 레이아웃 사이즈 조절
        mapListContent.sizeDelta = new Vector2(720, reSize + 400);
        
        // Starts the content near the player's stage: height 8400, map index 1 and stage 4 give y
        // = 4200 - (2000 + 3 * 80) = 1960.
        mapListContent.anchoredPosition = new Vector2(360, mapListContent.sizeDelta.y/2 - ((curMyMap * 2000) + ((stageIndex-1) * 80)));
        
        // The flat number comes from the "Stage_N" name; targets above 6 trigger the scroll
        // animation.
        int goToNum = int.Parse(MoveToStage.name.Substring(6));

        if (goToNum > 6)
        {
            Debug.Log("called!! findmyChracter");
            
            FindMyCharater(mapListLayOut.transform.localPosition, goToNum);
        }

        // 비행기 배치
        if (PlaneStage != null)
        {
            GameObject planeRef = Resources.Load("Plane", typeof(GameObject)) as GameObject;
            plane = Instantiate(planeRef, planeRef.transform.position, planeRef.transform.rotation) as GameObject;
            plane.transform.SetParent(PlaneStage.transform.parent.parent);
            plane.transform.localScale = Vector3.one;
            plane.GetComponent<Plane>().SetPlane(this);
            plane.transform.localPosition = new Vector3(PlaneStage.transform.localPosition.x, PlaneStage.transform.localPosition.y + 285, PlaneStage.transform.localPosition.z);
        }
        
        // Culling is turned on only once the whole layout exists.
        setStageMap = true;
    }

    /// <summary>
    /// Used after POPUP_GOTO_NEXT_MAP: it recomputes the player's map and stage from the last stage
    /// code, adds a character in normal mode there, scrolls to it and places the plane above stage
    /// 15.
    /// </summary>
    public void ResetMyCharacterPosition()
    {
        string lastStage = user.GetLastStage();
        int mapIndex = int.Parse(lastStage.Substring(6, 2));
        int stageIndex = int.Parse(lastStage.Substring(9, 2));

        int moveTo = (mapIndex - 1) * 15 + (stageIndex - 1);
        curMyMap = mapIndex - 1;
        user.SetStage(moveTo);

        Debug.Log("ResetMyCharacterPosition called : " + EachStageList[moveTo].name);
        
        MoveToStage = EachStageList[moveTo];
        // For a first stage this is stage 15 of the same map: "STAGE_03_01" gives moveTo 30 and
        // PlaneStage index 44, which is map 3 stage 15.
        PlaneStage = EachStageList[moveTo + 14];

        int goToNum2 = int.Parse(MoveToStage.name.Substring(6));

        Hashtable stageTbl = user.GetStageTable();
        StageData<Template> sData = (StageData<Template>)stageTbl[GetStageCode(mapIndex, stageIndex)];
        Debug.Log("ResetMyCharacterPosition = " + sData.GetCode());
        
        Transform[] comp = EachStageList[moveTo].GetComponentsInChildren<Transform>();
        for (int i = 0; i < comp.Length; i++)
        {
            if (comp[i].name == "MyCharacter")
            {
                MyCharacterParent = comp[i].gameObject;
                GameObject characterRef = Resources.Load("StageMyCharacter", typeof(GameObject)) as GameObject;
                GameObject character = Instantiate(characterRef);
                character.transform.SetParent(comp[i]);
                character.transform.localPosition = Vector3.zero;
                character.transform.localScale = Vector3.one;
                character.GetComponent<StageMyCharacter>().SetMyCharacter(sData, false, this);
                MyCharacter = character;
            }
        }

        if (goToNum2 > 6)
        {
            Debug.Log("called!! findmyChracter");
            
            FindMyCharater(mapListLayOut.transform.localPosition, goToNum2);
        }

        // 비행기 배치
        if (PlaneStage != null && mapIndex != MapList.Length)
        {
            GameObject planeRef = Resources.Load("Plane", typeof(GameObject)) as GameObject;
            plane = Instantiate(planeRef, planeRef.transform.position, planeRef.transform.rotation) as GameObject;
            plane.transform.SetParent(PlaneStage.transform.parent.parent);
            plane.transform.localScale = Vector3.one;
            plane.GetComponent<Plane>().SetPlane(this);
            plane.transform.localPosition = new Vector3(PlaneStage.transform.localPosition.x, PlaneStage.transform.localPosition.y + 285, PlaneStage.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Converts a flat stage number to a normalized scroll position. Integer division gives the map
    /// slot: idx 20 gives 3000, adding a stage y of -300 gives 2700, and with content 8400 the
    /// target is (2700 - 540) / 7120 ≈ 0.303. The duration passed is 0.
    /// </summary>
    public void FindMyCharater(Vector3 pos, int idx) {
        float goYpos = 1000 + (2000 * (idx / 15));
        float nextPos = goYpos + MoveToStage.transform.localPosition.y;

        float hTarget = (nextPos - 540) / (mapListContent.sizeDelta.y - 1280);
        float now = (Mathf.Abs(pos.y) - 540) / (mapListContent.sizeDelta.y - 1280);

        StartCoroutine(MoveTowardsTarget(0, now, hTarget));
    }

    /// <summary>
    /// Lerps the scroll position from "from" to "target" over "time" seconds. With time 0 the rate
    /// is infinite, so t jumps past 1 on the first frame and Mathf.Lerp clamps the position to the
    /// target.
    /// </summary>
    IEnumerator MoveTowardsTarget(float time, float from, float target)
    {
        float t = 0.0f;
        float rate = 1.0f / time;
        while (t < 1.0f)
        {
            t += rate * Time.deltaTime;
            mapListScroll.verticalNormalizedPosition = Mathf.Lerp(from, target, t);
            yield return 0;
        }
    }

    /// <summary>
    /// Keeps each stage container, which is entry 0, and destroys the stage buttons under it.
    /// </summary>
    void DeleteStageList()
    {
        for (int i = 0; i < StageList.Length; i++)
        {
            Transform[] comp = StageList[i].GetComponentsInChildren<Transform>();

            for (int j = 0; j < comp.Length; j++)
            {
                if (j != 0)
                {
                    Destroy(comp[j].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Pads single-digit numbers to two digits: (3, 7) gives "STAGE_03_07" and (12, 15) gives
    /// "STAGE_12_15".
    /// </summary>
    string GetStageCode(int i, int j)
    {
        string I = i.ToString().Length == 1 ? "0" + i : i.ToString();
        string J = j.ToString().Length == 1 ? "0" + j : j.ToString();

        return "STAGE_" + I + "_" + J;
    }

    /// <summary>
    /// Refreshes all three counters; Notify calls this at the start of every popup callback.
    /// </summary>
    public void SetInfo()
    {
        SetHeart();
        SetCoin();
        SetEmerald();
    }

    /// <summary>
    /// heartCnt is the count above or below 5: 0 shows the full marker, a positive value also shows
    /// "+N", and a negative value shows the MM:SS timer and keeps FlowTime running.
    /// </summary>
    public void SetHeart()
    {
        int heartCnt = user.GetHeart() - 5;

        heartCount.GetComponent<Image>().sprite = HeartFont[user.GetHeart() > 5 ? 5 : user.GetHeart()];
        heartCount.GetComponent<Image>().SetNativeSize();
        
        if (heartCnt == 0)
        {
            heartFull.SetActive(true);
            heartAdditional.SetActive(false);
            heartRemainTime.SetActive(false);
            checkAvailable = false;
        }
        else if (heartCnt > 0)
        {
            heartFull.SetActive(true);
            heartAdditional.SetActive(true);
            heartRemainTime.SetActive(false);
            checkAvailable = false;
           
            heartAdditionalCnt.text = "+" + heartCnt;
        }
        else if (heartCnt < 0)
        {
            heartFull.SetActive(false);
            heartAdditional.SetActive(false);
            heartRemainTime.SetActive(true);
            checkAvailable = true;

            // Minutes and seconds are zero-padded to two characters, so remainSeconds 125 becomes
            // "02" and "05", and each character picks a digit sprite.
            string min = string.Concat(remainSeconds / 60, string.Empty);
            if (min.Length < 2)
            {
                min = "0" + min;
            }
            string sec = string.Concat(remainSeconds % 60, string.Empty);
            if (sec.Length < 2)
            {
                sec = "0" + sec;
            }
            char[] minChar = min.ToCharArray();
            char[] secChar = sec.ToCharArray();

            TimeMin1.GetComponent<Image>().sprite = HeartRemainFont[int.Parse(minChar[0] + string.Empty)];
            // Each digit image is resized to its sprite's rect so narrow digits keep their width.
            TimeMin1.GetComponent<RectTransform>().sizeDelta = new Vector2(TimeMin1.GetComponent<Image>().sprite.rect.width, TimeMin1.GetComponent<Image>().sprite.rect.height);

            TimeMin2.GetComponent<Image>().sprite = HeartRemainFont[int.Parse(minChar[1] + string.Empty)];
            TimeMin2.GetComponent<RectTransform>().sizeDelta = new Vector2(TimeMin2.GetComponent<Image>().sprite.rect.width, TimeMin2.GetComponent<Image>().sprite.rect.height);

            TimeSec1.GetComponent<Image>().sprite = HeartRemainFont[int.Parse(secChar[0] + string.Empty)];
            TimeSec1.GetComponent<RectTransform>().sizeDelta = new Vector2(TimeSec1.GetComponent<Image>().sprite.rect.width, TimeSec1.GetComponent<Image>().sprite.rect.height);


            TimeSec2.GetComponent<Image>().sprite = HeartRemainFont[int.Parse(secChar[1] + string.Empty)];
            TimeSec2.GetComponent<RectTransform>().sizeDelta = new Vector2(TimeSec2.GetComponent<Image>().sprite.rect.width, TimeSec2.GetComponent<Image>().sprite.rect.height);
        }
    }

    public void SetCoin()
    {
        coinCnt.SetNumber(user.GetCoin());
    }

    public void SetEmerald()
    {
        emeraldCnt.SetNumber(user.GetEmerald());
    }

    /// <summary>
    /// Opens the map clear reward popup with the map's gold, silver and bronze counts, subject to
    /// the isOpen gate.
    /// </summary>
    public void OpenClearMap(int idx, bool isClear, int gold, int silver, int bronze)
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            popupMgr.OpenClearMapRewardPopup(idx, isClear, gold, silver, bronze, this);
        }
    }

    void OpenNextMap()
    {
    }

    /// <summary>
    /// Runs once after the fade-in. It first plays the stage change and character appear effects,
    /// then reacts to the stage just played: event map, a one-time UI tutorial for the first three
    /// stages, or the next stage-select popup depending on stage type 1 or 2. Type 0 stops after
    /// the effects.
    /// </summary>
    IEnumerator SetCurrentState()
    {
        Debug.Log("SetCurrentState : " + setting.GetStageNo() + "  " + setting.GetStageType() + " " + setting.GetCurStageCode());
        

        // Both the change effect and the appear anchor must exist, which SetStageList provides for
        // the same cleared stage.
        if (isAppear && EffectCharacterAppear != null)
        {
            isAppear = false;
            ChangeStage.SetActive(true);
            ChangeStage.GetComponent<Animator>().Play("ChangeEffect");
            EffectCharacterAppear.SetActive(true);
            EffectCharacterAppear.GetComponent<Animator>().Play("CharApear");
            MyCharacter.GetComponent<StageMyCharacter>().AppearCharacter();
        }

        Hashtable stageTbl = user.GetStageTable();

        if (setting.GetStageType().Equals(0))
        {
            yield break;
        }

        if (setting.isMapEvent)
        {
            OpenEventMapPopup();

            StageData<Template> stageData = (StageData<Template>)stageTbl[setting.GetCurStageCode()];
            Debug.Log(stageData.GetState() + " ///// " + setting.GetStageState() + " /// " + setting.IsClear() + " //// " + setting.GetStageType());

            // The fifth character of the stage number picks the event stage: 10023 gives 3. Type 1
            // opens that stage and type 2 opens the next one, both only below 5.
            int idx = int.Parse(setting.GetStageNo().ToString().Substring(4, 1));
            if (setting.GetStageType().Equals(1))
            {
                if (idx < 5)
                {
                    OpenSelectEventMapPopup(idx);
                }
            }
            else if (setting.GetStageType().Equals(2))
            {
                if (idx + 1 < 5)
                {
                    OpenSelectEventMapPopup(idx + 1);
                }
            }
        }
        else if (setting.IsClear() && setting.GetCurStageCode() == "STAGE_01_01" && !LocalDataManager.GetUITutorial(0))
        {
            // isOpen is cleared first so the tutorial opens even if a popup gate is still set.
            isOpen = false;
            OpenUITutorialPopup(0);
        }
        else if (setting.IsClear() && setting.GetCurStageCode() == "STAGE_01_02" && !LocalDataManager.GetUITutorial(1))
        {
            isOpen = false;
            OpenUITutorialPopup(1);
        }
        else if (setting.IsClear() && setting.GetCurStageCode() == "STAGE_01_03" && !LocalDataManager.GetUITutorial(2))
        {
            isOpen = false;
            OpenUITutorialPopup(2);
        }
        else if (setting.GetStageType().Equals(1))
        {
            OpenSelectMapPopup(setting.GetStageNo());
        }
        else if (setting.GetStageType().Equals(2))
        {
            Blocker.SetActive(true);
            // A stage number divisible by 15 ends a map. After 1.5 s, unless it is the final map
            // (stage 45 with 3 maps gives 45 / 15 = 3), the next map's first stage opens when its
            // state is 0 or above, and the next-map popup opens otherwise.
            if (setting.GetStageNo() % 15 == 0)
            {
                yield return new WaitForSeconds(1.5f);
                StageData<Template> stageData = (StageData<Template>)stageTbl[GetNextStageCode(setting.GetCurStageCode())];

                if (setting.GetStageNo() / 15 != MapList.Length)
                {
                    if (stageData.GetState() >= 0)
                    {
                        OpenSelectMapPopup(setting.GetStageNo() + 1);
                    }
                    else
                    {
                        OpenNextMapPopup();
                    }
                }
            }
            else
            {
                // A stage inside a map opens the following stage's select popup after 2.1 s.
                yield return new WaitForSeconds(2.1f);
                OpenSelectMapPopup(setting.GetStageNo() + 1);
            }
        }
        // Releases the input blocker after the type 2 waits; the type 0 exit above leaves it as it
        // was.
        Blocker.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Moves to stage 1 of the following map: "STAGE_02_15" gives "STAGE_03_01".
    /// </summary>
    string GetNextStageCode(string code)
    {
        int mapIdx = int.Parse(code.Substring(6, 2));
        mapIdx++;
        string I = mapIdx.ToString().Length == 1 ? "0" + mapIdx : mapIdx.ToString();

        Debug.Log("STAGE_"+I+"_01");

        return "STAGE_" + I + "_01";
    }

    /// <summary>
    /// Character callback at the end of the appear animation; it only logs.
    /// </summary>
    public void CharacterAppearEnd() {
        Debug.Log("CharacterAppearEnd!!!");
    }

    /// <summary>
    /// The next map opens only when the last stage is stage 15 and its state is 1; otherwise the
    /// cannot-open popup shows. 15 + string.Empty is the string "15".
    /// </summary>
    void OpenNextMapPopup()
    {
        if (!isOpen)
        {
            isOpen = true;
            soundMgr.PlayEffectSound("UI_PopUp01");
            if (user.GetLastStage().Substring(9, 2) == 15 + string.Empty && curStageState == 1)
            {
                popupMgr.OpenNextMapPopup(this);
            }
            else
            {
                popupMgr.OpenNextMapCantPopup(this);
            }
        }
    }

    /// <summary>
    /// Waits 0.7 s through a coroutine started by name, then opens the stage after idx.
    /// </summary>
    IEnumerator OpenSelectMap(int idx)
    {
        yield return StartCoroutine("Waitamoment", 0.7f);
        OpenSelectMapPopup(idx + 1);
    }

    /// <summary>
    /// user.GetStage() is the zero-based last stage, so the limit is its 1-based number plus one:
    /// with stage 18 stored, idx up to 19 opens the select popup. This method does not check or set
    /// isOpen.
    /// </summary>
    void OpenSelectMapPopup(int idx)
    {
        print("OpenSelectMapPopup : " + idx + " / " + user.GetStage());
        if (idx > user.GetStage() + 1)
        {
            if (isPlane)
            {
                isOpen = false;
                OpenNextMapPopup();
            }
            else
            {
                soundMgr.PlayEffectSound("UI_PopUp01");
                popupMgr.OpenNextMapCantPopup(this);
            }
        }
        else
        {
            soundMgr.PlayEffectSound("UI_PopUp01");
            popupMgr.OpenSelectMapPopup(idx, this);
        }
    }

    /// <summary>
    /// After a 0.7 s wait, a state of 0 or above opens the next event stage, and a negative state
    /// opens the cannot-open popup.
    /// </summary>
    IEnumerator OpenSelectEventMap(int idx, int state)
    {
        yield return StartCoroutine("Waitamoment", 0.7f);

        if (state >= 0)
        {
            OpenSelectEventMapPopup(idx + 1);
        }
        else
        {
            popupMgr.OpenNextMapCantPopup(this);
        }
    }

    void OpenSelectEventMapPopup(int idx)
    {
        // The event map number comes from the event manager, so only the stage index is passed in.
        popupMgr.OpenSelectEventMapPopup(eventMgr.GetEventMapNumber(), idx, this);
    }

    /// <summary>
    /// Called from SetCurrentState for tutorial types 0 to 2, which match the UI tutorial flags in
    /// LocalDataManager.
    /// </summary>
    public void OpenUITutorialPopup(int type)
    {
        if (!isOpen)
        {
            isOpen = true;

            print("OpenUITutorialPopupOpenUITutorialPopup");
            soundMgr.PlayEffectSound("UI_PopUp01");
            popupMgr.OpenUITutorialPopup(type, this);
        }
    } 

    /// <summary>
    /// Same gate as the other Open* methods, plus a history log entry named after the popup before
    /// it opens.
    /// </summary>
    public void OpenHeartShopPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("HeartShop");
            popupMgr.OpenHeartShopPopup(this);
        }
    }

    public void OpenCoinInfoPopup() 
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("CoinInfoPopup");
            popupMgr.OpenCoinInfoPopup(this);
        }
    }

    public void OpenEmeraldShopPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("EmeraldShop");
            popupMgr.OpenEmeraldShopPopup(this);
        }
    }

    public void OpenAttendancePopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("AttendancePopup");
            popupMgr.OpenAttendancePopup(this);
        }
    }

    public void OpenFriendPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("FriendPopup");
            popupMgr.OpenFriendPopup(this);
        }
    }

    public void OpenEventMapPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            // The log entry uses the event map bundle constant as its name.
            WebLogger.Instance.SendHistoryLog(ASSET_BUNDLE_EVENTMAP);
            popupMgr.OpenEventMapPopup(eventMgr.GetEventMapNumber(), this);
        }
    }

    public void OpenPackagePopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("PackagePopup");
            popupMgr.OpenPackagePopup(this);
        }
    }


    /// <summary>
    /// Not gated by isOpen; it reads the "Promotion" share entry and passes title, text, link and
    /// image to the share list in that order.
    /// </summary>
    public void OpenPromotion()
    {
        ShareSDKData<Template> data = user.GetShareSDKTable("Promotion");
        string title = data.GetTitle();
        string url = data.GetLinkUrl();
        string img = data.GetImageUrl();
        string txt = data.GetText();

        ssdkMgr.ShowShareList(title, txt, url, img);
    }

    public void OpenRankingPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("RankingPopup");
            popupMgr.OpenRankingPopup(this);
        }
    }

    public void OpenMailPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("MailPopup");
            popupMgr.OpenMailPopup(this);
        }
    }

    /// <summary>
    /// isTutorial is forwarded, and this scene is passed for both listener parameters.
    /// </summary>
    public void OpenCharacterShopPopup(bool isTutorial)
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("CharacterPopup");
            popupMgr.OpenCharacterShopPopup(isTutorial, this, this);
        }
    }

    public void OpenItemShopPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("ItemShop");
            popupMgr.OpenItemShopPopup(this);
        }
    }

    public void OpenSettingPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("SettingPopup");
            popupMgr.OpenSettingPopup(this);
        }
    }

    /// <summary>
    /// Opened from the character shop; pop is forwarded so the info popup can refer back to the
    /// shop.
    /// </summary>
    public void OpenCharacterInfoPopup(CharacterData<Template> data, CharacterShopPopup pop)
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            popupMgr.OpenCharacterInfoPopup(data, pop, this);
        }
    }

    public void OpenCharacterRwdPopup(CharacterData<Template> d, CharacterShopPopup pop, bool coin, string prePopup)
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            popupMgr.OpenCharacterRwdPopup(d, pop, coin, prePopup, this, this);
        }
    }

    /// <summary>
    /// Receives the whole array of characters from a ten-draw and forwards it with the shop popup.
    /// </summary>
    public void OpenCharacterRwd10Popup(CharacterData<Template>[] d, CharacterShopPopup pop)
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            popupMgr.OpenCharacterRwd10Popup(d, pop, this, this);
        }
    }

    public void OpenCharacterRwd10DetailPopup(CharacterData<Template> data) {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            popupMgr.OpenCharacterRwd10DetailPopup(data, this);
        }
    }

    /// <summary>
    /// Called from Update on Escape and from a menu button; the isOpen gate stops a second exit
    /// popup.
    /// </summary>
    public void OpenExitPopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("ExitPopup");
            popupMgr.OpenExitPopup(this);
        }
    }

    public void OpenRoulettePopup()
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("RoulettePopup");
            popupMgr.OpenRoulettePopup(this);
        }
    }

    /// <summary>
    /// Called from Notify with the roulette result index, amount and continue flag.
    /// </summary>
    public void OpenRouletteRewardPopup(int idx, int amt, bool isContinue, RoulettePopup pop)
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("RouletteRewardPopup");
            popupMgr.OpenRouletteRewardPopup(idx, amt, isContinue, pop, this);
        }
    }

    public void OpenRouletteReward10Popup(RoulettePopup pop)
    {
        if (!isOpen)
        {
            isOpen = true;

            soundMgr.PlayEffectSound("UI_PopUp01");
            WebLogger.Instance.SendHistoryLog("RouletteRewardPopup");
            popupMgr.OpenRouletteReward10Popup( pop, this);
        }
    }

    /// <summary>
    /// Resets the game setting and unsubscribes the static focus handler, so it does not keep
    /// calling into a scene that is being unloaded, before loading the title scene.
    /// </summary>
    public void GoBackLoading()
    {
        Singleton<GameSetting>.Instance.Initialize();
        ApplicationStateManager.AfterApplicationFocus -= AfterApplicationFocus;
        Application.LoadLevel(SCENE_TITLE);
    }
    
    /// <summary>
    /// Wait(true) creates a spinner under the popup manager so it shows above the popups;
    /// Wait(false) destroys the stored instance.
    /// </summary>
    public void Wait(bool isOpen)
    {
        if (isOpen)
        {
            GameObject waitRef = Resources.Load("WaitIcon", typeof(GameObject)) as GameObject;
            waitIcon = Instantiate(waitRef, waitRef.transform.position, waitRef.transform.rotation) as GameObject;
            waitIcon.GetComponent<WaitIcon>().StartWait(this);
            waitIcon.transform.SetParent(popupMgr.gameObject.transform);
            waitIcon.transform.localPosition = Vector3.zero;
            waitIcon.transform.localScale = Vector3.one;
        }
        else
        {
            Destroy(waitIcon);
        }
    }

    /// <summary>
    /// Called when the wait spinner reports a timeout; it opens the error popup.
    /// </summary>
    public void TimeLimit() 
    {
        popupMgr.OpenErrorPopup(this);
    }

    /// <summary>
    /// Plays the plane move: it hides the player, scrolls to the plane, waits 0.2 s, then swaps the
    /// static plane for a moving one at the same world position, with the input blocker on.
    /// POPUP_GOTO_DEFAULT later removes the moving plane.
    /// </summary>
    IEnumerator GoNext()
    {
        soundMgr.PlayBGSound("BG_MovingPlane");
        MyCharacterParent.SetActive(false);
        FindMyPlane();
        yield return StartCoroutine(Tool.Waitamoment(0.2f));

        GameObject movePlane = Resources.Load("PlaneMoving", typeof(GameObject)) as GameObject;
        Blocker.SetActive(true);
        movingPlane = Instantiate(movePlane, movePlane.transform.position, movePlane.transform.rotation) as GameObject;
        movingPlane.transform.SetParent(mapTransform);
        movingPlane.transform.localScale = Vector3.one;
        // The moving plane gets this scene as its listener.
        movingPlane.GetComponentInChildren<MovingPlane>().SetListener(this);

        int map = int.Parse(user.GetLastStage().Substring(6, 2));

        // The world position is copied, not the local one, because the moving plane has a
        // different parent.
        movingPlane.transform.position = new Vector3(plane.transform.position.x, plane.transform.position.y, plane.transform.position.z);
        Destroy(plane.gameObject);

        popupMgr.ClosePopup();
    }

    /// <summary>
    /// Scrolls to the plane over 0.2 s. The slot formula reduces to 1000 + 2000 * (map - 2) for map
    /// 2 and above: map 3 gives (14 + 15) / 15 = 1, so 3000. For map 1, -1 / 15 truncates to 0,
    /// giving 1000.
    /// </summary>
    public void FindMyPlane()
    {
        int map = int.Parse(user.GetLastStage().Substring(6, 2));

        float now = mapListScroll.verticalNormalizedPosition;
        float goYpos = 1000 + 2000 * ((14 + ((map - 2) * 15)) / 15);
        float nextPos = goYpos + plane.transform.localPosition.y + 200;
        float hTarget = (nextPos - 540) / (mapListContent.sizeDelta.y - 1280);
        StartCoroutine(MoveTowardsTarget(0.2f, now, hTarget));
    }

    //Popup Listener
    public void Notify(int type, Json data, GameObject obj)
    {
        Debug.Log("POPUP Notify... type : " + type);
        // Counters refresh on every popup callback, since most popups can change coins, hearts or
        // emeralds.
        SetInfo();
        switch (type)
        {
		// A failed receive only reopens the isOpen gate.
		case Constants.POPUP_RECEIVE_FAIL:
			isOpen = false;
			break;
            // SDK results go to the email popup's own listener until the popup cancels.
            case Constants.POPUP_CONFIRM_EMAIL:
                isOpen = false;
                curSDKListener = obj.GetComponent<SDKListener>();
                break;
            case Constants.POPUP_REQUEST_EMAIL_LOGIN:
                sdkHelper.OnExit();
                break;
            // Closes the popup and gives SDK results back to this scene.
            case Constants.POPUP_CANCEL_CONFIRM_CREATE:
                popupMgr.ClosePopup();
                sdkHelper.setListener(this);
                curSDKListener = this;
                break;
            case Constants.POPUP_CLOSE:
                popupMgr.ClosePopup();
                break;
            case Constants.POPUP_ERROR:
                popupMgr.CloseAllPopup();
                popupMgr.OpenErrorPopup(this);
                break;
            case Constants.POPUP_REFRESH:
                popupMgr.ClosePopup();
                GoBackLoading();
                break;
            // Sets the flag so CheckEvent runs in the next Update, after the closing popup has
            // finished.
            case Constants.POPUP_RECHECK:
                popupMgr.ClosePopup();
                checkEvent = true;
                break;
            case Constants.POPUP_CALL_TERMS:
                popupMgr.OpenTermsPopup(this);
                break;
            case Constants.POPUP_CALL_COUPON: 
                popupMgr.OpenCouponPopup(this);
                break;
            case Constants.POPUP_CHAR_APPEAR:
                EffectCharacterAppear.SetActive(false);
                break;
            // mapIndex in the data is 1-based. Both reward buttons are hidden so the reward cannot
            // be claimed twice before the map list is rebuilt.
            case Constants.POPUP_CLEAR_MAP_GET_REWARD:
                {
                    popupMgr.ClosePopup();
                    JsonObject job = (JsonObject)data;
                    int mapIndex = job.GetInt("mapIndex");
                    string reward = job.GetString("spriteName");
                    int itemAmount = job.GetInt("itemAmount");
                    if (!isOpen)
                    {
                        isOpen = true;

                        Transform[] rewardComp = ClearRewardList[mapIndex - 1].GetComponentsInChildren<Transform>();

                        for (int i = 0; i < rewardComp.Length; i++)
                        {
                            if (rewardComp[i].name.Equals("Clear"))
                            {
                                rewardComp[i].gameObject.SetActive(false);
                            }
                            if (rewardComp[i].name.Equals("NotClear"))
                            {
                                rewardComp[i].gameObject.SetActive(false);
                            }
                        }

                        soundMgr.PlayEffectSound("UI_PopUp01");
                        popupMgr.OpenClearMapRewardCompPopup(mapIndex, reward, itemAmount, this);
                    }
                    break;
                }
            case Constants.POPUP_RECALL_SELECT_MAP:
                OpenNextMapPopup();
                break;
            case Constants.POPUP_CALL_ROULETTE_MAP:
                OpenRouletteRewardPopup(((JsonObject)data).GetInt("idx"), ((JsonObject)data).GetInt("amount"), ((JsonObject)data).GetBoolean("continue"), obj.GetComponent<RoulettePopup>());
                break;
            case Constants.POPUP_CALL_ROULETTE_10:
                OpenRouletteReward10Popup(obj.GetComponent<RoulettePopup>());
                break;
            case Constants.POPUP_CALL_LACK_EMERALD:
                popupMgr.OpenShortagePopup(this);
                break;
            // Stores the tutorial flag for the current first-three stage so SetCurrentState skips
            // it next time, then confirms the skip and closes every popup.
            case Constants.POPUP_SKIP_TUTORIAL:
                if (setting.GetCurStageCode() == "STAGE_01_01")
                {
                    LocalDataManager.SetUITutorial(0);
                }
                else if (setting.GetCurStageCode() == "STAGE_01_02")
                {
                    LocalDataManager.SetUITutorial(1);
                }
                else if (setting.GetCurStageCode() == "STAGE_01_03")
                {
                    LocalDataManager.SetUITutorial(2);
                }
                obj.GetComponent<UITutorialPopup>().comfirmSkip();
                popupMgr.CloseAllPopup();
                break;
            // Asks for confirmation; the two-button popup sends POPUP_SKIP_TUTORIAL back with the
            // same tutorial object.
            case Constants.POPUP_CHECK_SKIP_TUTORIAL:
                popupMgr.Open2BtnMessagePopup(((JsonObject)data).GetString("message"), Constants.POPUP_SKIP_TUTORIAL, obj, this);
                break;
            // Opens the select popup for the stage after idx, after a short delay.
            case Constants.POPUP_CALL_SELECT_MAP:
                {
                    if (!isOpen)
                    {
                        isOpen = true;
                        soundMgr.PlayEffectSound("UI_Click01");
                        int idx = ((JsonObject)data).GetInt("idx");
                        StartCoroutine("OpenSelectMap", idx);
                    }
                    break;
                }
            case Constants.POPUP_CALL_BUY_ITEM_1:
                if (!isOpen)
                {
                    isOpen = true;
                    soundMgr.PlayEffectSound("UI_Click01");
                    int itemIdx = ((JsonObject)data).GetInt("itemIdx");
                    SelectMapPopup sPop = obj.GetComponent<SelectMapPopup>();
                    popupMgr.OpenBuyStartItem(itemIdx, sPop, this);
                }
                break;
		case Constants.POPUP_CALL_HEART_SHOP: 
			popupMgr.OpenHeartShopPopup(this);
			break;
            // isOpen is set without checking, so no other popup opens while the scene changes to
            // the game.
            case Constants.POPUP_CALL_PLAY_GAME:
                isOpen = true;
                popupMgr.CloseAllPopup();
                StartCoroutine(ChangeScene(SCENE_GAME, fade));
                break;
            case Constants.POPUP_CALL_MAINTAIN_E:
               if (!isOpen)
               {
                   isOpen = true;
                   popupMgr.OpenMessagePopup(((JsonObject)data).GetString("message"), this);
               }
               break;
            case Constants.POPUP_CALL_MAINTAIN_2BTN_E:
               if (!isOpen)
               {
                   isOpen = true;
                   popupMgr.OpenBtnMessagePopup(((JsonObject)data).GetString("message"), this);
               }
               break;
            case Constants.POPUP_CALL_EMERALD_SHOP:
                popupMgr.ClosePopup();
                popupMgr.OpenEmeraldShopPopup(this);
                break;
            case Constants.POPUP_CALL_WAIT_START:
                Wait(true);
                break;
            case Constants.POPUP_CALL_WAIT_END:
                Wait(false);
                break;
		case Constants.POPUP_CALL_DOUBLE_COIN:
			popupMgr.OpenMessagePopup(((JsonObject)data).GetString("message"), this);
			break;
        case Constants.POPUP_CALL_UN_DOUBLE_E:
            popupMgr.OpenMessagePopup(((JsonObject)data).GetString("message"), this);
		break;
		case Constants.POPUP_CALL_EXTEND_E:
			popupMgr.ClosePopup();
			popupMgr.OpenMessagePopup(((JsonObject)data).GetString("message"), this);
			break;
            // The character is refreshed only while its component is active, then the character
            // shop is reopened.
            case Constants.POPUP_CALL_UPGRADE:
                if (MyCharacter.GetComponent<StageMyCharacter>().isActiveAndEnabled)
                {
                    MyCharacter.GetComponent<StageMyCharacter>().SetMyCharacter();
                }
                popupMgr.CloseAllPopup();
                popupMgr.OpenCharacterShopPopup(false, this, this);
                break;
            // Starts the plane move by name.
            case Constants.POPUP_CALL_NEXT_MAP:
                StartCoroutine("GoNext");
                break;
            // Clears the stage type and code so a rebuild treats nothing as just played, and sets
            // isNextMap for the character placement.
            case Constants.POPUP_GOTO_NEXT_MAP:
                isNextMap = true;
                setting.SetStageType(0);
                setting.SetStageCode(string.Empty, string.Empty, string.Empty, 0, 0);
                ResetMyCharacterPosition();
                break;
            // End of the plane move: input is unblocked, the title music returns and the moving
            // plane is destroyed.
            case Constants.POPUP_GOTO_DEFAULT:
                Blocker.SetActive(false);
                soundMgr.PlayBGSound("BG_Title");
                Destroy(movingPlane);
                break;
            case Constants.POPUP_CALL_MAKE_FRIEND:
                popupMgr.ClosePopup();
                popupMgr.OpenFriendAddPopup(device, this);
                break;
            case Constants.POPUP_CALL_MORE_CHARACTER:
                popupMgr.ClosePopup();
                popupMgr.OpenCharacterShopPopup(false, this, this);
                break;
            case Constants.POPUP_CALL_ERROR_REFRESH:
                popupMgr.ClosePopup();
                popupMgr.OpenCharacterShopPopup(true, this, this);
                break;
            // These four codes resume the start-up event chain from the check that follows the
            // popup just closed.
            case Constants.POPUP_CLOSE_CHECK_SOLAR_EVENT:
                popupMgr.ClosePopup();
                CheckTodaySolarEvent();
                break;
            case Constants.POPUP_CLOSE_CHECK_LUNAR_EVENT:
                popupMgr.ClosePopup();
                CheckTodayLunarEvent();
                break;
            case Constants.POPUP_CLOSE_CHECK_ETC_EVENT:
                popupMgr.ClosePopup();
                CheckEventMap();
                break;
            case Constants.POPUP_CLOSE_CHECK_PLUS_EVENT:
                popupMgr.ClosePopup();
                CheckPlusOne();
                break;
            // Opens an event stage after a delay; the state in the data decides between the stage
            // and the cannot-open popup.
            case Constants.POPUP_CALL_OPEN_EVENT:
                {
                    if (!isOpen)
                    {
                        isOpen = true;
                        soundMgr.PlayEffectSound("UI_Click01");
                        int idx = ((JsonObject)data).GetInt("idx");
                        int state = ((JsonObject)data).GetInt("state");
                        StartCoroutine(OpenSelectEventMap(idx, state));
                    }
                    break;
                }
            case Constants.POPUP_CALL_REFRESH_TAG:
                SetTag();
                break;
            case Constants.POPUP_CALL_LOGOUT:
                sdkHelper.OnLogout();
                break;
            case Constants.POPUP_CLOSE_OPEN_REWARD:
                print("here?");
                popupMgr.ClosePopup();
                popupMgr.OpenTutorialRewardPopup(((JsonObject)data).GetInt("type"), this);
                break;
        }
    }

    //Net Listner
    public void NetComp(int type, Json data)
    {
        // Messages are only stored here and shown by Update. A close reason of "force" or
        // "newconn" is replaced with a fixed text, and any other reason is shown as it was sent.
        switch (type)
        {
            case Constants.MESSAGE_CLOSE:
                closeMsg = ((JsonObject)data).GetString("reason");

                switch (closeMsg)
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
    }

    /// <summary>
    /// Forwards the result when another listener is registered. Otherwise only a completed login is
    /// handled, by switching the account and returning to the title scene.
    /// </summary>
    public void ResSDK(int type, string res) {
        if (curSDKListener != this) {
            curSDKListener.ResSDK(type, res);
        }
        else {
            switch (type)
            {
                case Constants.SDK_COMPLETE_LOGIN:
                    user.ChangeAccount(true);
                    GoBackLoading();
                    break;
            }
        }
    }
}
