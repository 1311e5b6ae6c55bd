/*
 * Runs a roulette spin. SetRoulette loads the slot table into UserPreference once. A button press
 * draws random slot indices and sends their codes to the server. The network callbacks store the
 * items and set flags, and Update acts on those flags in a later frame: it either starts the wheel
 * animation or reports an error. OpenRouletteRwd then opens the single or ten-spin reward popup,
 * and that popup reads the slots back through GetReward, GetRewardSprite and GetWinIndex.
 */
using UnityEngine;
using System.Collections;
using TORLATIA.Net.JsonBase;

public class RoulettePopup : DefaultPopup, NetListener
{
    const int MAX_COUNT = 11;
    const string ROULETTE_CODE = "ROULETTE_1";
    const string ROULETTE10_CODE = "ROULETTE_10";

    public RouletteWheel wheel;

    PopupListener listener;
    UserPreference user;
    PersonalData personal;

    Hashtable rewardTable;
    /// <summary>
    /// Each Play overwrites this array. The reward popups get the same array through GetWinIndex.
    /// </summary>
    int[] winIndex = new int[MAX_COUNT];

    bool isTen;
    bool isContinue;
    bool isDone;
    bool isNetErr;
    bool isClicked;

    public void SetRoulette(PopupListener l)
    {
        listener = l;
        user = Singleton<UserPreference>.Instance;
        personal = Singleton<PersonalData>.Instance;

        // the wheel's slots come from the Roulette bundle
        if (user.GetRoulRewardTable() == null)
        {
            TextAsset text = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_ROULETTE).LoadAsset(ASSET_BUNDLE_ROULETTE) as TextAsset;
            JsonArray slots = (JsonArray)JsonParser.Parse(text.text);
            Hashtable tbl = new Hashtable();
            // Key i holds the slot at position i of the JSON array, so the keys are 0 to Count-1,
            // which matches the range Play draws from.
            for (int i = 0; i < slots.Size(); i++)
            {
                tbl[i] = slots.Get(i);
            }
            user.SetRoulRewardTable(tbl);
        }
        rewardTable = user.GetRoulRewardTable();

        wheel.RoulettePopup = gameObject;
    }

    public override void Raise()
    {
        listener.Notify(-1, null);
    }

    public void OnBtnRoulette()
    {
        Play(false);
    }

    public void OnBtnRoulette10()
    {
        Play(true);
    }

    void Play(bool ten)
    {
        soundMgr.PlayEffectSound("UI_Click01");

        // Blocks a second request while one is pending. The flag is cleared only on a network
        // error or in OpenRouletteRwd. The click sound still plays when the press is ignored.
        if (isClicked)
        {
            return;
        }

        isClicked = true;
        isTen = ten;

        string[] codes = new string[MAX_COUNT];
        // Both modes draw MAX_COUNT indices, but a single spin sends and uses only the first.
        for (int i = 0; i < MAX_COUNT; i++)
        {
            // The int Random.Range excludes its upper bound. With 8 slots this gives 0 to 7, which
            // are exactly the table keys.
            winIndex[i] = Random.Range(0, rewardTable.Count);
            codes[i] = GetReward(winIndex[i]).GetString("code");
        }

        listener.Notify(Constants.POPUP_CALL_WAIT_START, null);

        string code = isTen ? ROULETTE10_CODE : ROULETTE_CODE;
        Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", code, user);

        if (isTen)
            netMgr.Req_PlayRoulette10(code, codes, this);
        else
            netMgr.Req_PlayRoulette(code, codes[0], this);
    }

    public void NetComp(int type, Json data)
    {
        switch (type)
        {
            case PROTOCOL.REQ_PLAYROULETTE:
            case PROTOCOL.REQ_PLAYROULETTE10:
                JsonArray items = (JsonArray)netMgr.getResult(data, isTen ? MAX_COUNT + 1 : 2);
                personal.SetMyItem(((JsonObject)data).GetString("dateTime"), items);

                // isContinue is true when the returned items hold a ROLLKEY entry with a positive
                // amount. If there are several such entries, the last one decides. It controls the
                // Continue button of the single reward popup.
                isContinue = false;
                for (int i = 0; i < items.Size(); i++)
                {
                    JsonObject item = (JsonObject)items.Get(i);
                    if (item.GetString("code") == "ROLLKEY")
                        isContinue = item.GetInt("amount") > 0;
                }
                isDone = true;
                break;
        }
    }

    public void OnNetError(int type)
    {
        switch (type)
        {
            case PROTOCOL.REQ_PLAYROULETTE:
            case PROTOCOL.REQ_PLAYROULETTE10:
                isNetErr = true;
                break;
        }
    }

    void Update()
    {
        if (isDone)
        {
            isDone = false;
            Singleton<WebLogger>.Instance.SendItemLog(user);
            listener.Notify(Constants.POPUP_CALL_WAIT_END, null);

            // the spin ends with RouletteWheel.RouletteRwdCall
            wheel.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, winIndex[0] * 360f / rewardTable.Count));
            wheel.GetComponent<Animator>().Play("RouletteSpin");
        }

        if (isNetErr)
        {
            isNetErr = false;
            // Clearing isClicked lets the player press again after the error. The wait notice ends
            // before the error popup is raised.
            isClicked = false;
            listener.Notify(Constants.POPUP_CALL_WAIT_END, null);
            listener.Notify(Constants.POPUP_ERROR, null);
        }
    }

    public void OpenRouletteRwd()
    {
        // Re-arms Play, so the Retry and Continue buttons of the reward popups can start a new
        // spin.
        isClicked = false;

        // The ten-spin popup reads all indices from this popup. The single popup gets the index,
        // amount and continue flag in a JsonObject.
        if (isTen)
        {
            listener.Notify(Constants.POPUP_CALL_ROULETTE_10, null, gameObject);
        }
        else
        {
            JsonObject param = new JsonObject();
            param.Put("idx", winIndex[0]);
            param.Put("amount", GetReward(winIndex[0]).GetInt("amount"));
            param.Put("continue", isContinue);
            listener.Notify(Constants.POPUP_CALL_ROULETTE_MAP, param, gameObject);
        }
    }

    public JsonObject GetReward(int idx)
    {
        return (JsonObject)rewardTable[idx];
    }

    public Sprite GetRewardSprite(int idx)
    {
        return AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_ROULETTE).LoadAsset("Icon_" + GetReward(idx).GetString("item"), typeof(Sprite)) as Sprite;
    }

    public int[] GetWinIndex()
    {
        return winIndex;
    }

    public void CloseRoulettePopup()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        listener.Notify(Constants.POPUP_CLOSE, null);
    }
}
