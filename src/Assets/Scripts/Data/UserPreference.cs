/*
 * Stores the player's session state in a class derived from Singleton<UserPreference>, covering
 * login and account flags, currencies, item counts, tables the server sends, and UI flags. Most
 * members are setter and getter pairs that store and return exactly what they are given, so arrays
 * and Hashtables are shared with the caller rather than copied. A few members add logic.
 * Currencies are clamped when written, and the character and shop lookups cast Hashtable entries
 * and fall back when that fails. User settings are read lazily from LocalDataManager on first use.
 * Only UserSettings with write set to true sends anything to LocalDataManager; every other value
 * lives only in memory.
 */
using UnityEngine;
using System.Collections;

public class UserPreference : Singleton<UserPreference>
{
	private string userKey = string.Empty;
	private bool isChangeAccount;
	
	public void ChangeAccount(bool b)
	{
		isChangeAccount = b;
	}
	public bool IsChangeAccount()
	{
		return isChangeAccount;
	}
	
	public void SetRecKey(string str)
	{
		userKey = str;
	}
	public string GetRecKey()
	{
		return userKey;
	}
	/// <summary>
	/// These three fields change only through SetEventCode and EventReward further down. existEvent
	/// starts false and becomes true on the first non-empty code.
	/// </summary>
	bool rewardEvent;
	bool existEvent;
	string eventCode;
	
	/// <summary>
	/// isGuest is also read by ExistEvent, so a guest session never reports an event, whatever code
	/// was stored.
	/// </summary>
	bool isGuest;
	bool isNotKakaoTalk;
	bool isBeta;
	
	public void SetBeta()
	{
		isBeta = true;
	}
	public bool IsBeta()
	{
		return isBeta;
	}
	public void GuestLogin()
	{
		isGuest = true;
	}
	public void GuestLogout()
	{
		isGuest = false;
	}
	public bool IsGuest()
	{
		return isGuest;
	}
	
	public void KakaoTalkLinkInit()
	{
		isNotKakaoTalk = false;
	}
	public void KakaoTalkLinkFail()
	{
		isNotKakaoTalk = true;
	}
	public bool IsNotKakaoTalk()
	{
		return isNotKakaoTalk;
	}

	bool isTest;
	public void SetTest(bool b)
	{
		isTest = b;
	}
	public bool IsTest()
	{
		return isTest;
	}
	
	string leNick = string.Empty;
	string leUserId = string.Empty;
	string channelId = string.Empty;
	
	public void SetLeNickName(string nick)
	{
		leNick = nick;
	}
	public void SetLeUserId(string id)
	{
		leUserId = id;
	}
	public string GetLeNick()
	{
		return leNick;
	}
	public string GetLeUserId()
	{
		return leUserId;
	}
	
	public void SetLeChannelId(string cid)
	{
		channelId = cid;
	}
	public string GetLeChannelId()
	{
		return channelId;
	}
	
	string name;
	string character;
	int stage;
	int map;
	int mapIndex;
	
	int charTicket;
	int totalStar;
	int playItem1;	//boost
	int playItem2;	//point
	int playItem3;	//time
	int playItem4;	//exp
	int playItem5;	//boost*5
	int playItem6;	//relay
	int playItem7;	//crazy
	int playItem8;	//hp
	int playItem1Reckey;	//boost
	int playItem2Reckey;	//point
	int playItem3Reckey;	//time
	int playItem4Reckey;	//exp
	int playItem5Reckey;	//boost*5
	int playItem6Reckey;	//relay
	int playItem7Reckey;	//crazy
	int playItem8Reckey;	//hp
	
	public void SetName(string n)
	{
		name = n;
	}
	public void SetCharacter(string c)
	{
		character = c;
	}
	public void SetStage(int s)
	{
		stage = s;
	}
	public void SetMap(int m)
	{
		map = m;
	}
	public void SetMapIndex(int i)
	{
		mapIndex = i;
	}
	string lastStage = string.Empty;
	public void SetLastStage(string ls)
	{
		lastStage = ls;
	}
	
