/*
 * Turns one combined server response into the player's in-memory state held by the UserPreference
 * singleton. SetPersonalData splits the response by result index and hands each slice to a Set
 * method. Each of those methods casts its slice to a JSON array or object, builds typed data
 * objects and stores them on UserPreference. The user and netMgr fields are shared between
 * methods, so CompLastStageUpdt and SetMystage depend on an earlier call having assigned them.
 * Catalog tables read from UserPreference (characters, shop items, stages) must already hold every
 * code the response refers to.
 */
using UnityEngine;
using System.Collections;
using TORLATIA.Net.JsonBase;
using System;

public class PersonalData : Singleton<PersonalData> {
	UserPreference user;
	NetManager netMgr;
	/// <summary>
	/// Shop item table fetched from UserPreference in SetMyItem, updated in place and then handed
	/// back.
	/// </summary>
	Hashtable ShopItemTbl;
	EventData<Template>[] events;

	public PersonalData ()
	{
	}

   /// <summary>
   /// Result indices are not consumed in numeric order: SetEvent reads slice 8, SetCashProdReward
   /// reads 9 and SetNewTag reads 7. The index passed to each call decides its data, not the call's
   /// position. The top-level dateTime string is the server time that SetMyItem measures expiry
   /// against.
   /// </summary>
   public void SetPersonalData(Json j)
   {
        Debug.Log("SetPersonalData Loading!!!!!!!!");

    	netMgr = Singleton<NetManager>.Instance;

	    SetMyInven(netMgr.getResult(j,0));
        Debug.Log(1);
        SetCashProduct(netMgr.getResult(j, 1));
        Debug.Log(2);
        SetSaleProduct(netMgr.getResult(j, 2));
        Debug.Log(3);
        SetMyItem(((JsonObject)j).GetString("dateTime"), netMgr.getResult(j, 3));
        Debug.Log(4);
        SetUserInfo(netMgr.getResult(j, 4));
        Debug.Log(5);
        SetStage(netMgr.getResult(j,5), netMgr.getResult(j,6));
        Debug.Log(6);
        SetEvent(netMgr.getResult(j,8));
        Debug.Log(7);
        SetCashProdReward(netMgr.getResult(j,9)); 
        Debug.Log(8);
        SetNewTag(netMgr.getResult(j,7));     
        Debug.Log(9);
        SetMission(netMgr.getResult(j, 10), netMgr.getResult(j, 11));
   }

   /// <summary>
   /// Attaches each friend named in userList to the stage that friend last reached, using
   /// STAGE_01_01 when lastStage is missing. Each name must be a key in result slice 0, and each
   /// stage code must be in the table built by SetStage.
   /// </summary>
   public void SetStageFriendList(Json j)
   {
   		JsonArray ja = (JsonArray)(((JsonObject)j).Get("userList"));
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;
		Hashtable stageInfo = user.GetStageTable();

        Debug.Log("PersonalData SetStageFriendList called");
        Debug.Log(j.ToJsonStringPretty());

        JsonObject result = (JsonObject)(netMgr.getResult(j, 0));
        for (int i = 0; i < ja.Size(); i++) {
            JsonObject sameStgFriend = (JsonObject)(result.Get(ja.GetString(i)));
            string friendQr = ja.GetString(i);
            JsonObject tmp = (JsonObject)(sameStgFriend.Get("eachUserGameSelt"));
            string userId = tmp.GetString("userId");
            string score = tmp.GetString("chrScore");
            string lastStage = tmp.GetString("lastStage") != null ? tmp.GetString("lastStage") : "STAGE_01_01";
            StageData<Template> str_data = (StageData<Template>)stageInfo[lastStage];
            str_data.SetChallengeFriend(friendQr, userId, score);
        }
        
   }
	/// <summary>
	/// For BUILDING entries with a positive amount, the ability is read from UserPreference's table
	/// at row star grade minus one and index amount minus one. For example, star grade 3 and amount
	/// 2 read row 2, index 1. An amount of zero falls back to the character's original ability, and
	/// other entry types are skipped.
	/// </summary>
	public void SetMyInven(Json j)
	{
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;
        Debug.Log("PersonalData SetMyInven CALLED");

        Debug.Log(j.ToJsonStringPretty());
        Hashtable info = user.GetCharacterTbl();
        Debug.Log("Charactert TABEL COUNT : "+info.Count);
        string charCode = null;
        int num = 0;

        // Sized by the character table, which bounds the captured count. Only positive-amount
        // codes are kept, then copied into an exact-length array for SetPosCharacter.
        string[] captured = new string[info.Count];
        JsonArray detail = (JsonArray)j;

        for (int i=0; i<detail.Size(); i++)
        {
            JsonObject cha = (JsonObject)(detail.Get(i));
			string type = cha.GetString("customType");

			switch(type) {
				case "BUILDING":			
					charCode = cha.GetString("code");
					CharacterData<Template> data = (CharacterData<Template>)info[charCode];
					int amount = cha.GetInt("amount");

					data.SetPersonalInfo(true, amount, amount > 0 ? user.GetCharacterAbility(data.GetStarGrade()-1)[amount-1] : data.GetOrigScoreAbility());
                    if (cha.GetInt("amount") > 0 ) {
                        captured[num++] = charCode;
                    }

					break;
			}
        }

        string[] to_pos = new string[num];
        for (int i = 0; i < num; i++) {
            to_pos[i] = captured[i];
        }

        user.SetPosCharacter(to_pos);
	}

