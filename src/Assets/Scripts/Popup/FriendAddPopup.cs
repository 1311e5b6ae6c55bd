/*
 * Friend-adding popup with three tabs: the player's QR code, an ID search with sharing, and a
 * server recommendation list, plus QR scanning through a separate device object. Requests go
 * through netMgr with this popup as the NetListener. NetComp and OnNetError only store results and
 * flags, and Update turns these into UI changes or listener notifications on its next frame.
 * isNetLoad is raised while a recommend, friend or add request is pending, and it blocks tab
 * switching. SetFriend must run before the popup is raised, because it sets the listener, the user
 * and the QR callback.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using TORLATIA.Net;
using TORLATIA.Net.JsonBase;

public class FriendAddPopup : DefaultPopup, NetListener {
	PopupListener listener;
	UserPreference user;
	ShareSDKManager ssdkMgr;

	public Image btnQR;
	public Image btnSearch;
	public Image btnRecommend;

	public Sprite[] tabQRSprite;
	public Sprite[] tabSearchSprite;
	public Sprite[] tabRecommendSprite;

	public GameObject tabQR;
	public GameObject tabSearch;
	public GameObject tabRecommend;

	public GameObject[] recommendList;
	public GameObject[] btnRequest;

	public Text searchID;
	public GameObject searchPopup;
	public GameObject searchSuccess;
	public GameObject searchFailure;
	public Text searchMent;

	public Text myID;
	public GameObject shareCover;

	//qr code
	public RawImage qrCodeImage;
	public QRCodeEncodeController QREController;

	GameObject deviceCamera;
	Canvas canvas;

	GameObject ui;
	GameObject device;
	string searchUserKey;
	string searchName;
	string myUserID;
	string scanUserKey;

	AssetBundle galBundle;

	FriendData<Template>[] dataList;
	bool compRecommendList = false;
	bool isNetLoad = false;
	bool compSearch = false;
	bool isSuccess = false;
	bool isNetErr = false;
	bool isAddComp = false;
	bool isAddFail = false;

	/// <summary>
	/// ui and device are swapped active while scanning. The QR callback is subscribed here, and the
	/// share cover is shown when the user has no share record.
	/// </summary>
	public void SetFriend(GameObject obj, PopupListener l){
		ui = GameObject.Find ("UI");
		device = obj;
		GameObject share = Instantiate(Resources.Load("ShareSDK")) as GameObject;
		share.transform.SetParent(transform);
		ssdkMgr = share.GetComponent<ShareSDKManager>();

		user = Singleton<UserPreference>.Instance;
		listener = l;
		galBundle = AssetBundleManager.GetAssetBundle (ASSET_BUNDLE_GALLERY);

		if (QREController != null) {
			QREController.onQREncodeFinished += qrEncodeFinished;
		}

		shareCover.SetActive (!user.IsExistShare());

	}

	/// <summary>
	/// Clears isNetLoad so the QR tab can open, which then encodes a fresh code.
	/// </summary>
	public override void Raise(){
		listener.Notify(-1, null, null);

		isNetLoad = false;

		OpenTabQR();
	}


	void Update(){
		// Each flag is cleared before use, so every network result is applied once.
		if(compSearch){
			compSearch = false;
			searchPopup.SetActive (true);
			searchSuccess.SetActive (isSuccess);
			searchFailure.SetActive (!isSuccess);
			if (isSuccess) {
				// On success the confirmation message includes the found user's name.
				searchMent.text = "确定向" + searchName+"发送好友请求吗？";
			}
		}

		if(compRecommendList){
			compRecommendList = false;
			SetRecommendList();
		}

		if (isNetErr) {
			isNetErr = false;
			listener.Notify (Constants.POPUP_ERROR, null, null);
		}

		// Both add outcomes clear isNetLoad and send code 15 with a "message" text, and the
		// success text names the scanned key.
		if (isAddComp) {
			isAddComp = false;
			isNetLoad = false;
			JsonObject obj = new JsonObject();
			obj.Put("message", "已与"+scanUserKey+"成为好友");
			listener.Notify (15, obj, null);
		}

		if (isAddFail) {
			isAddFail = false;
			isNetLoad = false;

			JsonObject obj = new JsonObject();
			obj.Put("message", "添加好友失败，请稍后重试！");
			listener.Notify (15, obj, null);
		}
	}

	void SetQRCode(){
		// Uses the same "UserKey:" prefix that FinishScan looks for. Encode's return value is
		// unused, and the texture arrives through qrEncodeFinished.
		string userKeyStr = "UserKey:"+netMgr.GetUserKey();

		// Encode
		int result = QREController.Encode(userKeyStr);
	}

	//qr code
	void qrEncodeFinished(Texture2D tex){
		if(tex != null){
			int width = tex.width;
			int height = tex.height;
			float whRatio = (float) width / (float) height;

			// The width is fixed at 320 and the height follows the aspect, so a 400x200 texture
			// gives ratio 2 and a 320x160 image. A null texture leaves the image unchanged.
			qrCodeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(320, 320 / whRatio);
			qrCodeImage.texture = tex;
		} else {
		}
	}

	public void CancleScan(){
		ui.SetActive (true);
		device.SetActive (false);

	}

	public void FinishScan(string text){
		ui.SetActive (true);
		device.SetActive (false);


		// The key is everything after the first colon in the scanned text, so "UserKey:abc" gives
		// "abc". Text without "UserKey:" shows the add-failure message on the next Update.
		if(text.Contains("UserKey:")){
			scanUserKey = text.Substring(text.IndexOf(":")+1);

			//친구 신청 보내기
			isNetLoad = true;
			netMgr.Req_AddFriend (scanUserKey, this);
		}
		else{
			isAddFail = true;
		}
	}

	void SetMyID(){
		myUserID = netMgr.GetPriID ();
		// Drops everything up to and including "ALI_", so "ALI_12345" becomes "12345". Without
		// "ALI_", IndexOf returns -1 and the first three characters are dropped.
		myUserID = myUserID.Substring (myUserID.IndexOf ("ALI_") + 4);
		myID.text = myUserID;
	}

	void SetRecommendList(){
		ResetRequestButton ();

		// Fills only as many slots as both arrays allow, and slots past the data stay hidden from
		// DeleteRecommendList.
		for (int i = 0; i < recommendList.Length && i < dataList.Length; i++) {
			FriendData<Template> data = dataList [i];
			recommendList [i].SetActive (true);
			Transform[] objs = recommendList [i].GetComponentsInChildren<Transform> ();
			for (int j = 0; j < objs.Length; j++) {
				if (objs [j].name == ASSET_BUNDLE_CHARACTER) {
					// A "DEFAULT" character code loads the LEBAO_DEFAULT gallery sprite.
					string s = data.GetCharacterCode () == "DEFAULT" ? "LEBAO_DEFAULT" : data.GetCharacterCode ();
					objs [j].gameObject.GetComponent<Image> ().sprite = galBundle.LoadAsset ("CharacterGallery_" + s, typeof(Sprite)) as Sprite;
				} else if (objs [j].name == "Name") {
					objs [j].gameObject.GetComponent<Text> ().text = data.GetName ();
				} else if (objs [j].name == "BtnRequest") {
					// The index is copied so that each click handler keeps its own slot number
					// instead of sharing the loop variable i.
					int n = i;
					btnRequest[n] = objs [j].gameObject;
					// Old handlers are removed so that refilling the list does not stack them.
					objs [j].gameObject.GetComponent<Button> ().onClick.RemoveAllListeners ();
					objs [j].gameObject.GetComponent<Button> ().onClick.AddListener (delegate() {
						SendRequest (n, data.GetUserKey ());
					});

				}
				recommendList [i].SetActive (true);

			}
		}

		isNetLoad = false;
	}

	void GetRecommendList(){
		DeleteRecommendList ();

		isNetLoad = true;
		netMgr.Req_RecommendList (this);


	}

	void DeleteRecommendList(){
		for (int i = 0; i < recommendList.Length; i++) {
			recommendList [i].SetActive (false);
		}

	}

	void ResetRequestButton(){
		// Loops over recommendList's length but indexes btnRequest, so btnRequest needs at least
		// as many entries.
		for (int i = 0; i < recommendList.Length; i++) {
			btnRequest [i].SetActive (true);
		}
	}

	public void SendRequest(int idx, string key){

		// Hiding the button first leaves that slot with no way to resend.
		btnRequest [idx].SetActive (false);

		isNetLoad = true;
		netMgr.Req_FriendRequest (key, this);

	}

	public void NetComp(int type,  Json data){
		switch (type) {
		case PROTOCOL.REQ_FRIEND_RECOMMENDLIST:
			// Each entry keeps userKey, userId and chrScore, and the remaining FriendData fields
			// get zero and empty strings.
			JsonArray dataArray = (JsonArray)netMgr.getResult (data, 0);
			dataList = new FriendData<Template>[dataArray.Size()];
			
			for(int i=0;i<dataArray.Size();i++){
				JsonObject resultdata = (JsonObject)dataArray.Get (i);
				
				string key = resultdata.GetString ("userKey");
				string id = resultdata.GetString ("userId");
				string cScore = resultdata.GetString ("chrScore");
				
				FriendData<Template> friend = new FriendData<Template> ();
				friend.SetFriendData (key, id, cScore, (double)0, string.Empty, string.Empty);
				dataList [i] = friend;
				
			}
			compRecommendList = true;

			break;
		case PROTOCOL.REQ_FRIEND_FRIENDREQ:
			isNetLoad = false;
			break;
		case PROTOCOL.REQ_SEARCH_ID:
			JsonObject checkData = (JsonObject)netMgr.getResult (data, 0);
			// A "user" value of "nodata" means no match. Otherwise the key and name are kept for
			// OnBtnSearchRequest and the message.
			if(checkData.GetString("user").Equals("nodata")){
				isSuccess = false;
			}
			else{
				isSuccess = true;
				searchUserKey = checkData.GetString("userKey");
				searchName = checkData.GetString("name");
			}
			compSearch = true;
			break;
		case PROTOCOL.REQ_FRIEND_ADDFRIEND:
			isAddComp = true;
			break;
		default:
			break;
		}
	}

	// 오류 팝업
	public void OnNetError (int type)
	{
		// Recommend-list and search errors raise the error popup through Update. A failed friend
		// request only unblocks the tabs, and a failed add shows the failure message.
		switch (type) {
			case PROTOCOL.REQ_FRIEND_RECOMMENDLIST:
			case PROTOCOL.REQ_SEARCH_ID:
				isNetErr = true;
			break;

			case PROTOCOL.REQ_FRIEND_FRIENDREQ:
				isNetLoad = false;
			break;

			case PROTOCOL.REQ_FRIEND_ADDFRIEND:
				isAddFail = true;
			break;

			default:
			break;
		}
	}
	 
	//탭버튼 함수
	public void OpenTabQR(){
		if (isNetLoad) {
			return;
		}
		// In all three tab methods, index 0 holds the selected sprite and index 1 the unselected
		// one.
		btnQR.sprite = tabQRSprite [0];
		btnSearch.sprite = tabSearchSprite [1];
		btnRecommend.sprite = tabRecommendSprite [1];


		tabQR.SetActive (true);
		tabSearch.SetActive (false);
		tabRecommend.SetActive (false);

		SetQRCode ();
	}

	public void OpenTabSearch(){
		if (isNetLoad) {
			return;
		}
		btnQR.sprite = tabQRSprite [1];
		btnSearch.sprite = tabSearchSprite [0];
		btnRecommend.sprite = tabRecommendSprite [1];

		tabQR.SetActive (false);
		tabSearch.SetActive (true);
		tabRecommend.SetActive (false);

		SetMyID ();


	}

	public void OpenTabRecommend(){
		if (isNetLoad) {
			return;
		}
		btnQR.sprite = tabQRSprite [1];
		btnSearch.sprite = tabSearchSprite [1];
		btnRecommend.sprite = tabRecommendSprite [0];

		tabQR.SetActive (false);
		tabSearch.SetActive (false);
		tabRecommend.SetActive (true);

		//추천 리스트 받아오기
		GetRecommendList ();


	}

	//팝업 닫기
	public void CloseFriendAdd(){
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}

	public void OnBtnScanQR(){
		// Hides the main UI and hands this popup to the Device component on the scanner object.
		ui.SetActive (false);
		device.SetActive (true);
		device.GetComponent<Device> ().SetDevice (this);
	}

	public void OnBtnSearchID(){
		// Adds back the "ALI_" prefix that SetMyID strips, so the typed ID is the short form.
		netMgr.Req_SearchID ("ALI_" + searchID.text, this);
	}

	public void OnBtnSendID(){

		ShareSDKData<Template> data = user.GetShareSDKTable("Request");

		string t = data.GetTitle();
		string l = data.GetLinkUrl();
		string i = data.GetImageUrl();

		string c = data.GetText();
		// String.Replace swaps every "ID" in the share text for the player's name.
		c = c.Replace("ID", user.GetName());

		ssdkMgr.ShowShareList(t, c, l, i);

	}

	public void OnBtnSearchRequest(){
		// Uses the key from the last successful search.
		netMgr.Req_FriendRequest (searchUserKey, this);
	}

	public void OnBtnSearchClose(){
		searchPopup.SetActive (false);
	}
}