	public string GetName()
	{
		return name;
	}
	public string GetCharacter()
	{
		return character;
	}
	public int GetStage()
	{
		return stage;
	}
	public int GetMap()
	{
		return map;
	}
	public int GetMapIndex()
	{
		return mapIndex;
	}
	public string GetLastStage()
	{
		return lastStage;
	}

	int coin;
	int coinRecKey;
	int emerald;
	int emeraldRecKey;
	int heart;
	int heartRecKey;
	/// <summary>
	/// Clamps coin to the range 0 to 999999 before storing it. For example, SetCoin(1200000, 7)
	/// stores 999999 and SetCoin(-5, 7) stores 0, and the rec key 7 is kept unchanged in both
	/// cases.
	/// </summary>
	public void SetCoin(int g, int r)
	{
		if(g > 999999)
			g = 999999;
		
		if(g < 0)
			g = 0;
		
		coin = g;
		coinRecKey = r;
	}
	/// <summary>
	/// Uses the same 0 to 999999 bounds as SetCoin. The rec key is stored as given.
	/// </summary>
	public void SetEmerald(int c, int r)
	{
		if(c > 999999)
			c = 999999;
		
		if(c < 0)
			c = 0;
		
		emerald = c;
		emeraldRecKey = r;
	}
	/// <summary>
	/// Hearts only have a lower bound. SetHeart(-3, r) stores 0, but any large count is stored
	/// unchanged because there is no upper cap.
	/// </summary>
	public void SetHeart(int t, int r)
	{
		if(t < 0)
			t = 0;
		
		heart = t;
		heartRecKey = r;
	}
	/// <summary>
	/// Character tickets are floored at 0 and have no upper cap, the same as hearts.
	/// </summary>
	public void SetCharTicket(int t)
	{
		if(t < 0)
			t = 0;
		
		charTicket = t;
	}
	public void SetTotalStar(int t)
	{
		totalStar = t;
	}
	public void SetPlayItem1(int i)
	{
		playItem1 = i;
	}
	public void SetPlayItem2(int i)
	{
		playItem2 = i;
	}
	public void SetPlayItem3(int i)
	{
		playItem3 = i;
	}
	public void SetPlayItem4(int i)
	{
		playItem4 = i;
	}
	public void SetPlayItem5(int i)
	{
		playItem5 = i;
	}
	public void SetPlayItem6(int i)
	{
		playItem6 = i;
	}
	public void SetPlayItem7(int i)
	{
		playItem7 = i;
	}
	public void SetPlayItem8(int i)
	{
		playItem8 = i;
	}
	
	public int GetCoin()
	{
		return coin;
	}
	public int GetCoinRecKey()
	{
		return coinRecKey;
	}
	public int GetEmerald()
	{
		return emerald;
	}
	public int GetEmeraldRecKey()
	{
		return emeraldRecKey;
	}
	public int GetHeart()
	{
		return heart;
	}
	public int GetHeartRecKey()
	{
		return heartRecKey;
	}
	public int GetCharTicket()
	{
		return charTicket;
	}
	public int GetTotalStar()
	{
		return totalStar;
	}
	public int GetPlayItem1()
	{
		return playItem1;
	}
	public int GetPlayItem2()
	{
		return playItem2;
	}
	public int GetPlayItem3()
	{
		return playItem3;
	}
	public int GetPlayItem4()
	{
		return playItem4;
	}
	public int GetPlayItem5()
	{
		return playItem5;
	}
	public int GetPlayItem6()
	{
		return playItem6;
	}
	public int GetPlayItem7()
	{
		return playItem7;
	}
	public int GetPlayItem8()
	{
		return playItem8;
	}
	
	float remainTime;
	public void SetHeartRemainTime(float t)
	{
		remainTime = t;
	}
	
	public float GetHeartRemainTime()
	{
		return remainTime;
	}
	
	bool isHeartEvent;
	public void SetHeartEvent(bool t)
	{
		isHeartEvent = t;
	}
	
	public bool GetHeartEvent()
	{
		return isHeartEvent;
	}
	
