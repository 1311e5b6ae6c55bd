/*
 * Shows a ranking popup: the caller's own entry plus a grid of ranker rows built from one network
 * response. SetRanking must run first, since it supplies the listener and the gallery bundle that
 * Raise and the fill methods use. Raise notifies the listener with -1 and sends the ranking
 * request with this object as the callback. NetComp parses the reply into myRankData, rankList,
 * rankCnt and a formatted date, then raises compRankList. Update consumes that flag and fills the
 * UI, and it turns isNetErr into a POPUP_ERROR notification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;
using TORLATIA.Lang;

public class RankingPopup : DefaultPopup, NetListener
{
    
    PopupListener listener;
    public GridLayoutGroup gridLayout;
    public Text myRank;
    public Text myScore;
    public Text myName;
    public Image myCharacter;
    public Text rankDate;
    string myUserKey;
    AssetBundle galBundle;

    RankerData<Template> myRankData;
    RankerData<Template>[] rankList;
    int rankCnt;

    string date;

    /// <summary>
    /// Handoff flags. The network callbacks only set them, and Update clears each one before acting
    /// on it, so each response or error is handled once per frame check.
    /// </summary>
    bool compRankList;
    bool isNetErr;
    
    public void SetRanking(PopupListener l)
    {
        listener = l;
        galBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GALLERY);
    }

    public override void Raise()
    {
        listener.Notify(-1, null, null);
        GetRankingList();
    }
    
    void GetRankingList()
    {
        netMgr.Req_RankingList(this);
    }




    void Update()
    {
        if (compRankList)
        {
            compRankList = false;
            SetRankingInfo();
            SetRankingList();
        }
        if (isNetErr)
        {
            isNetErr = false;
            listener.Notify(Constants.POPUP_ERROR, null, null);

        }
    }




    void SetRankingInfo()
    {
        myRank.text = myRankData.GetRank();
        myScore.text = myRankData.GetScore();
        myName.text = myRankData.GetName();
        // A "DEFAULT" code maps to the sprite "CharacterGallery_LEBAO_DEFAULT", and any other code
        // such as "X" maps to "CharacterGallery_X". The same mapping is used for every row in
        // SetRankingList.
        string code = (myRankData.GetCharacterCode() == "DEFAULT") ? "LEBAO_DEFAULT" : myRankData.GetCharacterCode();
        myCharacter.sprite = galBundle.LoadAsset("CharacterGallery_" + code, typeof(Sprite)) as Sprite;
        rankDate.text = date;

    }
    void SetRankingList()
    {
        // Removes the rows from any earlier fill so that a repeated response does not stack a
        // second set of rows in the grid.
        DeleteRankingList();
        GameObject rankPrefab = Resources.Load("Ranker", typeof(GameObject)) as GameObject;
        int seq = 0;
            
        for (int i = 0; i < rankList.Length; i++)
        {
            RankerData<Template> data = rankList[i];
            seq++;
            GameObject ranker = Instantiate(rankPrefab) as GameObject;
            // The "Ranker_" prefix is what DeleteRankingList matches when it clears old rows.
            ranker.name = "Ranker_" + i;
            ranker.transform.SetParent(gridLayout.transform);
            ranker.transform.localScale = new Vector3(1, 1, 1);
            // Each child of the row is matched by name, and its Text or Image is set from the
            // entry. Children with other names are left as they are in the prefab.
            Transform[] trans = ranker.GetComponentsInChildren<Transform>();
            for (int j = 0; j < trans.Length; j++)
            {
                if (trans[j].name == "Rank")
                {
                    trans[j].gameObject.GetComponent<Text>().text = data.GetRank();
                }
                else if (trans[j].name == "MyRank")
                {
                    // The marker is active only on the row whose user key equals the caller's own
                    // key from the first result array.
                    trans[j].gameObject.SetActive(data.GetUserKey().Equals(myUserKey));
                }
                else if (trans[j].name == ASSET_BUNDLE_CHARACTER)
                {
                    string code = (data.GetCharacterCode() == "DEFAULT") ? "LEBAO_DEFAULT" : data.GetCharacterCode();
                    trans[j].gameObject.GetComponent<Image>().sprite = galBundle.LoadAsset("CharacterGallery_" + code, typeof(Sprite)) as Sprite;
                }
                else if (trans[j].name == "Name")
                {
                    trans[j].gameObject.GetComponent<Text>().text = data.GetName();
                }
                else if (trans[j].name == "Score")
                {
                    trans[j].gameObject.GetComponent<Text>().text = data.GetScore();
                }
            }
        }
        // The grid is sized for at least five rows. For example, with cellSize.y 100 and spacing.y
        // 20, rankCnt 8 gives 8*100+7*20 = 940, while rankCnt 3 is treated as 5 and gives
        // 5*100+4*20 = 580. The width is fixed at 533.
        int num = (rankCnt < 5) ? 5 : rankCnt;
        float height = num * gridLayout.cellSize.y + (num - 1) * gridLayout.spacing.y;
        gridLayout.GetComponent<RectTransform>().sizeDelta = new Vector2(533f, height);
        if (num > 5)
        {
            // With more than five rows the grid is moved by (5 - num) * 60 on y, so eight rows
            // give -180.
            gridLayout.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (5 - num) * 60f);
        }
        

    }


    /// <summary>
    /// Scans the whole popup hierarchy, not just the grid, and destroys every object whose name
    /// starts with "Ranker_". Unity defers Destroy to the end of the frame, so rows created in the
    /// same call are not affected because the scan happens before they exist.
    /// </summary>
    void DeleteRankingList()
    {
        Transform[] trans = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trans.Length; i++)
        {

            if (trans[i].name.StartsWith("Ranker_"))
            {
                Destroy(trans[i].gameObject);
            }
        }
    }

    public void CloseRankingPopup()
    {
        listener.Notify(Constants.POPUP_CLOSE, null, null);
    }


    /// <summary>
    /// Result 0 is an array whose first object is the caller's own entry, and result 1 is the array
    /// of ranked entries. Only REQ_FRIEND_RANKINGLIST is handled, and other types are ignored.
    /// </summary>
    public void NetComp(int type, Json data)
    {
        switch (type)
        {

            case PROTOCOL.REQ_FRIEND_RANKINGLIST:
                JsonArray root1 = netMgr.getResult(data, 0) as JsonArray;
                JsonObject myData = root1.Get(0) as JsonObject;
                myUserKey = myData.GetString("userKey");
                string id = myData.GetString("userId");
                string chrScore = myData.GetString("chrScore");
                string rankScore = myData.GetString("rankScore");
                string rank = myData.GetString("ranking");

                myRankData = new RankerData<Template>();
                myRankData.SetRankerData(myUserKey, id, chrScore, rankScore, rank);
                date = myData.GetString("rankDate");

                // DateTime.ParseExact throws FormatException unless rankDate has exactly the
                // 14-digit yyyyMMddHHmmss form. The value is then rewritten in the
                // yyyy.MM.dd.HH:mm display form used by SetRankingInfo.
                DateTime dt = DateTime.ParseExact(date, "yyyyMMddHHmmss", null);
                date = string.Format("{0:yyyy.MM.dd.HH:mm}", dt);

                JsonArray root2 = netMgr.getResult(data, 1) as JsonArray;

                // rankCnt also sets the grid height in SetRankingList, so it must match the length
                // of rankList.
                rankCnt = root2.Size();
                rankList = new RankerData<Template>[rankCnt];
                for (int i = 0; i < root2.Size(); i++)
                {
                    JsonObject rankData = root2.Get(i) as JsonObject;
                    string rkUserKey = rankData.GetString("userKey");
                    string rkUserId = rankData.GetString("userId");
                    string rkChrScore = rankData.GetString("chrScore");
                    string rkRankScore = rankData.GetString("rankScore");
                    string rkRank = rankData.GetString("ranking");

                    RankerData<Template> rankerData = new RankerData<Template>();
                    rankerData.SetRankerData(rkUserKey, rkUserId, rkChrScore, rkRankScore, rkRank);
                    
                    rankList[i] = rankerData;
                }
                // Set only after all entries are parsed, so Update never fills the UI from a
                // partly built list.
                compRankList = true;
                break;
        }
    }

    public void OnNetError(int type)
    {
        switch (type)
        {
            // Only errors for the ranking request raise the flag. Errors for other protocol types
            // are ignored here.
            case PROTOCOL.REQ_FRIEND_RANKINGLIST:
                isNetErr = true;
                break;
        }
    }
}
