/*
 * Talks to a game server through one GFNet socket by sending batched JSON requests. Req_Connect
 * must run first: it creates the socket and fills the session strings (appId, svcaID, priID,
 * userKey, recKey and others) that later requests copy into their params. Each Req_ method builds
 * an envelope whose "requests" array holds {svcId, funcId, params} entries and sends it with
 * csock.Request. Its callback reads the top-level "success" flag and calls listener.NetComp or
 * listener.OnNetError with a PROTOCOL code. Some flows start a second request from inside a
 * callback, and an isLoading flag plus a single timer follow the request in flight.
 */
using UnityEngine;
using System.Collections;
using System;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;

/// <summary>
/// Implements IGFNetEventHandler because Req_Connect passes this instance to GFNet.Create as the
/// handler, so server pushes, server requests, exceptions and closes arrive at the methods at the
/// end of the class. Access goes through Singleton&lt;NetManager&gt;.Instance. The public
/// constructor does no setup, so the session state stays null until Req_Connect fills it.
/// </summary>
public class NetManager : Singleton<NetManager>, IGFNetEventHandler
{
	/// <summary>
	/// Most builders set this before sending and clear it in their callback, and chained flows keep
	/// it set until the last step. Not every path does both: Req_LoginCheck only clears it, and
	/// Req_PersonalData clears it only on failure. Its value therefore depends on which requests
	/// ran last, and callers read it through IsLoading.
	/// </summary>
	bool isLoading = false;
	/// <summary>
	/// Null until Req_Connect. SocketCheck treats a null socket or one that is not running as
	/// disconnected, and most Req_ methods stop there before building anything.
	/// </summary>
	private GFNet csock = null;
	/// <summary>
	/// Set by Req_PlayEnd and read in the Update_PersonalData callback, which loads the refreshed
	/// server data into it. If Update_PersonalData is called without an earlier Req_PlayEnd, this
	/// field is still null at that point.
	/// </summary>
	private PersonalData personal = null;
	/// <summary>
	/// Must be bound through SetUserPreference before Req_Connect, which reads GetLeUserId from it
	/// to build priID.
	/// </summary>
	private UserPreference user = null;
	/// <summary>
	/// Receives server-pushed events in EventReceived. It is set with SetListener and is separate
	/// from the per-request listeners that each Req_ method takes.
	/// </summary>
	private NetListener eventListener;
	/// <summary>
	/// Built in Req_Connect from a fixed prefix and the user id, and sent as the connection
	/// identity.
	/// </summary>
	private string priID;
	private string svcaID;
	/// <summary>
	/// userKey and userName come from the first entry of the connect response's "users" array.
	/// userKey goes out as PM_USER_KEY in most later requests.
	/// </summary>
	private string userKey;
	private string custKey;
	private string userName;
	private string appId;
	/// <summary>
	/// recKey and stayMon are nulled at the start of Req_Connect, filled from the connect response,
	/// and sent back by Req_Login.
	/// </summary>
	private string recKey;
	private string stayMon;
	private string loginKey;
	private string accountName;
	/// <summary>
	/// Scratch objects shared by every builder. Each Req_ method reassigns them while it assembles
	/// its batch, so they only hold the last batch built. Callbacks never read them back, which
	/// lets a chained request built inside a callback reuse them.
	/// </summary>
	private JsonObject reqobj;
	private JsonArray reqarr;
	private JsonObject req;
	private JsonObject param;
	/// <summary>
	/// Written by Req_PurchaseBegin and sent again by Req_PurchaseEnd, so Begin has to run before
	/// End for the same purchase for the store value to match.
	/// </summary>
	private string curPurchaseStore;

	/// <summary>
	/// Service ids for PM_SVC_ID. Most requests use SVC_SNG, Req_Login uses SVC_USR and
	/// Req_RankingList uses SVC_RNK.
	/// </summary>
	private string SVC_USR = "USR";
	private string SVC_RNK = "RNK";
	private string SVC_SNG = "SNG";
	private string SVC_CACH = "CACH";
	private string SVC_SNS = "SNS";

	/// <summary>
	/// Wire key names for the envelope and params. PM_LOGIN_KEY maps the loginKey field to the
	/// response key "stayLoginKey".
	/// </summary>
	private string PM_Req_No = "reqNo";
	private string PM_PRI_ID = "priId";
	private string PM_SVCA_ID = "svcaId";
	private string PM_SVC_ID = "svcId";
	private string PM_FUNC_ID = "funcId";
	private string PM_APP_ID = "appId";
	private string PM_REC_KEY = "recKey";
	private string PM_USER_KEY = "userKey";
	private string PM_CUST_KEY = "custKey";
	private string PM_STAY_MON = "stayMon";
	private string PM_LOGIN_KEY = "stayLoginKey";
	private string PM_PARAMS = "params";
	private string PM_REQUEST = "requests";
	private string PM_SUCCESS = "success";

	#region Public Method
	public NetManager() { }