	double eventRemainTime;
	public void SetHeartEventRemainTime(double t)
	{
		eventRemainTime = t;
	}
	
	public double GetHeartEventRemainTime()
	{
		return eventRemainTime;
	}
	
	bool isHeartInfinite;
	public void SetHeartInfinite(bool t)
	{
		isHeartInfinite = t;
	}
	public bool GetHeartInfinite()
	{
		return isHeartInfinite;
	}
	
	double heartInfiniteRemainTime;
	public void SetHeartInfiniteRemainTime(double t)
	{
		heartInfiniteRemainTime = t;
	}
	public double GetHeartInfiniteRemainTime()
	{
		return heartInfiniteRemainTime;
	}
	
	/// <summary>
	/// The code array and the character table are set separately. Nothing here checks that every
	/// code in the array has an entry in the table.
	/// </summary>
	string[] characterCode;
	System.Collections.Hashtable characterTable;
	public void SetCharacterCode(string[] p)
	{
		characterCode = p;
	} 
	/// <summary>
	/// Indexes the array directly. An out-of-range i throws IndexOutOfRangeException, and calling
	/// this before SetCharacterCode throws NullReferenceException.
	/// </summary>
	public string GetCharacterCode(int i)
	{
		return characterCode[i];
	}
	public string[] GetAllCharacter()
	{
		return characterCode;
	}
	public void SetCharacterTable(System.Collections.Hashtable tbl)
	{
		characterTable = tbl;
	}
	
	public System.Collections.Hashtable GetCharacterTbl()
	{
		return characterTable;
	}
	
	string[] possessionCharacter;
	public void SetPosCharacter(string[] p)
	{
		possessionCharacter = p;
	} 
	
	public string[] GetPosCharacter()
	{
		return possessionCharacter;
	}
	
	System.Collections.Hashtable characterScoreAbility;
	public void SetCharacterAbility(System.Collections.Hashtable tbl)
	{
		characterScoreAbility = tbl;
	}
	/// <summary>
	/// The Hashtable lookup compares keys with Equals, so the table must use boxed int keys to
	/// match idx. A missing idx returns null, because casting null to float[] succeeds. An entry of
	/// any other type throws InvalidCastException.
	/// </summary>
	public float[] GetCharacterAbility(int idx)
	{
		return ((float[])characterScoreAbility[idx]);
	}
	
	string selectCharCode;
	public void SetSelectCharacter(string code)
	{
		selectCharCode = code;
	}
	
	public string GetSelectCharacter()
	{
		return selectCharCode;
	}
	/// <summary>
	/// Returns null in three cases. A missing code returns null because the null entry casts
	/// cleanly. A null selectCharCode or an unset table throws inside the try block, and the catch
	/// turns that into null.
	/// </summary>
	public CharacterData<Template> GetSelectCharacterData()
	{
		try {
			return (CharacterData<Template>)characterTable[selectCharCode];
		} catch(System.Exception e) {
			return null;
		}
	}
	
	GameObject characterAnim;
	public void SetCharacterAnim(GameObject c)
	{
		characterAnim = c;
	}
	public GameObject GetCharacterAnim()
	{
		return characterAnim;
	}
	
	AssetBundle characterBundle;
	public void SetCharacterBundle(AssetBundle charBundle)
	{
		characterBundle = charBundle;
	}
	public AssetBundle GetCharacterBundle()
	{
		return characterBundle;
	}
	
	int friendCnt;
	
	System.Collections.Hashtable showoffTbl;
	public void SetShowoffTable(System.Collections.Hashtable tbl)
	{
		showoffTbl = tbl;
	}
	public System.Collections.Hashtable GetShowoffTable()
	{
		return showoffTbl;
	}
	/// <summary>
	/// Empties the same Hashtable object that was passed to SetShowoffTable, so every other holder
	/// of that reference sees it emptied. This throws if no table was ever set.
	/// </summary>
	public void ClearShowTable()
	{
		showoffTbl.Clear();
	}
	