	/// <summary>
	/// Products whose prodCode starts with "emerald_" are keyed "1", "2" and so on, in response
	/// order. Any other product becomes the package product; if several exist the last one wins,
	/// and if none exists the package is null.
	/// </summary>
	private void SetCashProduct(Json j)
	{
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;

        Debug.Log(j.ToJsonStringPretty());
		Hashtable cashProduct = new Hashtable();
        CashProductData<Template> pack = null;

        JsonArray ja = (JsonArray)j;
        int index = 1;
        for (int i = 0; i < ja.Size();i++)
        {
            JsonObject jo = (JsonObject)(ja.Get(i));
   
			CashProductData<Template> cashPro = new CashProductData<Template>();
			string name = jo.GetString("name");
			string prod = jo.GetString("prodCode");
			int price = jo.GetInt("chargeAmount");
			int emerald = jo.GetInt("amount");

            cashPro.SetCashInfo(name, prod, price, emerald);

			if (prod.StartsWith("emerald_")) { cashProduct[index.ToString() + string.Empty] = cashPro; index++; }
            else{ pack = cashPro; }
        }
		
		user.SetCashProductTable(cashProduct);
		user.SetPackageProduct(pack);
        
        if (pack != null) Debug.Log(Singleton<UserPreference>.Instance.GetPackageProduct().GetPrice());
	}

	/// <summary>
	/// Keeps type 3 offers whose code starts with COIN and are paid in EMERALD, and type 4 offers
	/// whose code starts with HEART, keyed by code. Every other entry is dropped, and a repeated
	/// code overwrites the earlier entry.
	/// </summary>
	private void SetSaleProduct(Json j)
	{
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;

        Debug.Log("PersonalData SetSaleProduct CALLED");
        
        Debug.Log(j.ToJsonStringPretty());
		Hashtable saleTable = new Hashtable();

		JsonArray ja = (JsonArray)j;
        for (int i=0; i<ja.Size(); i++)
        {
            JsonObject jo = (JsonObject)(ja.Get(i));
            SaleProductData<Template> product = new SaleProductData<Template>();

			switch (jo.GetInt("type"))
			{
				case 1:
					break;
					
				case 3:
					if (jo.GetString("code").StartsWith("COIN") && jo.GetString("payCode").Equals("EMERALD")) {	
						product.SetProductInfo(3, jo.GetString("code"), jo.GetString("payCode"), jo.GetInt("payAmount"), jo.GetInt("amount"));
						saleTable[jo.GetString("code")] = product;
					}
					break;
				case 4:
					if (jo.GetString("code").StartsWith("HEART")) {	
						product.SetProductInfo(4, jo.GetString("code"), jo.GetString("payCode"), jo.GetInt("payAmount"), jo.GetInt("amount"));
						saleTable[jo.GetString("code")] = product;
					}
					break;
			}

        }

		user.SetSaleProductTable(saleTable);
	}