	/// <summary>
	/// These getters return null until Req_Connect has run; GetUserKey and GetUserName stay null
	/// until its connect callback has succeeded.
	/// </summary>
	public string GetAppID()
	{
		return appId;
	}
	public string GetPriID()
	{
		return priID;
	}
	public string GetSvcaID()
	{
		return svcaID;
	}
	public string GetUserKey()
	{
		return userKey;
	}
	public string GetUserName()
	{
		return userName;
	}
	public bool IsLoading()
	{
		return isLoading;
	}
	/// <summary>
	/// Binds the UserPreference singleton into user. This must happen before Req_Connect, which
	/// dereferences it.
	/// </summary>
	public void SetUserPreference()
	{
		user = Singleton<UserPreference>.Instance;
	}
	/// <summary>
	/// Creates the socket and connects. On success it stores the session values from the response
	/// and passes the whole response to NetComp(REQ_CONNECT). Any exception thrown while creating
	/// the socket, connecting or parsing the reply is logged with its stack trace and reported as
	/// OnNetError(REQ_CONNECT).
	/// </summary>
	public void Req_Connect(NetListener listener)
	{
		try
		{
			// appId and svcaID are fixed here and copied into the params of later requests.
			appId = "6000";
			// Cleared before connecting so that, until the connect callback fills them again,
			// recKey and stayMon hold nothing from an earlier session.
			recKey = null;
			stayMon = null;
			string server;
			bool priIDisDevice = false;
			svcaID = "601";
			// The host comes from PANDA_SERVER and the port from PANDA_SOCKET_PORT, each with a
			// built-in fallback. int.Parse throws FormatException on a non-numeric port, and the
			// generic catch below turns that into OnNetError(REQ_CONNECT).
			server = Environment.GetEnvironmentVariable("PANDA_SERVER") ?? "game.example";
			// user must already be bound by SetUserPreference; otherwise this dereference throws
			// and control goes to the catch below.
			priID = "ALI_" + user.GetLeUserId() ;
			priIDisDevice = true;
			// Passes this as the event handler so the socket reports back to this instance.
			// priIDisDevice is true at this point because of the assignment just above.
			csock = GFNet.Create(server, int.Parse(Environment.GetEnvironmentVariable("PANDA_SOCKET_PORT") ?? "9651"), GFNetType.CLS, this, 40000, priIDisDevice, true, true);

			print("server : " + server);
			JsonObject connInfo = new JsonObject();
			connInfo.Put("appId", appId);
			connInfo.Put("svcaId", svcaID);
			connInfo.Put("priId", priID);
			// Keeps the first 30 characters of the device identifier. Substring throws
			// ArgumentOutOfRangeException if the identifier is shorter, and that exception is
			// reported as a connect error.
			connInfo.Put("hostMac", SystemInfo.deviceUniqueIdentifier.Substring(0, 30));
			print("connectine request: " + connInfo.ToJsonStringPretty());
			// The connect callback has its own try/catch so that parse failures, such as a missing
			// or empty "users" array or a wrong cast, are still reported to the listener as
			// OnNetError(REQ_CONNECT).
			csock.Connect(connInfo, delegate(Json conres)
			{
				try
				{
					print("connectd to server: " + conres.ToJsonStringPretty());
					JsonObject conn = (JsonObject)conres;
					// Only the first element of "users" is read. Any further entries are ignored.
					userKey = ((JsonObject)((JsonArray)conn.Get("users")).Get(0)).GetString("userKey");
					userName = ((JsonObject)((JsonArray)conn.Get("users")).Get(0)).GetString("userId");
					accountName = conn.GetString("name");
					custKey = conn.GetString(PM_CUST_KEY);
					recKey = conn.GetString(PM_REC_KEY);
					stayMon = conn.GetString(PM_STAY_MON);
					loginKey = conn.GetString(PM_LOGIN_KEY);
					// The listener receives the whole connect response, not only the fields stored
					// above.
					listener.NetComp(PROTOCOL.REQ_CONNECT, conn);
				}
				catch(Exception e)
				{
					Debug.Log(e.StackTrace);
					listener.OnNetError(PROTOCOL.REQ_CONNECT);
				}
			});
		}
		catch (GFNetException e)
		{
			Debug.Log(e.StackTrace);
			listener.OnNetError(PROTOCOL.REQ_CONNECT);
		}
		catch (Exception e)
		{
			Debug.Log(e.StackTrace);
			listener.OnNetError(PROTOCOL.REQ_CONNECT);
		}
	}
	/// <summary>
	/// Sends one SNG CheckMaintenance request carrying appId, svcaID and the client version. There
	/// is no SocketCheck here, so csock must already exist from Req_Connect. The callback clears
	/// isLoading even though this method never sets it.
	/// </summary>
	public void Req_LoginCheck(NetListener listener, string clientVersion)
	{
		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "CheckMaintenance");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put("cliVer", clientVersion);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);
		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_LoginCheck");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject obj = (JsonObject)result;
			bool success = obj.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				// On success the whole top-level response object is passed on.
				listener.NetComp(PROTOCOL.REQ_LOGIN_CHECK, obj);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_LOGIN_CHECK);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Batches LoginUpdt and AppIdConnLogInsrt under SVC_USR, using the userKey, recKey and stayMon
	/// that the connect callback stored. There is no SocketCheck, no isLoading change and no
	/// failure path before sending, so Req_Connect must have succeeded first.
	/// </summary>
	public void Req_Login(NetListener listener)
	{
		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_USR);
		req.Put(PM_FUNC_ID, "LoginUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put(PM_REC_KEY, recKey);
		param.Put(PM_STAY_MON, stayMon);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);
		Debug.Log("LoginUpdt OK");

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_USR);
		req.Put(PM_FUNC_ID, "AppIdConnLogInsrt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_REC_KEY, recKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);
		Debug.Log("AppIdConnLogInsrt OK");

		reqobj.Put(PM_REQUEST, reqarr);
		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_Login");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			bool success = ((JsonObject)result).GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				// Walks to response.results[0].results, which holds LoginUpdt's results. getResult
				// goes one level deeper to "result", so the two are not interchangeable.
				JsonObject r = (JsonObject)((JsonObject)((JsonArray)((JsonObject)result).Get("results")).Get(0)).Get("results");
				listener.NetComp(PROTOCOL.REQ_LOGIN, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_LOGIN);
			}
		});
	}
	/// <summary>
	/// Sends GameUserIdUpdt, setting userId to nick for the current userKey. The listener gets the
	/// whole response. This method does not call SocketCheck or touch isLoading.
	/// </summary>
	public void Req_GameUserIDUpdate(string nick, NetListener listener)
	{
		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_USR);
		req.Put(PM_FUNC_ID, "GameUserIdUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("userId", nick);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);
		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_GameUserIDUpdate");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			bool success = ((JsonObject)result).GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_GAMEUSERID_UPDATE, result);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_GAMEUSERID_UPDATE);
			}
		});
	}


	#region 사용자 요청에 대한 서버 Method
	/// <summary>
	/// Sends 13 SNG read requests in one batch. getResult reads results by their position in this
	/// batch, so any reader that uses it depends on this order, and inserting or moving an entry
	/// shifts the indexes. On success isLoading stays true; only the failure branch clears it.
	/// </summary>
	public void Req_PersonalData(NetListener listener)
	{
		// Standard guard: when no socket is running, nothing is built or sent and the listener
		// gets OnNetError(-1) instead of this method's PROTOCOL code.
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "BuildItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "CashProductList");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemSaleListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		// The value is a single string holding the literal text "idx", "amount", quotes included.
		param.Put("customSort", "\"idx\", \"amount\"");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "UserGameSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "StageMgntSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "AppIdStageSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MsgSeltPage");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		// Page 1 with size 1 fetches only one message entry. Req_MailList asks for 50.
		param.Put("pageNo", 1);
		param.Put("pageSize", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "NotifySelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "CashProdRewardListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MissionMgntSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MissionSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "Type201EventSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		// Type201EventSelt is the one entry here that Update_PersonalData does not send, so that
		// method's batch is one shorter.
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);
		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_PersonalData");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_PERSONALDATA, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PERSONALDATA);
				isLoading = false;
			}
		});
	}
    /// <summary>
    /// First of two steps. FriendListSelt2 returns the friend records, and the callback collects
    /// their userKey values and hands them to Req_StageFriendUsersInfo, which reports
    /// REQ_STAGE_FRIENDLIST. isLoading stays set across the handoff and is cleared by the second
    /// step.
    /// </summary>
    public void Req_StageFriendList(NetListener listener)
    {
        if (!SocketCheck()) { listener.OnNetError(-1); return; }
        isLoading = true;

        reqobj = new JsonObject();
        reqarr = new JsonArray();
        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "FriendListSelt2");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        reqobj.Put(PM_REQUEST, reqarr);
        Debug.Log("request : " + reqobj.ToJsonStringPretty());
        CheckNetworkTimeStart("Req_StageFriendList");
        csock.Request(reqobj, delegate (Json result)
        {
            CheckNetworkTimeEnd();
            Debug.Log("response : " + result.ToJsonStringPretty());
            JsonObject r = (JsonObject)result;
            bool success = r.GetBoolean("success");
            Debug.Log("success=" + success);
            if (success)
            {
                // getResult(r, 0) is the result array of the only sub-request. For example,
                // friends with userKey 12 and 40 give fL [12, 40]. An empty friend list still
                // triggers the second request, with an empty userKeys array.
                JsonArray l = (JsonArray)getResult(r, 0);
                JsonArray fL = new JsonArray();
                for (int i = 0; i < l.Size(); i++)
                {
                    JsonObject tmp = (JsonObject)l.Get(i);
                    fL.Add(tmp.GetInt("userKey"));
                }
                Debug.Log(fL.ToJsonStringPretty());
                Req_StageFriendUsersInfo(fL, listener);
            }
            else
            {
                listener.OnNetError(PROTOCOL.REQ_STAGE_FRIENDLIST);
                isLoading = false;
            }
        });
    }
    /// <summary>
    /// Sends EachGameUsersInfo for the given keys. On success the key list is written into the
    /// response as "userList", so the listener gets the keys and their info in one object.
    /// isLoading is cleared on both branches, ending the chain.
    /// </summary>
    private void Req_StageFriendUsersInfo(JsonArray list, NetListener listener)
    {
        if (!SocketCheck()) { listener.OnNetError(-1); return; }
        isLoading = true;

        reqobj = new JsonObject();
        reqarr = new JsonArray();
        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "EachGameUsersInfo");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put("userKeys", list);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        reqobj.Put(PM_REQUEST, reqarr);
        Debug.Log("request : " + reqobj.ToJsonStringPretty());
        CheckNetworkTimeStart("Req_StageFriendUsersInfo");
        csock.Request(reqobj, delegate (Json result)
        {
            CheckNetworkTimeEnd();
            Debug.Log("response : " + result.ToJsonStringPretty());
            JsonObject r = (JsonObject)result;
            bool success = r.GetBoolean("success");
            Debug.Log("success=" + success);
            if (success)
            {
                r.Put("userList", list);
                listener.NetComp(PROTOCOL.REQ_STAGE_FRIENDLIST, r);
            }
            else
            {
                listener.OnNetError(PROTOCOL.REQ_STAGE_FRIENDLIST);
            }
            isLoading = false;
        });
    }
    /// <summary>
    /// Sends three entries in order. The first sets STAGE_01_01 as both the current and the last
    /// stage with state "0". The second initializes build item LEBAO_DEFAULT with dmcCode set to
    /// svcaID. The third rereads the build item list, so the response already contains the new
    /// state.
    /// </summary>
    public void Req_UpdateLastStage(NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "AppIdStageUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("lev", "0");
		param.Put("code", "STAGE_01_01");
		param.Put("lastStage", "STAGE_01_01");
		param.Put("state", "0");//0:도전중 1:클리어
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "BuildItemInit");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("dmcCode", svcaID);
		param.Put("code", "LEBAO_DEFAULT");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "BuildItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);
		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_UpdateLastStage");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_UPDATELASTSTAGE, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_UPDATELASTSTAGE);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends RewardSelt for code at rewardLev 1. When isCheck is true it also sends MissionUpdt for
	/// the same code with currentValue 1 and lev 1, so the batch holds one or two entries.
	/// </summary>
	public void Req_ClearRewardItem(string code, bool isCheck, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "RewardSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put("rewardCode", code);
		param.Put("rewardLev", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);
		if (isCheck)
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "MissionUpdt");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("code", code);
			param.Put("currentValue", 1);
			param.Put("lev", 1);
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}
		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_ClearRewardItem");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_CLEARREWARD_ITEM, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_CLEARREWARD_ITEM);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends MissionRewardUpdt for code at lev 1 and passes the whole response to the listener.
	/// </summary>
	public void Req_GetClearReward(string code, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MissionRewardUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("code", code);
		param.Put("lev", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);
		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_GetClearReward");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_GET_CLEARREWARD, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_GET_CLEARREWARD);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Always starts with ItemPirodoUpdt at amount -1 and ends with an ItemMyListSelt refresh. In
	/// between, each of ITEM_ADD_MOVE5, ITEM_GOLDBLOCK and ITEM_SPECIALBLOCK adds an ItemMyUpdt at
	/// amount -1 only if the user holds at least one and its GetUseItem() flag (index 0, 1 or 2) is
	/// set. Example: owning 2 gold blocks with flags [false, true, false] gives 3 entries.
	/// </summary>
	public void Req_PlayStart(Hashtable shopItmTbl, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemPirodoUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("amount", -1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		// Each of the three codes must be a key in shopItmTbl. A missing key yields null from the
		// Hashtable, and GetAmount then throws before anything is sent.
		ShopItemData<Template> Itm1 = (ShopItemData<Template>)shopItmTbl["ITEM_ADD_MOVE5"];
		if (Itm1.GetAmount() > 0 && Singleton<GameSetting>.Instance.GetUseItem()[0])
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "ItemMyUpdt");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			// This recKey is the item's own record key from ShopItemData, not the session recKey.
			param.Put("recKey", Itm1.GetRecKey());
			param.Put("code", "ITEM_ADD_MOVE5");
			param.Put("amount", -1);
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		ShopItemData<Template> Itm2 = (ShopItemData<Template>)shopItmTbl["ITEM_GOLDBLOCK"];
		if (Itm2.GetAmount() > 0 && Singleton<GameSetting>.Instance.GetUseItem()[1])
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "ItemMyUpdt");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("recKey", Itm2.GetRecKey());
			param.Put("code", "ITEM_GOLDBLOCK");
			param.Put("amount", -1);
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		ShopItemData<Template> Itm3 = (ShopItemData<Template>)shopItmTbl["ITEM_SPECIALBLOCK"];
		if (Itm3.GetAmount() > 0 && Singleton<GameSetting>.Instance.GetUseItem()[2])
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "ItemMyUpdt");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("recKey", Itm3.GetRecKey());
			param.Put("code", "ITEM_SPECIALBLOCK");
			param.Put("amount", -1);
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_PlayStart");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_PLAYSTART, result);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PLAYSTART);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Batches ItemPurchase with the given type and code, an item list refresh, and
	/// GameLogDailyStatsUpdt logged under the same code. This is the same batch the four-argument
	/// Req_ItemPurchase sends, and the listener receives the whole response.
	/// </summary>
	public void Req_HeartPurchase(int type, string code, int amount, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemPurchase");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put("type", type);
		param.Put("code", code);
		param.Put("lev", 0);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "GameLogDailyStatsUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put("fromUserKey", userKey);
		param.Put("statsDiv", "GAME");
		param.Put("code", code);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_HeartPurchase");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_HEART_PURCHASE, result);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_HEART_PURCHASE);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Stores store in curPurchaseStore before sending ProdCodePaymentBegin with paymentType 2.
	/// There is no SocketCheck, isLoading change or network timing here, so neither IsLoading nor
	/// the reported timings reflect this request.
	/// </summary>
	public void Req_PurchaseBegin(string pID, string store, NetListener listener)
	{
		reqobj = new JsonObject();
		reqarr = new JsonArray();

		curPurchaseStore = store;

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ProdCodePaymentBegin");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put(PM_USER_KEY, userKey);
		param.Put("paymentType", 2);
		param.Put("prodCode", pID);
		param.Put("store", curPurchaseStore);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request: " + reqobj.ToJsonStringPretty());
		csock.Request(reqobj, delegate (Json result)
		{
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_PURCHASEBEGIN, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PURCHASEBEGIN);
			}
		});
	}
	/// <summary>
	/// Sends ReceiptVerify with the order details. p1 to p6 map to attrStr01 to attrStr06, err maps
	/// to attrStr09, and the store is the one saved by the last Req_PurchaseBegin. An item list
	/// refresh follows, then an optional bonus reward. Like Begin, this does not touch isLoading or
	/// the timer.
	/// </summary>
	public void Req_PurchaseEnd(string recKey, string mon, string pID, int amount, string state, string orderId, string p1, string p2, string p3, string p4, string p5, string p6,
		string receipt, string err, string plusOne, NetListener listener)
	{
		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ReceiptVerify");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put(PM_USER_KEY, userKey);
		// recKey here is the parameter, which hides the field of the same name, so the caller's
		// value is sent rather than the one stored at connect.
		param.Put("recKey", recKey);
		param.Put("mon", mon);
		param.Put("state", state);
		param.Put("prodCode", pID);
		param.Put("orderId", orderId);
		param.Put("attrStr01", p1);
		param.Put("attrStr02", p2);
		param.Put("attrStr03", p3);
		param.Put("attrStr04", p4);
		param.Put("attrStr05", p5);
		param.Put("attrStr06", p6);
		param.Put("store", curPurchaseStore);
		param.Put("receipt", receipt);
		param.Put("attrStr09", err);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		// "None" means no bonus; any other value is sent as a RewardGive rewardCode at level 1.
		// plusOne must not be null, because Equals is called on it.
		if (!plusOne.Equals("None"))
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "RewardGive");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("rewardCode", plusOne);
			param.Put("rewardLev", 1);
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request: " + reqobj.ToJsonStringPretty());
		csock.Request(reqobj, delegate (Json result)
		{
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_PURCHASEEND, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PURCHASEEND);
			}
		});
	}
	/// <summary>
	/// Sends CashPointFreeCharge for amount under code EMERALD, then an item list refresh, then the
	/// same optional bonus rule as Req_PurchaseEnd.
	/// </summary>
	public void Req_FreeCharge(int amount, string plusOne, NetListener listener)
	{
		Debug.Log("free");

		if (!SocketCheck()) { listener.OnNetError(-1); return; }

		Debug.Log("free2 " + amount);
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "CashPointFreeCharge");

		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("amount", amount);
		param.Put("code", "EMERALD");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		if (!plusOne.Equals("None"))
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "RewardGive");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("rewardCode", plusOne);
			param.Put("rewardLev", 1);
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_FreeCharge");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FREECHARGE, result);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FREECHARGE);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// First step of a three-request chain: Req_PlayEnd, then Update_PersonalData, then
	/// Req_UpdateScore. The last step finally calls NetComp(REQ_PLAYEND) with this method's
	/// response. A failure at any step reports OnNetError(REQ_PLAYEND). This method does not set
	/// isLoading; Update_PersonalData does.
	/// </summary>
	public void Req_PlayEnd(PersonalData p, UserPreference u, int score, int grade, string curStageCode, string nextStageCode, string curStageReward, NetListener listener, bool isBrandEmoticon = false, bool isEventMap = false, bool isUnlimitHeart = false)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		// Kept so that the Update_PersonalData callback can load the refreshed data into this
		// object.
		personal = p;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "AppIdStageUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("lev", "0");
		param.Put("code", curStageCode); 
		param.Put("score", score); 
		param.Put("grade", grade); 
		// The finished stage is recorded with state "1" along with its score and grade.
		param.Put("state", "1"); 
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		// nextStageCode must not be null; an empty string skips the next-stage entry. On event
		// maps lastStage is left out, so the saved progression is not moved.
		if (nextStageCode.Length > 0)
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "AppIdStageUpdt");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("lev", "0");
			param.Put("code", nextStageCode);
			if (!isEventMap) param.Put("lastStage", nextStageCode);
			param.Put("state", "0");//0:도전중 1:클리어
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		// Only grade 3 with a non-empty reward code pays the stage reward at level 0 and sets
		// rewardState on the current stage. Example: grade 3, next "S2" and reward "R" give 4
		// entries; grade 2 with next "" gives 1.
		if (grade == 3 && curStageReward.Length > 0)
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "RewardGive");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("rewardCode", curStageReward);
			param.Put("rewardLev", 0);
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);

			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "AppIdStageUpdt");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("lev", "0");
			param.Put("code", curStageCode);
			param.Put("rewardState", "1");//0:보상을 얻지 않음 1:보상을 얻음
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_PlayEnd");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				// The play-end response is passed along as endRes so the chain can deliver it at
				// the end.
				Update_PersonalData(u, result, listener);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PLAYEND);
			}
		});
	}
	/// <summary>
	/// Sends the same read batch as Req_PersonalData without Type201EventSelt, which makes 12
	/// entries. On success it loads the whole response into personal, then sends the score taken
	/// from u. endRes is carried through unchanged, so the listener ends up with the play-end
	/// response.
	/// </summary>
	public void Update_PersonalData(UserPreference u, Json endRes, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "BuildItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "CashProductList");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemSaleListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put("customSort", "\"idx\", \"amount\"");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "UserGameSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "StageMgntSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "AppIdStageSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MsgSeltPage");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("pageNo", 1);
		param.Put("pageSize", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "NotifySelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "CashProdRewardListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MissionMgntSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MissionSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Update_PersonalData");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				// personal must already be set, which Req_PlayEnd does before it sends.
				personal.SetPersonalData(result);
				// Score and character are read from the UserPreference u, not from the score
				// argument that Req_PlayEnd sent.
				Req_UpdateScore(u.GetScore(), u.GetSelectCharacter(), endRes, listener);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PLAYEND);
				isLoading = false;
			}
		});

	}
	/// <summary>
	/// Sends UserGameUpdt2 with chrScore set to the character and the score. On success the
	/// listener gets endRes, not this response. isLoading is cleared on both branches, which closes
	/// the chain.
	/// </summary>
	private void Req_UpdateScore(int score, string character, Json endRes, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "UserGameUpdt2");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("chrScore", character);
		param.Put("score", score);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);
		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_UpdateScore");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_PLAYEND, endRes);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PLAYEND);
			}
			isLoading = false;
		});
	}

	/// <summary>
	/// Fire and forget: grants REWARD_COIN_20 at level 0 without a listener. The result is only
	/// logged, and when no socket is running the method returns silently.
	/// </summary>
	public void Req_RewardProvoke()
	{
		if (!SocketCheck()) { return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "RewardGive");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("rewardCode", "REWARD_COIN_20");
		param.Put("rewardLev", 0);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_RewardProvoke");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			isLoading = false;
		});
	}
	/// <summary>
	/// Buys purCode as type 1, refreshes the item list, then records stageCode as the current stage
	/// with state "0" and as lastStage, in that order within one batch.
	/// </summary>
	public void Req_NextMap(string purCode, string stageCode, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemPurchase");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put("type", 1);
		param.Put("code", purCode);
		param.Put("lev", 0);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "AppIdStageUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("lev", "0");
		param.Put("code", stageCode);
		param.Put("state", "0");//0:도전중 1:클리어
		param.Put("lastStage", stageCode);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_NextMap");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_NEXTMAP, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_NEXTMAP);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Four-argument overload: sends the purchase, an item list refresh and a daily stats entry
	/// under the same code, and gives the listener the whole response.
	/// </summary>
	public void Req_ItemPurchase(int type, string code, int amount, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemPurchase");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put("type", type);
		param.Put("code", code);
		param.Put("lev", 0);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "GameLogDailyStatsUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put("fromUserKey", userKey);
		param.Put("statsDiv", "GAME");
		param.Put("code", code);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_ItemPurchase");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_ITEMPURCHASE, result);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_ITEMPURCHASE);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Three-argument overload: sends the purchase alone. The listener is used only when the socket
	/// check fails; the server reply is only logged and isLoading cleared, with no callback to
	/// anyone.
	/// </summary>
	public void Req_ItemPurchase(int type, string code, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemPurchase");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put("type", type);
		param.Put("code", code);
		param.Put("lev", 0);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_ItemPurchase");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			isLoading = false;
		});
	}
    /// <summary>
    /// Sends RewardGive for roulcode before the ItemPurchase of code with type 0, then an item list
    /// refresh, so the reward comes before the charge in the batch.
    /// </summary>
    public void Req_PlayRoulette(string code, string roulcode, NetListener listener)
    {
        if (!SocketCheck()) { listener.OnNetError(-1); return; }
        isLoading = true;

        reqobj = new JsonObject();
        reqarr = new JsonArray();

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "RewardGive");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        param.Put("rewardCode", roulcode);
        param.Put("rewardLev", 0);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "ItemPurchase");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        param.Put(PM_SVCA_ID, svcaID);
        param.Put("type", 0);
        param.Put("code", code);
        param.Put("lev", 0);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "ItemMyListSelt");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        reqobj.Put(PM_REQUEST, reqarr);

        Debug.Log("request : " + reqobj.ToJsonStringPretty());
        CheckNetworkTimeStart("Req_PalyRoulette");
        csock.Request(reqobj, delegate (Json result)
        {
            CheckNetworkTimeEnd();
            Debug.Log("response : " + result.ToJsonStringPretty());
            JsonObject r = (JsonObject)result;
            bool success = r.GetBoolean("success");
            Debug.Log("success=" + success);
            if (success)
            {
                listener.NetComp(PROTOCOL.REQ_PLAYROULETTE, result);
            }
            else
            {
                listener.OnNetError(PROTOCOL.REQ_PLAYROULETTE);
            }
            isLoading = false;
        });
    }
    /// <summary>
    /// roulcode needs at least 11 entries. Indexes 0 to 10 each become a RewardGive, so the batch
    /// holds 13 entries: 11 rewards, one purchase and one list refresh. A shorter array throws
    /// IndexOutOfRangeException before anything is sent.
    /// </summary>
    public void Req_PlayRoulette10(string code, string[] roulcode, NetListener listener)
    {
        if (!SocketCheck()) { listener.OnNetError(-1); return; }
        isLoading = true;

        reqobj = new JsonObject();
        reqarr = new JsonArray();

        for (int i = 0; i < 11; i++)
        {
            req = new JsonObject();
            req.Put(PM_SVC_ID, SVC_SNG);
            req.Put(PM_FUNC_ID, "RewardGive");
            param = new JsonObject();
            param.Put(PM_APP_ID, appId);
            param.Put(PM_USER_KEY, userKey);
            param.Put("rewardCode", roulcode[i]);
            param.Put("rewardLev", 0);
            req.Put(PM_PARAMS, param);
            reqarr.Add(req);
        }

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "ItemPurchase");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        param.Put(PM_SVCA_ID, svcaID);
        param.Put("type", 0);
        param.Put("code", code);
        param.Put("lev", 0);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "ItemMyListSelt");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        reqobj.Put(PM_REQUEST, reqarr);

        Debug.Log("request : " + reqobj.ToJsonStringPretty());
        CheckNetworkTimeStart("Req_PlayRoulette10");
        csock.Request(reqobj, delegate (Json result)
        {
            CheckNetworkTimeEnd();
            Debug.Log("response : " + result.ToJsonStringPretty());
            JsonObject r = (JsonObject)result;
            bool success = r.GetBoolean("success");
            Debug.Log("success=" + success);
            if (success)
            {
                listener.NetComp(PROTOCOL.REQ_PLAYROULETTE10, result);
            }
            else
            {
                listener.OnNetError(PROTOCOL.REQ_PLAYROULETTE10);
            }
            isLoading = false;
        });
    }
    /// <summary>
    /// Grants charcode as a build item with state 0, lev 1, amount 1 and dmcCode svcaID. When type
    /// is non-zero it adds an ItemPurchase of code, sent with type 0 whatever type was passed. It
    /// then refreshes the item and build item lists and adds a stats entry only for four gamble
    /// codes.
    /// </summary>
    public void Req_GambleCharacter(int type, string code, string charcode, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "BuildItemMyUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("dmcCode", svcaID);
		param.Put("state", 0);
		param.Put("code", charcode);
		param.Put("lev", 1);
		param.Put("amount", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

        if (type != 0)
        {
            req = new JsonObject();
            req.Put(PM_SVC_ID, SVC_SNG);
            req.Put(PM_FUNC_ID, "ItemPurchase");
            param = new JsonObject();
            param.Put(PM_APP_ID, appId);
            param.Put(PM_USER_KEY, userKey);
            param.Put(PM_SVCA_ID, svcaID);
            param.Put("type", 0);
            param.Put("code", code);
            param.Put("lev", 0);
            req.Put(PM_PARAMS, param);
            reqarr.Add(req);
        }

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "BuildItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		if (code == "GAMBLE_CHARACTER_1" ||
				code == "GAMBLE_CHARACTER_2" ||
				code == "GAMBLE_CHARACTER_4" ||
				code == "GAMBLE_CHARACTER_8")
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "GameLogDailyStatsUpdt");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put("fromUserKey", userKey);
			param.Put("statsDiv", "GAME");

			// GAMBLE_CHARACTER_1 and _8 are logged as GAMBLE_CHARACTER_COIN, and _2 and _4 as
			// GAMBLE_CHARACTER_EMERALD. Any other code produces no stats entry.
			if (code == "GAMBLE_CHARACTER_1" || code == "GAMBLE_CHARACTER_8")
				param.Put("code", "GAMBLE_CHARACTER_COIN");
			else
				param.Put("code", "GAMBLE_CHARACTER_EMERALD");
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_GambleCharacter");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_GAMBLE_CHARACTER, result);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_GAMBLE_CHARACTER);
			}
			isLoading = false;
		});
	}
    /// <summary>
    /// charcode needs at least 11 entries. The batch is 11 BuildItemMyUpdt entries, one purchase,
    /// two list refreshes and one stats entry with a fixed code, 15 in all.
    /// </summary>
    public void Req_GambleCharacter10(string code, string[] charcode, NetListener listener)
    {
        if (!SocketCheck()) { listener.OnNetError(-1); return; }
        isLoading = true;

        reqobj = new JsonObject();
        reqarr = new JsonArray();

        for (int i = 0; i < 11; i++)
        {
            req = new JsonObject();
            req.Put(PM_SVC_ID, SVC_SNG);
            req.Put(PM_FUNC_ID, "BuildItemMyUpdt");
            param = new JsonObject();
            param.Put(PM_APP_ID, appId);
            param.Put(PM_USER_KEY, userKey);
            param.Put("dmcCode", svcaID);
            param.Put("state", 0);
            param.Put("code", charcode[i]);
            param.Put("lev", 1);
            param.Put("amount", 1);
            req.Put(PM_PARAMS, param);
            reqarr.Add(req);
        }

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "ItemPurchase");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        param.Put(PM_SVCA_ID, svcaID);
        param.Put("type", 0);
        param.Put("code", code);
        param.Put("lev", 0);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "ItemMyListSelt");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "BuildItemMyListSelt");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put(PM_USER_KEY, userKey);
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        req = new JsonObject();
        req.Put(PM_SVC_ID, SVC_SNG);
        req.Put(PM_FUNC_ID, "GameLogDailyStatsUpdt");
        param = new JsonObject();
        param.Put(PM_APP_ID, appId);
        param.Put("fromUserKey", userKey);
        param.Put("statsDiv", "GAME");
        param.Put("code", "GAMBLE_CHARACTER_EMERALD10");
        req.Put(PM_PARAMS, param);
        reqarr.Add(req);

        reqobj.Put(PM_REQUEST, reqarr);

        Debug.Log("request : " + reqobj.ToJsonStringPretty());
        CheckNetworkTimeStart("Req_GambleCharacter10");
        csock.Request(reqobj, delegate (Json result)
        {
            CheckNetworkTimeEnd();
            Debug.Log("response : " + result.ToJsonStringPretty());
            JsonObject r = (JsonObject)result;
            bool success = r.GetBoolean("success");
            Debug.Log("success=" + success);
            if (success)
            {
                listener.NetComp(PROTOCOL.REQ_GAMBLE_CHARACTER10, result);
            }
            else
            {
                listener.OnNetError(PROTOCOL.REQ_GAMBLE_CHARACTER10);
            }
            isLoading = false;
        });
    }
    /// <summary>
    /// Sends UserGameUpdt2 with chrScore set to code and gameMaxScore "0". Req_UpdateScore uses the
    /// same funcId but sends a score instead.
    /// </summary>
    public void Req_SelectCharacter(string code, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "UserGameUpdt2");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("chrScore", code);
		param.Put("gameMaxScore", "0");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_SelectCharacter");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_SELECT_CHARACTER, result);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_SELECT_CHARACTER);
			}
			isLoading = false;
		});
	}



	/// <summary>
	/// Fetches page 1 of up to 50 messages plus the item list. The callback collects the sender
	/// keys and every mail recKey and passes them to Req_MailListUsersInfo, which marks the listed
	/// mails read and loads the senders' info. isLoading stays set until that step ends.
	/// </summary>
	public void Req_MailList(NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MsgSeltPage");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("pageNo", 1);
		param.Put("pageSize", 50);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_MailList");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				// getResult(r, 0) is the message page. The item list sits at position 1 and is not
				// read here, but it stays available in the response passed on.
				JsonArray mailList = (JsonArray)getResult(r, 0);
				JsonArray userList = new JsonArray();
				JsonArray mailKeyList = new JsonArray();
				ArrayList fromKeyList = new ArrayList();
				for (int i = 0; i < mailList.Size(); i++)
				{
					JsonObject tmp = (JsonObject)mailList.Get(i);
					int fromKey = tmp.GetInt("fromUserKey");
					// Keys of 0 or below are skipped, and fromKeyList drops duplicates while
					// keeping first-seen order. Example: senders 7, 7, 0, 3 give userList [7, 3],
					// while mailKeyList still gets all four recKeys.
					if (fromKey > 0 && !fromKeyList.Contains(fromKey))
					{
						fromKeyList.Add(fromKey);
						userList.Add(fromKey);
					}
					mailKeyList.Add(tmp.GetString("recKey"));
				}
				Debug.Log(userList.ToJsonStringPretty());
				Debug.Log(mailKeyList.ToJsonStringPretty());
				Req_MailListUsersInfo(userList, mailKeyList, result, listener);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_MAILLIST);
				isLoading = false;
			}
		});
	}
	/// <summary>
	/// Sends one EachGameUsersInfo plus one MsgUpdt2 per mail key, so N mails give N+1 entries. On
	/// success the sender keys are attached as "userList" and the whole first response as
	/// "mailList". This method clears isLoading but relies on Req_MailList having set it.
	/// </summary>
	private void Req_MailListUsersInfo(JsonArray list, JsonArray mailList, Json r, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "EachGameUsersInfo");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put("userKeys", list);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		for (int i = 0; i < mailList.Size(); i++)
		{
			req = new JsonObject();
			req.Put(PM_SVC_ID, SVC_SNG);
			req.Put(PM_FUNC_ID, "MsgUpdt2");
			param = new JsonObject();
			param.Put(PM_APP_ID, appId);
			param.Put(PM_USER_KEY, userKey);
			param.Put("recKey", mailList.GetString(i));
			param.Put("state", 1);//0: 저장 1: 읽음 2: 보냄 3: 수신/수락
			req.Put(PM_PARAMS, param);
			reqarr.Add(req);
		}
		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_MailListUsersInfo");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r2 = (JsonObject)result;
			bool success = r2.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				r2.Put("userList", list);
				// The earlier message page travels inside this response, so the listener gets
				// mails, sender info and read updates in one object.
				r2.Put("mailList", r);
				listener.NetComp(PROTOCOL.REQ_FRIEND_MAILLIST, r2);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_MAILLIST);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends MsgUpdt2 with state 3 for the given mail. On success it reloads the mail list with the
	/// same listener, so success reaches the listener as REQ_FRIEND_MAILLIST and failure as
	/// REQ_FRIEND_RECEIVEMAIL.
	/// </summary>
	public void Req_ReceiveMail(string key, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MsgUpdt2");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("recKey", key);
		param.Put("state", 3);//0: 저장 1: 읽음 2: 보냄 3: 수신/수락
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_ReceiveMail");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				Req_MailList(listener);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_RECEIVEMAIL);
				isLoading = false;
			}
		});
	}
	/// <summary>
	/// Sends FriendAccept with accept mapped to "Y" or "N" and maxFriends 40. It then reloads the
	/// mail list just as Req_ReceiveMail does, and failure is also reported as
	/// REQ_FRIEND_RECEIVEMAIL.
	/// </summary>
	public void Req_AcceptFriend(string recKey, bool accept, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "FriendAccept");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("recKey", recKey);
		param.Put("maxFriends", 40);
		param.Put("accept", accept ? "Y" : "N");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_AcceptFriend");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				Req_MailList(listener);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_RECEIVEMAIL);
				isLoading = false;
			}
		});
	}
	/// <summary>
	/// Sends two AppIdRankSelt entries for the same rank code. The first includes userKey and has
	/// no paging; the second omits userKey and asks for page 1 of size 50. Both results come back
	/// in one response.
	/// </summary>
	public void Req_RankingList(NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_RNK);
		req.Put(PM_FUNC_ID, "AppIdRankSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("rankCode", "PANDA_LETV_SCORE");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_RNK);
		req.Put(PM_FUNC_ID, "AppIdRankSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put("rankCode", "PANDA_LETV_SCORE");
		param.Put("pageNo", 1);
		param.Put("pageSize", 50);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_RankingList");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FRIEND_RANKINGLIST, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_RANKINGLIST);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends FriendListSelt2 alone and returns the raw response. Req_StageFriendList, by contrast,
	/// follows up with user info.
	/// </summary>
	public void Req_FriendList(NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "FriendListSelt2");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_FriendList");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FRIEND_FRIENDLIST, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_FRIENDLIST);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Clears and reuses the reqarr and reqobj left by the previous request instead of creating new
	/// ones, so an earlier Req_ method must have built them. The "requests" key is then overwritten
	/// with the refilled array. The batch is a HEART gift message followed by ItemPirodoGiftUpdt.
	/// </summary>
	public void Req_SendHeart(string toUserKey, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;
		reqarr.Clear();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "MsgSendByCode");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		// In this entry PM_USER_KEY carries the recipient and fromUserKey carries the sender, the
		// reverse of most other requests.
		param.Put(PM_USER_KEY, toUserKey);
		param.Put("code", "FRIEND_GIFT_1");
		param.Put("fromUserKey", userKey);
		param.Put("type", 1);//아이템, 하트 발송일때 0:저장 1:발송
		JsonObject tmpObj = new JsonObject();
		tmpObj.Put("amount", 1);
		tmpObj.Put("code", "HEART");
		tmpObj.Put("lev", 0);
		tmpObj.Put("type", 4);//아이템 type 1:일반숫자셋 2:특정레벨셋 4:하트(param엔 반드시 Heart 코드)
		param.Put("attachment", tmpObj);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemPirodoGiftUpdt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("toUserKey", toUserKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_SendHeart");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FRIEND_PASSHEART, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_PASSHEART);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends FriendDel followed by FriendListSelt2, so the response already holds the friend list
	/// as it is after the deletion.
	/// </summary>
	public void Req_DeleteFriend(string usrKey, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "FriendDel");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("friend", usrKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "FriendListSelt2");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_DeleteFriend");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FRIEND_DELETE, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_DELETE);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends AppIdRandomFriendsSelt with count 5 and passes the whole response to the listener.
	/// </summary>
	public void Req_RecommendList(NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "AppIdRandomFriendsSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("count", 5);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_RecommendList");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FRIEND_RECOMMENDLIST, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_RECOMMENDLIST);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends FriendAdd with the given key as "friend" and passes the whole response to the
	/// listener.
	/// </summary>
	public void Req_AddFriend(string friendUserKey, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "FriendAdd");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("friend", friendUserKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_AddFriend");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FRIEND_ADDFRIEND, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_ADDFRIEND);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends userName as usrId and maxFriends as the string "40", whereas Req_AcceptFriend sends
	/// maxFriends as the integer 40.
	/// </summary>
	public void Req_FriendRequest(string key, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "FriendRequest");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("code", "FRIEND_REQUEST");
		param.Put("usrId", userName);
		param.Put("friend", key);
		param.Put("maxFriends", "40");
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_FriendRequest");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_FRIEND_FRIENDREQ, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_FRIEND_FRIENDREQ);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends CoptEvent with two fixed copt codes and the entered coupon as coptEventCode, together
	/// with svcaID and userKey.
	/// </summary>
	public void Req_CheckCoupon(string coupon, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "CoptEvent");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put(PM_USER_KEY, userKey);
		param.Put("coptCode", "LE");
		param.Put("coptServiceCode", "LETV");
		param.Put("coptEventCode", coupon);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_CheckCoupon");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_COUPON_CODE, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_COUPON_CODE);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Builds the reward code by concatenation, so type 2 becomes "TUTORIALSET_2", granted at level
	/// 1.
	/// </summary>
	public void Req_TutorialReward(int type, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "RewardGive");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("rewardCode", "TUTORIALSET_" + type);
		param.Put("rewardLev", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_TutorialReward");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_TUTORIALREWARD, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_TUTORIALREWARD);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Grants the fixed reward code CLOSEBETA_COUPON at level 1.
	/// </summary>
	public void Req_CouponReward(NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "RewardGive");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("rewardCode", "CLOSEBETA_COUPON");
		param.Put("rewardLev", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_CouponReward");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_COUPONREWARD, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_COUPONREWARD);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Grants the given code as a reward at level 1.
	/// </summary>
	public void Req_SpecialEventReward(string code, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "RewardGive");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("rewardCode", code);
		param.Put("rewardLev", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_SpecialEventReward");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_SPECIALEVENT_GIVE, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_SPECIALEVENT_GIVE);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Uses the same code for an ItemPurchase of type 0 and for a RewardGive at level 1, then
	/// refreshes the item list.
	/// </summary>
	public void Req_ProductBuyUpdt(string code, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemPurchase");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put(PM_SVCA_ID, svcaID);
		param.Put("type", 0);
		param.Put("code", code);
		param.Put("lev", 0);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "RewardGive");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		param.Put("rewardCode", code);
		param.Put("rewardLev", 1);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "ItemMyListSelt");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put(PM_USER_KEY, userKey);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_ProductBuyUpdt");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_PRODUCTBUY, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_PRODUCTBUY);
			}
			isLoading = false;
		});
	}
	/// <summary>
	/// Sends SearchUserByPriId with id as priId. Unlike most requests, it sends no userKey.
	/// </summary>
	public void Req_SearchID(string id, NetListener listener)
	{
		if (!SocketCheck()) { listener.OnNetError(-1); return; }
		isLoading = true;

		reqobj = new JsonObject();
		reqarr = new JsonArray();
		req = new JsonObject();
		req.Put(PM_SVC_ID, SVC_SNG);
		req.Put(PM_FUNC_ID, "SearchUserByPriId");
		param = new JsonObject();
		param.Put(PM_APP_ID, appId);
		param.Put("priId", id);
		req.Put(PM_PARAMS, param);
		reqarr.Add(req);

		reqobj.Put(PM_REQUEST, reqarr);

		Debug.Log("request : " + reqobj.ToJsonStringPretty());
		CheckNetworkTimeStart("Req_SearchID");
		csock.Request(reqobj, delegate (Json result)
		{
			CheckNetworkTimeEnd();
			Debug.Log("response : " + result.ToJsonStringPretty());
			JsonObject r = (JsonObject)result;
			bool success = r.GetBoolean("success");
			Debug.Log("success=" + success);
			if (success)
			{
				listener.NetComp(PROTOCOL.REQ_SEARCH_ID, r);
			}
			else
			{
				listener.OnNetError(PROTOCOL.REQ_SEARCH_ID);
			}
			isLoading = false;
		});
	}
	#endregion
	#endregion

	#region Private Method
	/// <summary>
	/// Returns true only when the socket exists and IsRunning reports true. It is public and is
	/// called as the first step of most Req_ methods.
	/// </summary>
	public bool SocketCheck()
	{
		if (csock == null || !csock.IsRunning()) return false;
		return true;
	}
	#endregion



	/// <summary>
	/// networkStart means a measurement is running and networkEnd that its response has arrived.
	/// networkTime is the number of seconds accumulated by Update.
	/// </summary>
	private bool networkStart = false;
	private bool networkEnd = false;
	private float networkTime = 0;
	private string networkApi;

	/// <summary>
	/// Only one measurement exists at a time. A Start resets the count and the label, so if it
	/// comes before Update has reported the previous End, that earlier timing is dropped, as
	/// happens when a callback calls End and then builds a chained request.
	/// </summary>
	private void CheckNetworkTimeStart(string api)
	{
		networkApi = api;
		networkStart = true;
		networkEnd = false;
		networkTime = 0;
	}
	/// <summary>
	/// Only sets a flag; the time is reported on the next Update.
	/// </summary>
	private void CheckNetworkTimeEnd()
	{
		networkEnd = true;
	}

	/// <summary>
	/// Runs every frame: while a measurement is running it adds RealTime.deltaTime, and once End
	/// has been seen it stops and sends the total and the api name to WebLogger once. Example:
	/// frames of 0.016 s with the response arriving after the second frame report 0.048.
	/// </summary>
	private void Update()
	{
		if (networkStart)
		{
			networkTime += RealTime.deltaTime;

			if (networkEnd)
			{
				networkStart = false;
				Singleton<WebLogger>.Instance.SendNetworkTime(networkTime, networkApi);
			}
		}
	}



    #region Common Method
    /// <summary>
    /// Sets the listener used by EventReceived. It must be set before the server pushes a Close or
    /// Inform event.
    /// </summary>
    public void SetListener(NetListener listener)
    {
        eventListener = listener;
    }
    /// <summary>
    /// Reads the top-level "success" flag, the same check each callback makes inline.
    /// </summary>
    public bool IsSuccess(JsonObject jObj)
    {
        return jObj.GetBoolean("success");
    }
    /// <summary>
    /// Walks response.results[index].results.result. index is the position of the sub-request in
    /// the batch that was sent, so getResult(r, 0) is the first one. A response of any other shape
    /// throws InvalidCastException.
    /// </summary>
    public Json getResult(Json response, int index)
    {
        return ((JsonObject)((JsonObject)((JsonArray)((JsonObject)response).Get("results")).Get(index)).Get("results")).Get("result");
    }
    /// <summary>
    /// Counts the entries in the response's "results" array, one for each sub-request that came
    /// back.
    /// </summary>
    public int getSize(Json response)
    {
        return ((JsonArray)((JsonObject)response).Get("results")).Size();
    }
    #endregion


    /// <summary>
    /// Logs every push but forwards only funcId "Close" and "Inform", passing their "params" to
    /// eventListener. Other funcIds are ignored. If SetListener has not run, forwarding either
    /// event throws.
    /// </summary>
    public void EventReceived(Json data)
	{
		print("event received: " + data.ToJsonStringPretty());

		// get the event data and process.
		JsonObject obj = (JsonObject)data;
		string funcId = obj.GetString("funcId");

        switch(funcId)
        {
            case "Close":
                eventListener.NetComp(PROTOCOL.IEVT_NTF_CLOSE, obj.Get("params"));
                break;
            case "Inform":
                eventListener.NetComp(PROTOCOL.IEVT_NTF_INFORM, obj.Get("params"));
                break;
        }
	}
	/// <summary>
	/// Logs the incoming server request and answers it with null.
	/// </summary>
	public Json RequestReceived(Json data)
	{
		print("request received: " + data.ToJsonStringPretty());

		return null;
	}
	/// <summary>
	/// Only prints the stack trace. No listener is told about the exception.
	/// </summary>
	public void ExceptionOccurred(Exception e)
	{
		print(e.StackTrace);
	}
	/// <summary>
	/// Only logs the close. The socket field is not cleared here, so SocketCheck relies on
	/// IsRunning to detect the closed socket.
	/// </summary>
	public void ConnectionClosed()
	{
		print("connection closed.");
	}

}