	System.Collections.Hashtable mapTable;
	public void SetMapTable(System.Collections.Hashtable tbl)
	{
		mapTable = tbl;
	}
	public System.Collections.Hashtable GetMapTable()
	{
		return mapTable;
	}
	
	System.Collections.Hashtable roulRewardTable;
	public void SetRoulRewardTable(System.Collections.Hashtable tbl)
	{
		roulRewardTable = tbl;
	}
	public System.Collections.Hashtable GetRoulRewardTable()
	{
		return roulRewardTable;
	}
	
	System.Collections.Hashtable qpassTable;
	public void SetQpassTable(System.Collections.Hashtable tbl)
	{
		qpassTable = tbl;
	}
	public System.Collections.Hashtable GetQpassTable()
	{
		return qpassTable;
	}
	
	System.Collections.Hashtable friendTable;
	public void SetFriendTable(System.Collections.Hashtable tbl)
	{
		friendTable = tbl;
	}
	public System.Collections.Hashtable GetFriendTable()
	{
		return friendTable;
	}
	
	System.Collections.Hashtable stageTable;
	public void SetStageTable(System.Collections.Hashtable tbl)
	{
		stageTable = tbl;
	}
	public System.Collections.Hashtable GetStageTable()
	{
		return stageTable;
	}
	
	string[] stageCode;
	public void SetStageCode(string[] p)
	{
		stageCode = p;
	} 
	/// <summary>
	/// Like GetCharacterCode, this does no bounds or null check on the stored array.
	/// </summary>
	public string GetStageCode(int i)
	{
		return stageCode[i];
	}
	
	bool nextStageOpen;
	public void SetNextOpen(bool open)
	{
		nextStageOpen = open;
	}
	public bool GetNextOpen()
	{
		return nextStageOpen;
	}
	System.Collections.Hashtable nextMapTbl;
	public void SetNextMap(System.Collections.Hashtable tbl)
	{
		nextMapTbl = tbl;
	}
	public System.Collections.Hashtable GetNextMap()
	{
		return nextMapTbl;
	}
	
	System.Collections.Hashtable eventCodeTbl;
	
	int score;
	public void SetScore(int s)
	{
		score = s;
	}
	public int GetScore()
	{
		return score;
	}
	
	System.Collections.Hashtable mailTable;
	public void SetMailTable(System.Collections.Hashtable tbl)
	{
		mailTable = tbl;
	}
	public System.Collections.Hashtable GetMailTable()
	{
		return mailTable;
	}
	
	string provision;
	public void SetProvision(string prov)
	{
		provision = prov;
	}
	public string GetProvision()
	{
		return provision;
	}
	
	int monthlyEventCnt;
	public void SetMonthlyEventCnt(int c)
	{
		monthlyEventCnt = c;
	}
	public int GetMontylyEventCnt()
	{
		return monthlyEventCnt;
	}
	
	int eventCnt;
	/// <summary>
	/// The counter starts at 0 and only goes up. No method in this class resets it.
	/// </summary>
	public void AddEventCnt()
	{
		eventCnt ++;	
	}
	
	public int GetEventCnt()
	{
		return eventCnt;
	}
	
	EventData<Template>[] eventTable;
	public void SetEventTable(EventData<Template>[] data)
	{
		eventTable = data;
	}
	public EventData<Template>[] GetEventTable()
	{
		return eventTable;
	}
	string[] eventReckey;
	public void SetEventReckey(string[] rk)
	{
		eventReckey = rk;
	}
	/// <summary>
	/// Indexes eventReckey directly, so idx must lie within the array last passed to
	/// SetEventReckey.
	/// </summary>
	public string GetEventReckey(int idx)
	{
		return eventReckey[idx];
	}
	public string[] GetAllEventReckey()
	{
		return eventReckey;
	}
	bool monthlyGift;
	public void SetMonthlyGift(bool gift)
	{
		monthlyGift = gift;
	}
	public bool GetMonthlyGift()
	{
		return monthlyGift;
	}
	