	public void SetMyItem(string time, Json j)
	{
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;
        
        Debug.Log(j.ToJsonStringPretty());
		ShopItemTbl = user.GetShopItemTable();
		JsonArray item = (JsonArray)j;
		int index = 0;

		Hashtable indexTable = new Hashtable();
		string[] itemIndex = new string[1000];
        int indexNum = 0;

		for (int i = 0; i<item.Size(); i++)
		{
			JsonObject shopItem = (JsonObject)item.Get(i);
			string code = shopItem.GetString("code");
			string cusType = shopItem.GetString("customType");

			// BASIC entries set the coin, emerald and heart balances together with their recKey.
			// The heart entry also stores the time left until its dateEnd, measured from the
			// server time. SKILL and ITEM share one branch, while ETC and unknown types are
			// ignored.
			switch(cusType)
			{
                case "BASIC":
                switch(code)
                {
                    case "COIN":
                        user.SetCoin(shopItem.GetInt("amount"), shopItem.GetInt("recKey"));
                        break;
                    case "EMERALD":
                        user.SetEmerald(shopItem.GetInt("amount"), shopItem.GetInt("recKey"));
                        break;
                    case "HEART":
                        user.SetHeart(shopItem.GetInt("amount"), shopItem.GetInt("recKey"));
                        float duration = TimeUtil.GetRemainTime(time, shopItem.GetString("dateEnd"));
                        user.SetHeartRemainTime(duration);
                        break;
                }
                break;

        		case "SKILL":				
				case "ITEM":
				switch(code)
				{
				case "HEART_INFINITE":
					double leftTime = TimeUtil.GetRecordTime(time, shopItem.GetString("dateEnd"));
					// A negative left time means the infinite-heart period ended before the server
					// time, so the flag goes off. The left time is stored either way.
					if (leftTime < 0) {
						//expired
						user.SetHeartInfinite(false);
					} else {
						//available
						user.SetHeartInfinite(true);
					}
					user.SetHeartInfiniteRemainTime(leftTime);
					break;
				default:
					// Any other code must already exist in the shop item table. The shared object
					// is updated, with negative amounts clamped to zero.
					ShopItemData<Template> itemData = (ShopItemData<Template>)ShopItemTbl[code];
                    int amount = shopItem.GetInt("amount");
                    if (amount < 0) {
                        amount = 0;
                    }
					itemData.SetPersonalInfo(shopItem.GetInt("type"), shopItem.GetInt("recKey"), amount, shopItem.GetInt("lev"));
					break;
				}
                break;

                case "ETC":
				break;
			}
		}		
		user.SetShopItem(ShopItemTbl);
	}

    public void SetUserInfo(Json j)
    {
        user = Singleton<UserPreference>.Instance;
        netMgr = Singleton<NetManager>.Instance;
        
        Debug.Log(j.ToJsonStringPretty());
        
        Debug.Log(j.ToJsonStringPretty());

        JsonObject jo = (JsonObject)j;

        string lastStage = string.Empty;
        lastStage = jo.GetString("lastStage");
        Debug.Log(" SetUserInfo : "+lastStage);

        // The world and stage numbers come from fixed offsets in the code. For example,
        // STAGE_02_05 gives world 2 and stage 5, so (2-1)*15 + (5-1) = 19, a zero-based position
        // that counts 15 stages per world.
        if (jo.GetString("lastStage") != null) {
            Debug.Log(jo.GetString("lastStage"));
            user.SetLastStage(jo.GetString("lastStage"));
            int worldIdx = int.Parse(lastStage.Substring(6, 2));
            int stageIdx = int.Parse(lastStage.Substring(9, 2));

            user.SetStage((worldIdx-1)*15 + (stageIdx-1));
        }
        else { 
            user.SetLastStage(string.Empty);
        }

        string char_code = jo.GetString("chrScore");
        // A chrScore of DEFAULT maps to LEBAO_DEFAULT; any other value is used as the character
        // code unchanged.
        if (char_code == "DEFAULT") { char_code = "LEBAO_DEFAULT"; }

        user.SetSelectCharacter(char_code); 
        Debug.Log("chrScore : "+char_code);
    }

