/*
 * Builds JSON log records about the player and posts them over HTTP to a logging endpoint.
 * Initialize copies four identifiers from NetManager, and each Send* method starts from
 * GetMessageObj, adds its own fields, and hands the compact JSON string to SendLog, which nests it
 * as the string value of a "message" key and posts it in a coroutine. Inventory logging is
 * stateful: SetPreInventory stores an item type, code and a "before" snapshot, and SendItemLog or
 * SendGameLog later takes an "after" snapshot and sends both. Sends are fire-and-forget; only the
 * status code is written to the console.
 */
using Boomlagoon.JSON;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TORLATIA.Net.JsonBase;

public class WebLogger : Singleton<WebLogger> {
    /// <summary>
    /// The endpoint comes from the PANDA_WEBLOG environment variable when it is set, otherwise the
    /// built-in address; it is read once, when the instance is created.
    /// </summary>
    readonly string url = System.Environment.GetEnvironmentVariable("PANDA_WEBLOG") ?? @"http://webportal.example/webportal-api/bigdata/insertLog";

    /// <summary>
    /// Filled by Initialize; until it runs these four fields hold null.
    /// </summary>
    string appId;
    string priId;
    string svcaId;
    string userKey;

    /// <summary>
    /// Snapshots built by SetInventory: the previous one is set only by SetPreInventory, the
    /// current one is overwritten at each item or game log.
    /// </summary>
    JsonObject preInventoryObj = null;
    JsonObject curInventoryObj = null;

    /// <summary>
    /// Item context stored by SetPreInventory and read by SendItemLog.
    /// </summary>
    private string itemType;
    private string itemCode;

    public void Initialize() {
        NetManager net = Singleton<NetManager>.Instance;

        appId = net.GetAppID();
        priId = net.GetPriID();
        svcaId = net.GetSvcaID();
        userKey = net.GetUserKey();
    }

    /// <summary>
    /// The payload arrives already serialized and is nested as a string value beside priId and type
    /// SEND; the pretty-printed result goes through CoordinateMessage before posting.
    /// </summary>
    public void SendLog(string message) {
        JsonObject message1 = new JsonObject();
        message1.Put("priId", priId);
        message1.Put("type", "SEND");
        message1.Put("message", message);
        string msg1 = CoordinateMessage(message1.ToJsonStringPretty());
        StartCoroutine(Post(msg1));
    }

    /// <summary>
    /// Sends the body as raw UTF-8 with a JSON content type and waits for the request inside the
    /// coroutine; the buffered response body is not read, and the request is disposed after its
    /// status code is logged.
    /// </summary>
    private IEnumerator Post(string bodyJsonString) {
        Debug.Log("url : " + url);
        var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(bodyJsonString);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        yield return request.Send();
        Debug.Log("Status Code: " + request.responseCode);
        request.Dispose();
    }

    /// <summary>
    /// Replaces each backslash-brace pair with the bare brace, so \{"a":1\} becomes {"a":1}; other
    /// escapes are left as they are.
    /// </summary>
    string CoordinateMessage(string msg) {
        msg = msg.Replace(@"\{", "{");
        msg = msg.Replace(@"\}", "}");
        return msg;
    }

    /// <summary>
    /// Common fields at the start of every history, item, game and network-time record.
    /// </summary>
    JsonObject GetMessageObj() {
        JsonObject obj = new JsonObject();
        obj.Put("appId", appId);
        obj.Put("svcaId", svcaId);
        obj.Put("userKey", userKey);
        return obj;
    }

    // 아이템 로그 죄초 인벤토리 세팅
    public void SetPreInventory(string type, string code, UserPreference user) {
        // Call this before SendItemLog or SendGameLog so their previousInventory is set; a later
        // call replaces the stored type, code and snapshot.
        itemType = type;
        itemCode = code;
        preInventoryObj = SetInventory(user);
    }

    public void SetCurInventory(UserPreference user) {
        curInventoryObj = SetInventory(user);
    }