	bool daysGift;
	int days;
	/// <summary>
	/// The day count is stored together with the flag and is not checked against it. GetDays
	/// returns whatever d was last passed in.
	/// </summary>
	public void SetDaysGift(bool gift, int d)
	{
		daysGift = gift;
		days = d;
	}
	public bool GetDaysGift()
	{
		return daysGift;
	}
	public int GetDays()
	{
		return days;
	}
	System.Collections.Hashtable shopItemTable;
	public void SetShopItem(System.Collections.Hashtable tbl)
	{
		shopItemTable = tbl;
	}
	
	public System.Collections.Hashtable GetShopItemTable()
	{
		return shopItemTable;
	}
	
	/// <summary>
	/// Returns the amount of the shop entry for code. If the entry is missing, the cast gives null
	/// and GetAmount throws, so the catch returns 0. An unset table also returns 0.
	/// </summary>
	public int GetTicketItem (string code)
	{
		try{
			return ((ShopItemData<Template>)shopItemTable[code]).GetAmount();
		} catch(System.Exception e) {
			return 0;
		}
	}
	
	/// <summary>
	/// Stays -1 until SetGameMode is first called, so callers can tell whether a mode has been
	/// chosen.
	/// </summary>
	int gameMode = -1;
	public void SetGameMode (int type)
	{
		gameMode = type;
	}
	
	public int GetGameMode ()
	{
		return gameMode;
	}
	
	/// <summary>
	/// Builds a fixed nine-slot array from the shop table. Slots 0 to 2 hold skill levels, slots 3
	/// to 6 hold item amounts, and slots 7 and 8 describe the random item.
	/// </summary>
	public int[] GetPlayItems()
	{
		try{
			int[] items = new int[9];
			items[0] = ((ShopItemData<Template>)shopItemTable["SKILL_HP"]).GetLevel();
			items[1] = ((ShopItemData<Template>)shopItemTable["SKILL_POINT"]).GetLevel();
			items[2] = ((ShopItemData<Template>)shopItemTable["SKILL_TIME"]).GetLevel();
			items[3] = ((ShopItemData<Template>)shopItemTable["ITEM_EXP"]).GetAmount();
			items[4] = ((ShopItemData<Template>)shopItemTable["ITEM_BOOSTER"]).GetAmount();
			items[5] = ((ShopItemData<Template>)shopItemTable["ITEM_RELAY"]).GetAmount();
			items[6] = ((ShopItemData<Template>)shopItemTable["ITEM_CRAZY"]).GetAmount();
			
			// The ITEM_RANDOM amount selects which RANDOM_ entry gives the skill type. For
			// example, an amount of 3 reads shopItemTable["RANDOM_3"] into slot 7, and the
			// RANDOM_VALUE amount goes into slot 8.
			int rand = ((ShopItemData<Template>)shopItemTable["ITEM_RANDOM"]).GetAmount();
			if(rand > 0)
			{
				items[7] = ((ShopItemData<Template>)shopItemTable["RANDOM_" + rand]).GetSkillType();
				items[8] = ((ShopItemData<Template>)shopItemTable["RANDOM_VALUE"]).GetAmount();
			}
			else
			{
				// When there is no random item, slot 7 is -1 and slot 8 is 0.
				items[7] = -1;
				items[8] = 0;
			}
			return items;
		} catch(System.Exception e) {
			// If any lookup is missing or the table is unset, the whole result becomes this fixed
			// array, so none of the values read before the failure are kept.
			return new int[]{1,1,1,1,1,1,1,-1,1};
		}
	}
	
	System.Collections.Hashtable cashProductTable;
	public void SetCashProductTable(System.Collections.Hashtable tbl)
	{
		cashProductTable = tbl;
	}
	
	public System.Collections.Hashtable GetCashProductTbl()
	{
		return cashProductTable;
	}
	
	System.Collections.Hashtable cashProductRewardTable;
	public void SetCashProductRewardTable(System.Collections.Hashtable tbl)
	{
		cashProductRewardTable = tbl;
	}
	
	public System.Collections.Hashtable GetCashProductRewardTbl()
	{
		return cashProductRewardTable;
	}
	