	/// <summary>
	/// Works in two passes. The first creates a StageData for every catalog entry in j and records
	/// the codes in response order. The second applies the player's state, reward state, score and
	/// grade from myStage, so each of those codes must exist in j. The grades are summed as the
	/// total star count.
	/// </summary>
	public void SetStage(Json j, Json myStage)
	{
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;

        Debug.Log(j.ToJsonStringPretty());

        Debug.Log("PersonalData SetStage CALLED");
        Debug.Log(j.ToJsonStringPretty());
        Debug.Log(myStage.ToJsonStringPretty());

		Hashtable stageTable = new Hashtable();
        int totalStar = 0;

        JsonArray ja = (JsonArray)j;
        JsonArray myJa = (JsonArray)myStage;

        string[] order = new string[ja.Size()];
        int orderidx = 0;
        
        for (int i=0; i<ja.Size(); i++)
        {
            StageData<Template> stage = new StageData<Template>();

            JsonObject jo = (JsonObject)(ja.Get(i));

            stage.SetStageInfo(jo.GetInt("idx"), jo.GetString("code"), jo.GetString("name"), jo.GetString("customType"));
            stageTable[jo.GetString("code")] = stage;
            order[orderidx] = jo.GetString("code"); orderidx++;
        }
        
        for (int i=0; i<myJa.Size(); i++)
        {
            JsonObject jo = (JsonObject)(myJa.Get(i));

            StageData<Template> stage = (StageData<Template>)stageTable[jo.GetString("code")];
            stage.SetMyStageInfo(jo.GetInt("state"), jo.GetInt("rewardState"), jo.GetInt("score"), jo.GetInt("grade"));
            totalStar += jo.GetInt("grade");
        }

        SetScore(myStage);

        user.SetStageCode(order);
		user.SetStageTable(stageTable);
        user.SetTotalStar(totalStar);
	}

    /// <summary>
    /// Total score is the plain sum of every entry's score; for example, 1200 and 800 give 2000.
    /// </summary>
    public void SetScore(Json stage) {
        user = Singleton<UserPreference>.Instance;

        JsonArray ja = (JsonArray)stage;
        
        Debug.Log(stage);

        int fullScore = 0;
        for (int i=0; i<ja.Size(); i++)
        {
            JsonObject stg = (JsonObject)ja.Get(i);
            fullScore += stg.GetInt("score");
        }

        user.SetScore(fullScore);
    }
	
	/// <summary>
	/// Type 0 marks a popup. Each recKey is also kept in a parallel array in the same order as the
	/// events.
	/// </summary>
	private void SetEvent(Json j)
	{
		Debug.Log("SetEvent");
        Debug.Log(j.ToJsonStringPretty());
        
        Debug.Log(j.ToJsonStringPretty());
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;
        Debug.Log("PersonalData SetEvent Called!");

		JsonArray ja = (JsonArray)j;

		events = new EventData<Template>[ja.Size()];

		string[] reckeys = new string[ja.Size()];
        
        for (int i=0; i<events.Length; i++)
        {
			JsonObject jo = (JsonObject)(ja.Get(i));

			bool isPopup = (jo.GetInt("type") == 0);
			string url = jo.GetString("url");
			string contents = jo.GetString("notiContents");
			string reckey = jo.GetString("recKey");

			reckeys[i] = reckey;

			EventData<Template> eventdata = new EventData<Template>();
			eventdata.SetEventData(isPopup, url, "event", reckey);
			events[i] = eventdata;
        }

		user.SetEventReckey(reckeys);
		user.SetEventTable(events);	
	}

