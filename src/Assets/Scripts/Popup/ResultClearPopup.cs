/*
 * Runs the stage-clear result screen. SetResultClear stores the star thresholds and final score,
 * places the grade markers, wires the four buttons and starts SettingPopup, which loads the
 * character, builds the confetti pool and then starts the result music. Raise draws the starting
 * score and starts StartAnime, which after a wait unblocks the count-up in Update and begins a
 * confetti loop. SetScore and SkipStarAnime light the stars as thresholds are passed. While
 * isKeyBlock holds, a button press only skips the count-up, and a later press sends the button's
 * code to the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TORLATIA.Lang;

public class ResultClearPopup : DefaultPopup
{
    PopupListener listener;
    UserPreference user;
    ShareSDKManager ssdkMgr;

    public ImageFontTool ift;
    public GameObject myCharacter;
    public GameObject confettiBase;
    public Button btnProvoke;
    public Button btnRetry;
    public Button btnExit;
    public Button btnNext;
    public Text bonusText;
    public Image gage;
    public GameObject grade1;
    public GameObject grade2;
    public GameObject grade3;
    public Animator star1;
    public Animator star2;
    public Animator star3;

    /// <summary>
    /// Indexes 0 to 2 are the three star thresholds and index 3 is the score that fills the gauge,
    /// so at least four entries are required. pointGoalCnt counts the stars already lit and is also
    /// the index of the next threshold to check.
    /// </summary>
    int[] pointGoal;
    int pointGoalCnt;
    int score;


    int currentScore;

    /// <summary>
    /// Keeps Update idle until StartAnime clears it after its first wait.
    /// </summary>
    bool readyScoreAnime = true;
    bool isGetReward;
    /// <summary>
    /// While true, every button press fast-forwards the score instead of acting. It is cleared when
    /// the count-up reaches the final score or is skipped.
    /// </summary>
    bool isKeyBlock;

    XObjectPool confettiPool;

    public void SetResultClear(int stage, int[] point, int s, PopupListener l)
    {
        listener = l;

        GameObject ssdkUI = Instantiate(Resources.Load("ShareSDK")) as GameObject;
        ssdkUI.transform.SetParent(transform);
        ssdkMgr = ssdkUI.GetComponent<ShareSDKManager>();

        user = Singleton<UserPreference>.Instance;
        pointGoal = point;
        score = s;

        // Maps each threshold onto the gauge range -185 to 185. For example, a goal of 500 with a
        // maximum of 1000 gives 500/1000*370-185 = 0, the centre.
        float pos1 = pointGoal[0] / (float)pointGoal[3] * 370f - 185f;
        float pos2 = pointGoal[1] / (float)pointGoal[3] * 370f - 185f;
        float pos3 = pointGoal[2] / (float)pointGoal[3] * 370f - 185f;

        grade1.transform.localPosition = new Vector3(pos1, 35.0f, 0f);
        grade2.transform.localPosition = new Vector3(pos2, 35.0f, 0f);
        grade3.transform.localPosition = new Vector3(pos3, 35.0f, 0f);

        currentScore = 0;
        bonusText.text = "游戏得分\n+" + Singleton<GameSetting>.Instance.GetCurCharAbility() + "%";
        btnProvoke.onClick.AddListener(delegate ()
        {
            Provoke();
        });
        btnExit.onClick.AddListener(delegate () {
            Exit();
        });
        btnRetry.onClick.AddListener(delegate () {
            Retry();
        });
        btnNext.onClick.AddListener(delegate () {
            Next();
        });
        btnProvoke.gameObject.SetActive(user.IsExistShare());
        // A non-empty reward string for the current stage means reaching the third star also sends
        // code 22 to the listener.
        isGetReward = Singleton<GameSetting>.Instance.GetCurStageReward().Length > 0;
        isKeyBlock = true;
        StartCoroutine("SettingPopup");

    }

    IEnumerator SettingPopup()
    {
        yield return StartCoroutine("SetCharacter");
        yield return StartCoroutine("SetConfetti");
        

        Singleton<SoundManager>.Instance.PlayBGSound("BG_Result");
    }
    
    IEnumerator SetCharacter()
    {
        string character = Singleton<UserPreference>.Instance.GetSelectCharacter();
        GameObject characterObj = Singleton<UserPreference>.Instance.GetCharacterAnim();
        characterObj.transform.SetParent(myCharacter.transform);
        characterObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        characterObj.GetComponent<RectTransform>().sizeDelta = new Vector2(280f, 310f);
        characterObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        characterObj.GetComponent<Character>().state = Character.State.Clear;
        characterObj.GetComponent<Character>().StartAnimation();
        



        yield return null;
    }

    IEnumerator SetConfetti()
    {

        AssetBundle bundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GAME_EFFECT);

        // Builds a pool of 60 confetti objects that ConfettiAnime draws from.
        confettiPool = new XObjectPool(bundle.LoadAsset("Confetti") as GameObject, 60, "Confetti");
        yield return null;
    }

    public override void Raise()
    {
        SetScore(currentScore);
        StartCoroutine("StartAnime");
    }



    IEnumerator StartAnime()
    {
        yield return StartCoroutine("Waitamoment", 0.5f);
        readyScoreAnime = false;
        StartCoroutine("ConfettiAnime");
    }

    /// <summary>
    /// After each wait this spawns one confetti piece at a random x in -350 to 349, because the
    /// integer Random.Range excludes its upper bound. It sits at height 600, and the coroutine then
    /// starts itself again, so spawning continues while this object runs coroutines.
    /// </summary>
    IEnumerator ConfettiAnime()
    {
        yield return StartCoroutine("Waitamoment", 0.5f);

        GameObject confettiObj = confettiPool.ActivateObj();
        confettiObj.GetComponent<Confetti>().SetPool(confettiPool);

        confettiObj.transform.SetParent(confettiBase.transform);
        confettiObj.transform.localPosition = new Vector3(Random.Range(-350, 350), 600f, 0f);
        confettiObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        StartCoroutine("ConfettiAnime");
    }
    #region updaet

    void Update()
    {
        if (readyScoreAnime)
        {
            return;
        }
        if (currentScore < score)
        {
            // Each frame adds a random step of at least 100 and below POINT_TYPE_4LINE. Overshoot
            // is clamped to the final score, which also unblocks the buttons.
            currentScore += Random.Range(100, POINT_TYPE_4LINE);

            if (currentScore >= score)
            {
                currentScore = score;
                isKeyBlock = false;
            }
            SetScore(currentScore);
        }
    }
    #endregion
    #region click
    public void Provoke()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        if (isKeyBlock)
        {
            SkipIncreateScore();
            return;
        }
        // The share text has its literal "ID" and "SCORE" tokens replaced with the user's name and
        // comma-formatted score. The reward request is sent before the share list opens.
        ShareSDKData<Template> shareData = user.GetShareSDKTable("Provoke");
        string title = shareData.GetTitle();
        string url = shareData.GetLinkUrl();
        string imgUrl = shareData.GetImageUrl();
        string text = shareData.GetText();
        text = text.Replace("ID", user.GetName());
        text = text.Replace("SCORE", AddComma(user.GetScore()));
        netMgr.Req_RewardProvoke();
        ssdkMgr.ShowShareList(title, text, url, imgUrl);
    }

    public void Exit()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        if (isKeyBlock)
        {
            SkipIncreateScore();
        }
        else
        {
            listener.Notify(19, null, null);
        }
    }

    public void Retry()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        if (isKeyBlock)
        {
            SkipIncreateScore();
        }
        else
        {
            listener.Notify(21, null, null);
        }
    }


    public void Next()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        if (isKeyBlock)
        {
            SkipIncreateScore();
        }
        else
        {
            listener.Notify(20, null, null);
        }
    }

    /// <summary>
    /// Jumps straight to the final score, lights every star it has passed, and then redraws and
    /// unblocks the buttons.
    /// </summary>
    void SkipIncreateScore()
    {
        currentScore = score;
        SkipStarAnime();

        SetScore(currentScore);
        isKeyBlock = false;
    }

    #endregion
#region support
    void SetScore(int num)
    {
        // Lights at most one star per call, and only when the score is strictly greater than the
        // threshold, so a score equal to a threshold does not light it.
        if (pointGoalCnt < pointGoal.Length && num  > pointGoal[pointGoalCnt])
        {
            pointGoalCnt++;
            switch (pointGoalCnt)
            {
                case 1:
                    star1.Play("Get");
                    break;
                case 2:
                    star2.Play("Get");
                    break;
                case 3:
                    star3.Play("Get");
                    if (isGetReward)
                    {
                        listener.Notify(22, null, null);
                    }

                    break;
            }

        }
        // The gauge fill uses currentScore rather than num. For example, 750 against a maximum of
        // 1000 gives 0.75.
        float fillAmount = currentScore / (float)pointGoal[3];
        gage.fillAmount = fillAmount;
        ift.SetNumber(num);
    }
    void SkipStarAnime()
    {

        // Loops through every remaining threshold below currentScore, so one skip can light
        // several stars and still send code 22 when the third one is reached.
        while (pointGoalCnt < pointGoal.Length && currentScore > pointGoal[pointGoalCnt])
        {
            pointGoalCnt++;
            switch (pointGoalCnt)
            {
                case 1:
                    star1.Play("Get");
                    break;
                case 2:
                    star2.Play("Get");
                    break;
                case 3:
                    star3.Play("Get");
                    if (isGetReward)
                    {
                        listener.Notify(22, null, null);
                    }
                    break;
            }

        }
    }
    #endregion
}