	System.Collections.Hashtable saleProductTable;
	public void SetSaleProductTable(System.Collections.Hashtable tbl)
	{
		saleProductTable = tbl;
	}
	public System.Collections.Hashtable GetSaleProductTbl()
	{
		return saleProductTable;
	}
	CashProductData<Template> packageProduct;
	public void SetPackageProduct(CashProductData<Template> data)
	{
		print("SetPackageProduct " + data);
		packageProduct = data;
	}
	
	public CashProductData<Template> GetPackageProduct()
	{
		return packageProduct;
	}
	
	System.Collections.Hashtable missionTable;
	public void SetMissionTable(System.Collections.Hashtable tbl)
	{
		missionTable = tbl;
	}
	
	public System.Collections.Hashtable GetMissionTbl()
	{
		return missionTable;
	}
	
	public void SetFriendCnt(int cnt)
	{
		friendCnt = cnt;
	}
	
	public int GetFriendCnt()
	{
		return friendCnt;
	}
	
	bool isNewDefenceRecord;
	bool isNewAttackRecord;
	bool isNewFriend;
	bool isNewMail;
	public void SetNewMail(bool mail)
	{
		isNewMail = mail;
	}
	public bool IsNewMail()
	{
		return isNewMail;
	}
	string[] tips;
	public void SetTips(string[] t)
	{
		tips = t;
	}
	
	public string[] GetTips()
	{
		return tips;
	}
	
	int [] ProbCoin;
	public void SetProbCoin(int[] pc)
	{
		ProbCoin = pc;
	}
	
	public int GetProbCoin(int idx)
	{
		return ProbCoin[idx];
	}
	
	int [] ProbEmerald;
	public void SetProbEmerald(int[] pe)
	{
		ProbEmerald = pe;
	}
	
	public int GetProbEmerald(int idx)
	{
		return ProbEmerald[idx];
	}
	
	int [] ProbEmerald10;
	public void SetProbEmerald10(int[] pe)
	{
		ProbEmerald10 = pe;
	}
	
	public int GetProbEmerald10(int idx)
	{
		return ProbEmerald10[idx];
	}
	int [] ProbGatcha;
	public void SetProbGatcha(int[] pg)
	{
		ProbGatcha = pg;
	}
	
	public int[] GetProbGatcha()
	{
		return ProbGatcha;
	}

	int CharacterRange;
	public void SetCharacterRange(int cr)
	{
		CharacterRange = cr;
	}
	
	public int GetCharacterRange()
	{
		return CharacterRange;
	}
	
	string[] gambleChar1Star;
	string[] gambleChar2Star;
	string[] gambleChar3Star;
	string[] gambleChar4Star;
	public void SetGamebleChar1Star(string[] gc)
	{
		gambleChar1Star = gc;
	}
	
	public string[] GetGamebleChar1Star()
	{
		return gambleChar1Star;
	}
	
	
	public void SetGamebleChar2Star(string[] gc)
	{
		gambleChar2Star = gc;
	}
	
	public string[] GetGamebleChar2Star()
	{
		return gambleChar2Star;
	}
	
	public void SetGamebleChar3Star(string[] gc)
	{
		gambleChar3Star = gc;
	}
	
	public string[] GetGamebleChar3Star()
	{
		return gambleChar3Star;
	}
	
	public void SetGamebleChar4Star(string[] gc)
	{
		gambleChar4Star = gc;
	}
	
	public string[] GetGamebleChar4Star()
	{
		return gambleChar4Star;
	}
	
	string claimUrl;
	public void SetClaimUrl(string cu)
	{
		claimUrl = cu;
	}
	
	public string GetClaimUrl()
	{
		return claimUrl;
	}
	
	/// <summary>
	/// Starts true, so the coupon flag reads as visible until SetCouponeVisible(false) is called.
	/// </summary>
	bool couponeVisible = true;
	public void SetCouponeVisible(bool flag)
	{
		couponeVisible = flag;
	}
	
	// 패키지 구입 가능창 ON/OFF
	public void PackageExist(bool b)
	{
		packageExist = b;
	}
	public bool IsExistPackage()
	{
		return packageExist;
	}
	
