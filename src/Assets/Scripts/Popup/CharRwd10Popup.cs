/*
 * Shows the result of an eleven-character draw and runs repeat draws. Initialize loads each drawn
 * character from its asset bundle into a RewardCharacter slot. SetCharacter reveals the slots one
 * at a time, and OpenOne counts openings until all eleven are open. GambleRetry rolls eleven
 * characters locally by star grade and sends them to the server. NetComp stores the reply and sets
 * a flag, and Update acts on that flag: on success it logs, ends the wait and closes; on error it
 * reports.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TORLATIA.Lang;
using TORLATIA.Net.JsonBase;

public class CharRwd10Popup : DefaultPopup, NetListener
{
    /// <summary>
    /// Number of characters per draw. OpenOne compares openCnt against it, and GambleEmerald10
    /// fills this many codes.
    /// </summary>
    const int MAX_COUNT = 11;

    PopupListener listener;

    UserPreference user;
    PersonalData personal;
    MainScene mainScene;

    string WinCharacterCode = string.Empty;

    public RewardCharacter[] rewardCharacters;
    public Animator btn;

    CharacterData<Template>[] data;

    CharacterShopPopup charPrePop;

    AssetBundle charBundle;

    int openCnt;
    bool isDone;
    bool isNetErr;

    Hashtable characterTable;

    string[] star1Character ;
    string[] star2Character;
    string[] star3Character;
    string[] star4Character;

    bool isClicked;

    /// <summary>
    /// GambleEmerald10 fills this array, and the draw request sends it whole.
    /// </summary>
    string[] WinCharacterCodes = new string[MAX_COUNT];

    public void Initialize(CharacterData<Template>[] d, CharacterShopPopup charPop, MainScene main, PopupListener l)
    {
        listener = l;
        user = Singleton<UserPreference>.Instance;
        personal = Singleton<PersonalData>.Instance;
        mainScene = main;
        data = d;

        charPrePop = charPop;

        for (int i = 0; i < data.Length; i++)
        {
            string code = data[i].GetCode();
            
            // The bundle name is the code's first character plus the part up to the first
            // underscore, in lower case: ABC_X gives Abc. A code with no underscore makes the
            // Substring length negative, and Substring throws.
            charBundle = AssetBundleManager.GetAssetBundle(code.Substring(0, 1) + code.Substring(1, code.IndexOf("_") - 1).ToLower());
            
            GameObject charPrefab = charBundle.LoadAsset(code) as GameObject;

            GameObject charObj = Instantiate(charPrefab) as GameObject;

            // Slot i receives data[i], so rewardCharacters needs at least data.Length entries. A
            // state of "1" is passed as true.
            rewardCharacters[i].SetCharacter(i, charObj, code, data[i].GetStarGrade(), data[i].GetState() == "1", this);
        }

        // Reset so that OpenOne counts only this draw's openings.
        openCnt = 0;
    }

    public override void Raise()
    {
        soundMgr.PlayEffectSound("UI_CharacterGambleSequence01");
        listener.Notify(-1, null);
    }

    public void SetCharacter()
    {
        StartCoroutine("StartRewardCharacter");
    }

    IEnumerator StartRewardCharacter()
    {
        for (int i = 0; i < rewardCharacters.Length; i++)
        {
            // Before each slot appears, this waits on the Waitamoment coroutine, started by name
            // with 0.1. The all-open button animation plays after the last slot.
            yield return StartCoroutine("Waitamoment", 0.1f);
            
            rewardCharacters[i].StartDetail();
        }

        btn.Play("Gamble10BtnAll");
    }

    public void OpenOne()
    {
        openCnt++;

        // Equality means the final button animation plays only on the call that brings the count
        // to MAX_COUNT.
        if (openCnt == MAX_COUNT)
        {
            btn.Play("Gamble10Btn");
        }
    }

    public void OpenAll()
    {
        StartCoroutine("StartOpenDetail");
    }

    IEnumerator StartOpenDetail()
    {
        // Force-opens the slots in order, with the same spacing as StartRewardCharacter.
        for (int i = 0; i < rewardCharacters.Length; i++)
        {
            yield return StartCoroutine("Waitamoment", 0.1f);

            rewardCharacters[i].OpenForce();
        }
    }

    public void CloseCharRwdPopup()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        ClosePopup();
    }

    void ClosePopup()
    {
        listener.Notify(Constants.POPUP_CLOSE, null);
    }

    public void NetComp(int type, Json data)
    {
        // Only stores the reply and sets isDone. Logging, notifying and closing wait for Update.
        if (type == PROTOCOL.REQ_GAMBLE_CHARACTER10)
        {
            // Reads result fields 12 and 13 through netMgr.getResult, storing the items with the
            // reply's dateTime and then the inventory.
            personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 12));
            personal.SetMyInven(netMgr.getResult(data, 13));

            isDone = true;
        }
    }

    public void OnNetError(int type)
    {
        if (type == PROTOCOL.REQ_GAMBLE_CHARACTER10)
        {
            isNetErr = true;
        }
    }

    public void OnBtnRetry()
    {
        Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");

        CloseCharRwdPopup();
        // Closes this popup first, then asks the shop popup to start the repeat draw.
        charPrePop.GambleRetry10();
    }

    void Update()
    {
        // On success: send the item log, end the wait indicator, clear isClicked so another retry
        // can be sent, then close.
        if (isDone)
        {
            WebLogger webLogger = Singleton<WebLogger>.Instance;
            webLogger.SendItemLog(user);
            
            CharacterData<Template> ddd = characterTable[WinCharacterCode] as CharacterData<Template>;
            
            isDone = false;

            listener.Notify(Constants.POPUP_CALL_WAIT_END, null);

            isClicked = false;

            ClosePopup();
        }

        if (isNetErr)
        {
            isNetErr = false;
            listener.Notify(Constants.POPUP_ERROR, null);
        }
    }

    public void OpenDetail(int idx)
    {
        mainScene.OpenCharacterRwd10DetailPopup(data[idx]);
    }

    void setCharacterInfo()
    {
        characterTable = user.GetCharacterTbl();

        star1Character = user.GetGamebleChar1Star();
        star2Character = user.GetGamebleChar2Star();
        star3Character = user.GetGamebleChar3Star();
        star4Character = user.GetGamebleChar4Star();
    }

    public void GambleRetry()
    {
        Debug.Log("CharRwd Popup GambleRetry called");
        // A repeat draw requires at least 270 emerald. Below that, the listener is told emerald is
        // lacking and nothing is sent.
        if (user.GetEmerald() >= 270)
        {
            // setCharacterInfo must run before GambleEmerald10, because the rolls read
            // characterTable and the star lists.
            setCharacterInfo();
            GambleEmerald10();

            // While a request is pending, isClicked blocks a second one; Update clears it on
            // success.
            if (isClicked)
            {
                return;
            }

            isClicked = true;

            listener.Notify(Constants.POPUP_CALL_WAIT_START, null);

            Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_7", user);

            netMgr.Req_GambleCharacter10("GAMBLE_CHARACTER_7", WinCharacterCodes, this);
        }
        else
        {
            listener.Notify(Constants.POPUP_CALL_LACK_EMERALD, null);
        }
    }

    void GambleEmerald10()
    {
        // Each roll overwrites WinCharacterCode, and the result is copied into slot i. A roll with
        // no eligible character leaves that slot empty.
        for (int i = 0; i < MAX_COUNT; i++)
        {
            GambleHigh();
            WinCharacterCodes[i] = WinCharacterCode;
        }
    }

    void GambleHigh()
    { 
        {
            WinCharacterCode = string.Empty;

            // Only characters whose amount is below 999 are eligible. They are grouped into 2-, 3-
            // and 4-star lists by looking up each code in characterTable.
            ArrayList char2Star = new ArrayList();

            for (int i = 0; i < star2Character.Length; i++)
            {
                CharacterData<Template> data = characterTable[star2Character[i]] as CharacterData<Template>;

                if (data.GetAmount() < 999)
                {
                    char2Star.Add(data.GetCode());
                }
            }

            ArrayList char3Star = new ArrayList();

            for (int i = 0; i < star3Character.Length; i++)
            {
                CharacterData<Template> data = characterTable[star3Character[i]] as CharacterData<Template>;

                if (data.GetAmount() < 999)
                {
                    char3Star.Add(data.GetCode());
                }
            }

            ArrayList char4Star = new ArrayList();

            for (int i = 0; i < star4Character.Length; i++)
            {
                CharacterData<Template> data = characterTable[star4Character[i]] as CharacterData<Template>;

                if (data.GetAmount() < 999)
                {
                    char4Star.Add(data.GetCode());
                }
            }

            // If no grade has an eligible character, nothing is rolled and the code stays empty.
            if (char2Star.Count > 0 || char3Star.Count > 0 || char4Star.Count > 0)
            {
                while (WinCharacterCode.Length <= 0)
                {
                    // A roll from 0 to 99 picks the grade. Below GetProbEmerald10(0) is 2-star,
                    // below GetProbEmerald10(1) is 3-star, and the rest is 4-star: with 60 and 90,
                    // a roll of 75 picks 3-star. If the picked grade is empty, the code stays
                    // empty and the while loop rolls again.
                    int firstRatio = UnityEngine.Random.Range(0, 100);

                    Debug.Log("firstratio : " + firstRatio);

                    if (firstRatio >= 0 && firstRatio < user.GetProbEmerald10(0))
                    {
                        if (char2Star.Count > 0)
                        {
                            int count = Random.Range(0, char2Star.Count);

                            WinCharacterCode = char2Star.ToArray()[count].ToString();
                        }
                        else
                            WinCharacterCode = string.Empty;
                    }
                    else if (firstRatio >= user.GetProbEmerald10(0) && firstRatio < user.GetProbEmerald10(1))
                    {
                        if (char3Star.Count > 0)
                        {
                            int count = Random.Range(0, char3Star.Count);

                            WinCharacterCode = char3Star.ToArray()[count].ToString();
                        }
                        else
                            WinCharacterCode = string.Empty;
                    }
                    else
                    {
                        if (char4Star.Count > 0)
                        {
                            int count = Random.Range(0, char4Star.Count);

                            WinCharacterCode = char4Star.ToArray()[count].ToString();
                        }
                        else
                            WinCharacterCode = string.Empty;
                    }
                }
            }
            else
            {
                WinCharacterCode = string.Empty;
            }
        }    
    }
}
