// NetListener.NetComp / OnNetError type of each NetManager request
public class PROTOCOL {
	/// <summary>
	/// Each number picks out which request a reply or error belongs to, so they must stay unique;
	/// the list skips 34, going from 33 to 35.
	/// </summary>
	public const int REQ_CONNECT = 0;
	public const int REQ_LOGIN_CHECK = 1;
	public const int REQ_LOGIN = 2;
	public const int REQ_PERSONALDATA = 3;
	public const int REQ_UPDATELASTSTAGE = 4;
	public const int REQ_CLEARREWARD_ITEM = 5;
	public const int REQ_GET_CLEARREWARD = 6;
	public const int REQ_PLAYSTART = 7;
	public const int REQ_FREECHARGE = 8;
	public const int REQ_HEART_PURCHASE = 9;
	public const int REQ_PLAYEND = 10;
	public const int REQ_NEXTMAP = 11;
	/// <summary>
	/// DefineNet.ITEM_PURCHASE takes its value from here, so changing it changes both.
	/// </summary>
	public const int REQ_ITEMPURCHASE = 12;
	public const int REQ_GAMBLE_CHARACTER = 13;
	public const int REQ_GAMBLE_CHARACTER10 = 14;
	public const int REQ_SELECT_CHARACTER = 15;
	public const int REQ_FRIEND_MAILLIST = 16;
	public const int REQ_FRIEND_RANKINGLIST = 17;
	public const int REQ_FRIEND_RECEIVEMAIL = 18;
	public const int REQ_FRIEND_FRIENDLIST = 19;
	public const int REQ_FRIEND_RECOMMENDLIST = 20;
	public const int REQ_FRIEND_FRIENDREQ = 21;
	public const int REQ_FRIEND_PASSHEART = 22;
	public const int REQ_FRIEND_DELETE = 23;
	public const int REQ_SPECIALEVENT_GIVE = 24;
	public const int REQ_PRODUCTBUY = 25;
	public const int REQ_SEARCH_ID = 26;
	public const int REQ_STAGE_FRIENDLIST = 27;
	public const int REQ_FRIEND_ADDFRIEND = 28;
	public const int REQ_GAMEUSERID_UPDATE = 29;
	public const int REQ_COUPON_CODE = 30;
	public const int REQ_COUPONREWARD = 31;
	public const int REQ_PLAYROULETTE = 32;
	public const int REQ_PLAYROULETTE10 = 33;
	public const int REQ_TUTORIALREWARD = 35;
	public const int REQ_PURCHASEBEGIN = 36;
	public const int REQ_PURCHASEEND = 37;

	// server push
	public const int IEVT_NTF_CLOSE = 100;
	/// <summary>
	/// Constants.MESSAGE_CLOSE and MESSAGE_TICKER take 100 and 101 from here; starting pushes at
	/// 100 keeps them clear of the request numbers.
	/// </summary>
	public const int IEVT_NTF_INFORM = 101;
}