	bool packageExist;
	
	public void ShareExist(bool b)
	{
		shareExist = b;
	}
	public bool IsExistShare()
	{
		return shareExist;
	}
	
	bool shareExist;
	
	bool[] settings;
	/// <summary>
	/// Stores the array reference as the current settings, and writes it through LocalDataManager
	/// only when write is true. With write set to false, the change lasts only for this session.
	/// </summary>
	public void UserSettings(bool[] values, bool write)
	{
		settings = values;
		if(write)
			LocalDataManager.SetSettingData(settings);
	}
	
	/// <summary>
	/// On the first read with nothing stored, this loads the settings from LocalDataManager and
	/// caches them. Later calls return the cached array until UserSettings replaces it.
	/// </summary>
	public bool[] GetUserSettings()
	{
		if(settings == null)
			settings = LocalDataManager.GetSettingData();
		
		return settings;
	}
	
	/// <summary>
	/// Goes through GetUserSettings, so indexing also triggers the lazy load. idx must lie within
	/// the loaded array.
	/// </summary>
	public bool GetUserSettings(int idx)
	{
		return GetUserSettings()[idx];
	}
	
	bool isTutorial;
	
	public bool GetCouponeVisible()
	{
		return couponeVisible;
	}
	
	/// <summary>
	/// Both fields start as empty strings rather than null and are returned exactly as last set.
	/// </summary>
	string token = string.Empty;
	string header = string.Empty;
	
	public void SetToken(string tk)
	{
		token = tk;
	}
	
	public string GetToken()
	{
		return token;
	}
	
	public void SetHeader(string h)
	{
		header = h;
	}
	
	public string GetHeader()
	{
		return header;
	}
	/// <summary>
	/// Only a non-empty code is stored. An empty string leaves eventCode and existEvent unchanged,
	/// and nothing in this class sets existEvent back to false.
	/// </summary>
	public void SetEventCode(string code)
	{
		if(code.Length > 0)
		{
			eventCode = code;
			existEvent = true;
		}
	}
	/// <summary>
	/// Reports an event only when a non-empty code has been set and the session is not a guest
	/// session.
	/// </summary>
	public bool ExistEvent()
	{
		return !isGuest && existEvent;
	}
	public string GetEventCode()
	{
		return eventCode;
	}
	public void EventReward(bool b)
	{
		rewardEvent = b;
	}
	public bool IsRewardEvent()
	{
		return rewardEvent;
	}
	
	bool isLimitedCharacter;
	bool isCharacterEvent;
	public void SetLimitedCharacter(bool lc)
	{
		isLimitedCharacter = lc;
	}
	
	public bool GetLimitedCharacter()
	{
		return isLimitedCharacter;
	}
	
	public void SetCharacterEvent(bool ce)
	{
		isCharacterEvent = ce;
	}
	
	public bool GetCharacterEvent()
	{
		return isCharacterEvent;
	}
	
	bool isPurchasePhase;
	
	public void SetPurchasePhase(bool p)
	{
		isPurchasePhase = p;
	}
	
	public bool IsPurchasePhase()
	{
		return isPurchasePhase;
	}

	string[] attendanceEvent;
	public void SetAttendanceEvent(string[] atEv)
	{
		attendanceEvent = atEv;
	}
	
	public string[] GetAttendanceEvent()
	{
		return attendanceEvent;
	}
	
	System.Collections.Hashtable shareSDKTbl;
	public void SetShareSDKTable(System.Collections.Hashtable tbl)
	{
		shareSDKTbl = tbl;
	}
	
	/// <summary>
	/// Returns null when type has no entry, because the cast of a missing Hashtable value succeeds.
	/// It throws if no table has been set.
	/// </summary>
	public ShareSDKData<Template> GetShareSDKTable(string type)
	{
		return (ShareSDKData<Template>)shareSDKTbl[type];
	}
	
	/// <summary>
	/// A public field that starts true. Nothing in this class changes it, so callers read and clear
	/// it directly.
	/// </summary>
	public bool isFirstEnter = true;
}