	/// <summary>
	/// Rewards are keyed by integer position (0, 1, 2…) rather than by code.
	/// </summary>
	private void SetCashProdReward(Json res) 
	{
		user = Singleton<UserPreference>.Instance;
		netMgr = Singleton<NetManager>.Instance;
        
        Debug.Log(res.ToJsonStringPretty());

		Hashtable rewards = new Hashtable();

		JsonArray ja = (JsonArray)res;
		for (int i = 0; i < ja.Size(); i++) {
			JsonObject rwd = (JsonObject)(ja.Get(i));

			string rewardCode = rwd.GetString("rewardCode");
			string code = rwd.GetString("code");
			int amount = rwd.GetInt("amount");

			CashProdRewardData<Template> cashRwd = new CashProdRewardData<Template>();
			cashRwd.SetCashProdRwd(rewardCode, code, amount);

			rewards[i] = cashRwd;
		}

		user.SetCashProductRewardTable(rewards);
	}

    /// <summary>
    /// Only the first entry decides the flag, where state 0 means new mail. An empty array means no
    /// new mail.
    /// </summary>
    private void SetNewTag(Json res)
    {
        user = Singleton<UserPreference>.Instance;
        netMgr = Singleton<NetManager>.Instance;

        JsonArray ja = (JsonArray)res;

        Debug.Log(res.ToJsonStringPretty());
        Debug.Log("PersonalData SetNewTag called : " + ja.Size());

        bool isNewMail = false;
        if (ja.Size() > 0) {
            isNewMail = ((JsonObject)ja.Get(0)).GetInt("state") == 0;
        }

        user.SetNewMail(isNewMail);
        Debug.Log("Mail : " + isNewMail);
    }

    /// <summary>
    /// Only codes starting with MAP_CLEAR become missions. Progress marks a mission completed when
    /// currentValue is above zero and rewarded when rewardState is above zero; codes outside the
    /// set are skipped.
    /// </summary>
    private void SetMission(Json res1, Json res2) {
		Hashtable mSet = new Hashtable();
		JsonArray ja = (JsonArray)res1;
        
        Debug.Log(res1.ToJsonStringPretty());
        Debug.Log(res2.ToJsonStringPretty());

		for (int i = 0; i < ja.Size(); i++) {
			JsonObject data = (JsonObject)ja.Get(i);
			string code = data.GetString("code");

			if (code.StartsWith("MAP_CLEAR")) {
				MissionData<Template> mData = new MissionData<Template>();
				mData.SetCode(code);

				mSet[code] = mData;	
            }
		}

        // A malformed res2 is only logged, and the mission table is still stored, possibly without
        // progress.
        try
        {
		    ja = (JsonArray)res2;
		    for (int i = 0; i < ja.Size(); i++) {
		    	JsonObject data = (JsonObject)ja.Get(i);
		    	string code = data.GetString("code");
		    	bool completed = data.GetInt("currentValue") > 0;
		    	bool rewarded = data.GetInt("rewardState") > 0;

                if (mSet.Contains(code)) {
		    	    ((MissionData<Template>)mSet[code]).SetMissionInfo(completed, rewarded);
                }
		    }
        } catch(Exception e) {
            Debug.Log(e.ToString());
        }

        user.SetMissionTable(mSet);
    }

    /// <summary>
    /// Slice 0 resets the first stage through SetMystage, and slice 2 re-reads the character
    /// inventory.
    /// </summary>
    public void CompLastStageUpdt(Json res) {
        SetMystage(netMgr.getResult(res, 0));
        SetMyInven(netMgr.getResult(res, 2));
    }

	/// <summary>
	/// Sets STAGE_01_01's state, reward state, score and grade to zero.
	/// </summary>
	private void SetMystage(Json myStage)
	{
        Debug.Log("PersonalData SetMystage called!!");

		Hashtable stageTable = user.GetStageTable();

        StageData<Template> data = (StageData<Template>)stageTable["STAGE_01_01"];
        data.SetMyStageInfo(0, 0, 0, 0);

        Debug.Log("PersonalData SetMystage called end!!");
	}
}