    /// <summary>
    /// Reads three currencies and twelve shop-item amounts into a fresh object. Each looked-up key
    /// must be present and hold a ShopItemData&lt;Template&gt;, or the cast or GetAmount call
    /// throws and no snapshot is stored.
    /// </summary>
    JsonObject SetInventory(UserPreference user) {
        JsonObject obj = new JsonObject();
        obj.Put("coin", user.GetCoin());
        obj.Put("emerald", user.GetEmerald());
        obj.Put("heart", user.GetHeart());

        Hashtable shoptable = user.GetShopItemTable();
        int itemAddMove7 = ((ShopItemData<Template>)shoptable["ITEM_ADD_MOVE7"]).GetAmount();
        int itemRemoveBlock = ((ShopItemData<Template>)shoptable["ITEM_REMOVE_BLOCK"]).GetAmount();
        int itemShuffle = ((ShopItemData<Template>)shoptable["ITEM_SHUFFLE"]).GetAmount();
        int itemRemoveObstacle = ((ShopItemData<Template>)shoptable["ITEM_REMOVE_OBSTACLE"]).GetAmount();
        int itemRemoveBomb = ((ShopItemData<Template>)shoptable["ITEM_REMOVE_BOMB"]).GetAmount();
        int itemAddMove5 = ((ShopItemData<Template>)shoptable["ITEM_ADD_MOVE5"]).GetAmount();
        int itemGoldblock = ((ShopItemData<Template>)shoptable["ITEM_GOLDBLOCK"]).GetAmount();
        int itemSpecialblcok = ((ShopItemData<Template>)shoptable["ITEM_SPECIALBLOCK"]).GetAmount();
        int ticketGambleCharacter = ((ShopItemData<Template>)shoptable["TICKET_GAMBLE_CHARACTER"]).GetAmount();
        int ticketGambleCharacterLv3 = ((ShopItemData<Template>)shoptable["TICKET_GAMBLE_CHARACTER_LV3"]).GetAmount();
        int ticketGambleCharacterHigh = ((ShopItemData<Template>)shoptable["TICKET_GAMBLE_CHARACTER_HIGH"]).GetAmount();
        int ticketGambleCharacterLv4 = ((ShopItemData<Template>)shoptable["TICKET_GAMBLE_CHARACTER_LV4"]).GetAmount();

        obj.Put("itemAddMove7", itemAddMove7);
        obj.Put("itemRemoveBlock", itemRemoveBlock);
        obj.Put("itemShuffle", itemShuffle);
        obj.Put("itemRemoveObstacle", itemRemoveObstacle);
        obj.Put("itemRemoveBomb", itemRemoveBomb);
        obj.Put("itemAddMove5", itemAddMove5);
        obj.Put("itemGoldBlock", itemGoldblock);
        obj.Put("itemSpecialBlock", itemSpecialblcok);
        obj.Put("ticketGambleCharacter", ticketGambleCharacter);
        obj.Put("ticketGambleCharacterLv3", ticketGambleCharacterLv3);
        obj.Put("ticketGambleCharacterHigh", ticketGambleCharacterHigh);
        obj.Put("ticketGambleCharacterLv4", ticketGambleCharacterLv4);

        return obj;
    }

    /// <summary>
    /// Records type HISTORY with the caller's route string.
    /// </summary>
    public void SendHistoryLog(string route) {
        JsonObject obj = GetMessageObj();

        obj.Put("type", "HISTORY");
        obj.Put("route", route);
        SendLog(obj.ToJsonString());
    }

    /// <summary>
    /// Takes the current snapshot first, so the record pairs the state stored by SetPreInventory
    /// with the state at this call; type and code come from that earlier call.
    /// </summary>
    public void SendItemLog(UserPreference user) {
        SetCurInventory(user);
        JsonObject obj = GetMessageObj();
        obj.Put("type", itemType);
        obj.Put("code", itemCode);
        obj.Put("previousInventory", preInventoryObj);
        obj.Put("currentInventory", curInventoryObj);
        SendLog(obj.ToJsonString());
    }

    /// <summary>
    /// Like SendItemLog but with no type or code key; the caller's result object is nested under
    /// gameData.
    /// </summary>
    public void SendGameLog(JsonObject resultObj, UserPreference user) {
        SetCurInventory(user);

        JsonObject obj = GetMessageObj();
        obj.Put("previousInventory", preInventoryObj);
        obj.Put("currentInventory", curInventoryObj);
        obj.Put("gameData", resultObj);
        SendLog(obj.ToJsonString());
    }

    // 네트워크 통신시간 로그
    public void SendNetworkTime(float time, string api) {
        // Prints the record to the console before sending, so the timing is visible whatever the
        // post returns.
        JsonObject obj = GetMessageObj();
        obj.Put("type", "NETWORKTIME");
        obj.Put("api", api);
        obj.Put("time", time);
        Debug.Log(obj.ToJsonStringPretty());
        SendLog(obj.ToJsonString());
    }
}
