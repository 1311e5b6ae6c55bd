/*
 * Shows the player's friend list and handles sending a heart to a friend and deleting a friend.
 * Raise notifies the listener and requests the list; NetComp parses the server's friend array into
 * friendList and raises compFriendList, and Update then rebuilds one prefab row per friend under
 * gridLayout. Each row's send and delete buttons issue requests with this popup as the listener. A
 * send reply starts the countdown on the row kept in currentObj, and a delete reply carries a
 * fresh list that is rebuilt the same way. NetComp and OnNetError only set fields; Update acts on
 * them on the next frame.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;
using UnityEngine.UI;
using ArabicSupport;
using TORLATIA.Net.LitJson;

public class FriendPopup : DefaultPopup, NetListener {

	PopupListener listener;
	public GridLayoutGroup gridLayout;				// 친구 그리드 레이아웃
	FriendData<Template>[] friendList = null;		// 친구들 정보 배열{ userKey, 닉네임, 의상, remainTime, dateSend }
	public GameObject NoFriend;						// 친구없음 문구
	AssetBundle galBundle;							// 프로필 이미지 어셋번들

	int friendCnt = 0;
	/// <summary>
	/// Each SendHeart call overwrites this, so the countdown started by a send reply goes to the
	/// row whose button was pressed last.
	/// </summary>
	GameObject currentObj = null;					// Send를 눌러 remainTime을 재생시켜주어야 하는 대상

	bool compFriendList = false;					// 친구리스트 수신
	bool isSendHeart = false;						// 하트요청완료
	bool isNetLoad = false;							// 통신로딩중
	bool isNetErr = false;

	public FriendPopup () {} 

	public void SetFriend(PopupListener l) {
		this.listener = l;
		galBundle = AssetBundleManager.GetAssetBundle(DefaultPopup.ASSET_BUNDLE_GALLERY);
	}

	public override void Raise() {
		listener.Notify(-1, null, null);
		GetFriendList();
	}

	/// <summary>
	/// Every flag is cleared before it is acted on, so each reply is handled exactly once.
	/// </summary>
	void Update() {
		if (compFriendList) {
			compFriendList = false;
			SetFriendList();
		}
		if (isSendHeart) {
			// The countdown always starts from the fixed 43200.0, not from a value in the reply.
			currentObj.GetComponent<RequestFriend>().SetIsTime(true, 43200.0);
			isSendHeart = false;
		}
		if (isNetErr) {
			isNetErr = false;
			listener.Notify(Constants.POPUP_ERROR, null, null);
		}
	}

	// 친구리스트 세팅
	void SetFriendList() {
		DeleteFriendList();
		GameObject friendprefab = Resources.Load("Friend", typeof(GameObject)) as GameObject;
		int cnt = 0;

		for (int i=0; i<friendList.Length; i++) {
			FriendData<Template> data = friendList[i];

			cnt ++;

			GameObject newFriend = Instantiate(friendprefab);
			newFriend.name = "Friend_" + i;
			newFriend.transform.SetParent(gridLayout.transform);
			newFriend.transform.localScale = new Vector3(1f, 1f, 1f);


			Transform[] trans = newFriend.GetComponentsInChildren<Transform>();
			for (int j=0; j<trans.Length; j++) {
				if (trans[j].name == DefaultPopup.ASSET_BUNDLE_CHARACTER) {
					// A code of "DEFAULT" is mapped to the LEBAO_DEFAULT sprite, and any other
					// code is used as it is. For example, "A1" loads "CharacterGallery_A1" from
					// the gallery bundle.
					string characterCode = data.GetCharacterCode() == "DEFAULT" ? "LEBAO_DEFAULT" : data.GetCharacterCode();
					trans[j].gameObject.GetComponent<Image>().sprite = galBundle.LoadAsset("CharacterGallery_" + characterCode, typeof(Sprite)) as Sprite;
				} else if (trans[j].name == "Name") {
					trans[j].gameObject.GetComponent<Text>().text = data.GetName();
				} else if (trans[j].name == "BtnSend") {
					GameObject btn = trans[j].gameObject;
					btn.GetComponent<Button>().onClick.RemoveAllListeners();
					// btn, newFriend and data are declared inside the loop body, so each lambda
					// captures its own row's values.
					btn.GetComponent<Button>().onClick.AddListener(() => { SendHeart(btn, newFriend, data.GetUserKey()); });
					btn.SetActive(data.GetSendDate() > 0 ? false : true);
				} else if (trans[j].name == "BtnDelete") {
					trans[j].gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
					trans[j].gameObject.GetComponent<Button>().onClick.AddListener(() => { DeleteFriend(data.GetUserKey()); });
				} else if (trans[j].name == "RemainTime") {
					if (data.GetSendDate() > 0) {
						trans[j].gameObject.SetActive(true);
						newFriend.GetComponent<RequestFriend>().SetIsTime(true, data.GetSendDate());
					} else {
						trans[j].gameObject.SetActive(false);
					}
				}
			}
		}
		// cnt always ends equal to friendList.Length.
		this.NoFriend.SetActive(cnt == 0);

		// The height covers at least 4 rows. For example, with 6 friends, a cellSize.y of 100 and
		// a spacing.y of 10, the height is 6*100 + 4*10 = 640. Any count from 0 to 3 gives 4*100 +
		// 2*10 = 420.
		int num = friendCnt < 4 ? 4 : (friendCnt);
		float newSize = (num * gridLayout.cellSize.y) + ((num-2) * gridLayout.spacing.y);
		gridLayout.GetComponent<RectTransform>().sizeDelta = new Vector2(533f, newSize);
		// The list is reset to the same top position on every rebuild.
		gridLayout.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -75.5f);

		this.isNetLoad = false;
	}

	/***************************************************************************************************************
	 * [버튼] 친구 하트 요청, 친구 삭제
	 ***************************************************************************************************************/
	public void SendHeart(GameObject btn, GameObject obj, string key) {
		// The button is hidden at once so that the same row cannot send again while the request is
		// pending.
		btn.SetActive(false);
		this.currentObj = obj;
		DefaultPopup.netMgr.Req_SendHeart(key, this);
	}

	/// <summary>
	/// The delete reply carries the updated list, which NetComp reads from result index 1.
	/// </summary>
	public void DeleteFriend(string key) {
		DefaultPopup.netMgr.Req_DeleteFriend(key, this);
	}

	void DeleteFriendList() {
		// The search uses the popup's own hierarchy, so only rows parented under it are destroyed.
		Transform[] trans = this.gameObject.GetComponentsInChildren<Transform>();
		for(int i=0; i<trans.Length; ++i) {
			if (trans[i].name.StartsWith("Friend_"))
				Destroy(trans[i].gameObject);
		}
	}

	void GetFriendList() {
		isNetLoad = true;
		DefaultPopup.netMgr.Req_FriendList(this);
	}

	/***************************************************************************************************************
	 * 통신완료 및 오류
	 ***************************************************************************************************************/
	public void NetComp(int type, Json data) {
		switch(type) {

		case PROTOCOL.REQ_FRIEND_FRIENDLIST:
			
			// The friend array is result index 0 of the list reply.
			JsonArray iList = (JsonArray)DefaultPopup.netMgr.getResult(data, 0);
			friendCnt = iList.Size();
			friendList = new FriendData<Template>[iList.Size()];

			for (int i=0; i<iList.Size(); i++) {
				JsonObject _sData = (JsonObject)iList.Get(i);

				string userKey			= _sData.GetString("userKey");
				string userId			= _sData.GetString("userId");
				string chrScore			= _sData.GetString("chrScore");
				string dateGift			= _sData.GetString("dateGift");

				// A missing dateGift gives 0, which leaves the send button visible. Otherwise the
				// elapsed value is measured against the reply's dateTime and subtracted from
				// 43200.0. For example, 1000 elapsed gives a remaining value of 42200.
				double remainTime		= dateGift == null ? 0.0 : 43200.0 - TimeUtil.GetRecordTime(dateGift, ((JsonObject)data).GetString("dateTime"));

				FriendData<Template> friendData = new FriendData<Template>();
				// The last two fields are always filled with empty strings.
				friendData.SetFriendData(userKey, userId, chrScore, remainTime, string.Empty, string.Empty);

				friendList[i] = friendData;

			}

			compFriendList = true;
			break;

		case PROTOCOL.REQ_FRIEND_PASSHEART:
			// No list data is read here; Update starts the countdown on currentObj.
			isSendHeart = true;
			break;

		case PROTOCOL.REQ_FRIEND_DELETE:

			// This is the same parsing as the list reply, except the array comes from result index
			// 1.
			iList = (JsonArray)DefaultPopup.netMgr.getResult(data, 1);
			friendCnt = iList.Size();
			friendList = new FriendData<Template>[iList.Size()];
			
			for (int i=0; i<iList.Size(); i++) {
				JsonObject _sData = (JsonObject)iList.Get(i);
				
				string userKey			= _sData.GetString("userKey");
				string userId			= _sData.GetString("userId");
				string chrScore			= _sData.GetString("chrScore");
				string dateGift			= _sData.GetString("dateGift");
				
				double remainTime		= dateGift == null ? 0.0 : 43200.0 - TimeUtil.GetRecordTime(dateGift, ((JsonObject)data).GetString("dateTime"));
				
				FriendData<Template> friendData = new FriendData<Template>();
				friendData.SetFriendData(userKey, userId, chrScore, remainTime, string.Empty, string.Empty);
				
				friendList[i] = friendData;
			}
			
			compFriendList = true;
			break;
		}
	}

	/// <summary>
	/// Errors from any other protocol are ignored.
	/// </summary>
	public void OnNetError(int type) {
		switch(type) {
		case PROTOCOL.REQ_FRIEND_FRIENDLIST:
		case PROTOCOL.REQ_FRIEND_PASSHEART:
		case PROTOCOL.REQ_FRIEND_DELETE:
			isNetErr = true;
			break;
		}
	}
	
	/***************************************************************************************************************
	 * 다이얼로그
	 ***************************************************************************************************************/
	public void OpenFriendAddPopup() {
		listener.Notify(Constants.POPUP_CALL_MAKE_FRIEND, null, null);
	}
	
	public void CloseFriend() {
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
}
