/*
 * Runs a mailbox popup. Raise asks the server for the mail list, and NetComp parses the reply into
 * friend info and the mailList array, setting compMailList last. Update polls that flag and the
 * error flag, then rebuilds one row per mail from the "Mail" prefab under gridLayout and resizes
 * the grid. Each row's buttons call OnBtnReceive, OnBtnAccept or OnBtnReject with that row's mail.
 * isClicked blocks a second receive request until the list is reloaded or a request is refused on
 * the client.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TORLATIA.Net.JsonBase;

public class MailPopup : DefaultPopup, NetListener {

	private PopupListener listener;

	public GridLayoutGroup gridLayout;

	public GameObject NoMail;
	public Sprite[] itemImg;

	private UserPreference user;
	private PersonalData personal;

	/// <summary>
	/// Maps each friend's player id to a FriendData built from the reply's userList, so a mail's
	/// fromUserKey can be resolved to a name and priId.
	/// </summary>
	private Hashtable infoTbl;
	private MailData<Template>[] mailList;

	/// <summary>
	/// Number of mails in the last reply; sets the grid height in SetMailList().
	/// </summary>
	private int mailCnt;

	/// <summary>
	/// Set by the network reply and consumed by Update, so all row building happens inside Update.
	/// </summary>
	private bool compMailList;

	private bool isNetErr;

	/// <summary>
	/// Guards OnBtnReceive against sending a second receive request; cleared by Raise, by a list
	/// reload in Update, or when a receive is refused on the client.
	/// </summary>
	private bool isClicked;

	/// <summary>
	/// Must be called before Raise, because Raise, Update and the button handlers use listener and
	/// user.
	/// </summary>
	public void SetMail(PopupListener l) {
		this.listener	= l;
		user = Singleton<UserPreference>.Instance;
		personal		= Singleton<PersonalData>.Instance;
	}

	/// <summary>
	/// The listener is told -1 first; then the click guard is cleared and a fresh list is
	/// requested.
	/// </summary>
	public override void Raise() {
		listener.Notify (-1, null, null);

		isClicked 		= false;
		GetMailList ();
	}

	private void GetMailList() {
		DefaultPopup.netMgr.Req_MailList(this);
	}

	/// <summary>
	/// The new-mail flag is cleared and the listener is asked to refresh before the rows are
	/// rebuilt from mailList.
	/// </summary>
	void Update () {
		if (compMailList) {
			compMailList = false;
			isClicked 		= false;
			user.SetNewMail(false);
			listener.Notify(Constants.POPUP_CALL_REFRESH_TAG, null, null);
			SetMailList();
		}

		if (isNetErr) {
			isNetErr = false;
			listener.Notify(Constants.POPUP_ERROR, null, null);
		}
	}

	/// <summary>
	/// Old rows are removed first, then one row is instantiated per mail and its children are set
	/// up by their GameObject names.
	/// </summary>
	private void SetMailList() {
		Debug.Log("SetMailList called");

		DeleteMailList();

        GameObject obj 	= Resources.Load("Mail", typeof(GameObject)) as GameObject;
		int cnt 		= 0;
		for (int i = 0; i < mailList.Length; i++) {
			MailData<Template> data = mailList[i];

			cnt++;

			GameObject msg = (GameObject)Instantiate(obj);
			msg.name = "Msg_" + i;
			// Local scale is reset after parenting so each row keeps unit scale inside the grid.
			msg.transform.SetParent (gridLayout.transform);
			msg.transform.localScale 	= new Vector3(1f, 1f, 1f);

			Transform[] tr = msg.GetComponentsInChildren<Transform>();
	        for (int j = 0; j < tr.Length; j++) {
	            if (tr[j].name == "Item") {
					if (data.GetCode ().Equals ("FRIEND_REQUEST")) {
						tr[j].gameObject.SetActive(false);
					} else {
						// Type 20 mails always use sprite 14. Others map url and amount through
						// getContentIndex, e.g. url "HEART_INFINITE" with amount 120 gives sprite
						// 16.
						tr[j].gameObject.GetComponent<Image> ().sprite = itemImg [data.GetType () == 20 ? 14 : getContentIndex (data.GetUrl (), data.GetAmount ())];

						// A count is drawn only when more than one unit is attached.
						if (data.GetAmount () > 1) {
							tr[j].gameObject.GetComponent<ImageFontTool>().SetNumber(data.GetAmount());
						}
					}
	            } else if (tr[j].name == "TitleReceive") {
					if (data.GetCode ().Equals ("FRIEND_REQUEST")) {
						// Friend requests hide the item icon, so the title is moved left to take
						// its place.
						tr[j].gameObject.transform.localPosition = new Vector3 (-99, 0, 0);
					}
					// When the mail has a sender name, it is prefixed to the title.
					if(data.GetUserName().Equals(string.Empty)) {
		                tr[j].gameObject.GetComponent<Text>().text = data.GetTitle();
					} else {
		                tr[j].gameObject.GetComponent<Text>().text = data.GetUserName() + data.GetTitle();
					}

	            } else if (tr[j].name == "BtnReceive") {
					if (data.GetCode ().Equals ("FRIEND_REQUEST")) {
						tr[j].gameObject.SetActive(false);
					} else {
						tr[j].gameObject.SetActive(true);
	                	// Old listeners are cleared so a click fires only this row's handler.
	                	tr[j].gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
	                	// data is declared inside the loop body, so each lambda captures its own
	                	// row's mail.
	                	tr[j].gameObject.GetComponent<Button>().onClick.AddListener(() => {OnBtnReceive(data);});
					}
	            } else if (tr[j].name == "BtnAccept") {
					if (data.GetCode ().Equals ("FRIEND_REQUEST")) {
						tr[j].gameObject.SetActive(true);
	                	tr[j].gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
	                	tr[j].gameObject.GetComponent<Button>().onClick.AddListener(() => {OnBtnAccept(data);});
					} else {
						tr[j].gameObject.SetActive(false);
					}
	            } else if (tr[j].name == "BtnReject") {
					if (data.GetCode ().Equals ("FRIEND_REQUEST")) {
						tr[j].gameObject.SetActive(true);
	                	tr[j].gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
	                	tr[j].gameObject.GetComponent<Button>().onClick.AddListener(() => {OnBtnReject(data);});
					} else {
						tr[j].gameObject.SetActive(false);
					}
	            } else if (tr[j].name == "RemainTime") {
					tr[j].gameObject.GetComponent<TimeChecker>().SetTime(data.GetRemainTime());
	            }
	        }
		}

		// The empty-mailbox notice shows only when no rows were built.
		NoMail.SetActive (cnt == 0);

		// The grid is sized for at least four rows. With 6 mails, height is 6 cells plus 5
		// spacings, and the content is moved to y = (4 - 6) * 75.5 = -151. With four or fewer
		// mails, the position is left unchanged.
		int max = mailCnt < 4 ? 4 : mailCnt;
		float size = max * gridLayout.cellSize.y + (max - 1) * gridLayout.spacing.y;
		gridLayout.GetComponent <RectTransform>().sizeDelta = new Vector2(533, size);
		if(max > 4) {
			gridLayout.GetComponent <RectTransform>().anchoredPosition 	= new Vector2(0, (4 - max) * 75.5f);
		}
	}

	/// <summary>
	/// Rows are found by their "Msg_" name prefix anywhere under this popup; Destroy removes them
	/// at the end of the frame.
	/// </summary>
	private void DeleteMailList() {
		Transform[] tr = gameObject.GetComponentsInChildren<Transform>();
        for (int j = 0; j < tr.Length; j++) {
			if (tr [j].name.StartsWith ("Msg_")) {
				Destroy (tr[j].gameObject);
			}
		}
	}

	/// <summary>
	/// Maps a reward code to an index into itemImg, so itemImg needs at least 20 sprites for index
	/// 19. Unknown codes, and HEART_INFINITE amounts other than 60, 120 or 180, fall back to 0.
	/// ITEM_SHUFFLE and ITEM_JACKPOT share 13.
	/// </summary>
	private int getContentIndex(string code, int amount) {
		int index;
		switch (code) {
			case "ITEM_ADD_MOVE5" : 			index = 6; break;
			case "ITEM_GOLDBLOCK" : 			index = 7;	break;
			case "ITEM_SPECIALBLOCK" :			index = 8;	break;
			case "ITEM_ADD_MOVE7" : 			index = 9;	break;
			case "ITEM_REMOVE_BLOCK":			index = 10;	break;
			case "ITEM_REMOVE_OBSTACLE":			index = 12;	break;
			case "ITEM_REMOVE_BOMB":			index = 11;	break;
			case "ITEM_SHUFFLE":				index = 13;	break;
			case "ITEM_JACKPOT":				index = 13;	break;
			case "TICKET_GAMBLE_CHARACTER":		index = 4;	break;
			case "TICKET_GAMBLE_CHARACTER_LV3":	index = 5;	break;
			case "TICKET_GAMBLE_CHARACTER_LV4":	index = 18;	break;
			case "TICKET_GAMBLE_CHARACTER_HIGH":index = 19;	break;
			case "COIN":						index = 0;	break;
			case "HEART":						index = 2;	break;
			case "EMERALD":						index = 1;	break;
			case "ROLLKEY":						index = 3;	break;
			case "HEART_INFINITE":
				switch (amount)  {
					case 60 : index = 15;	break;
					case 120 : index = 16;	break;
					case 180 : index = 17;	break;
					default : index = 0; break;
				}
				break;
			default : 							index = 0; break;
		}

		return index;
	}

	/// <summary>
	/// Only re-requests the list; isClicked is cleared when the reply is applied in Update.
	/// </summary>
	public void ResetList() {
		GetMailList ();
	}

	/// <summary>
	/// Heart mails (code FRIEND_GIFT_1 or INVITE_REWARD_0, or type 2 with url HEART) are checked
	/// against the 1004 heart cap. All other mails are checked by attachment code before a receive
	/// request is sent.
	/// </summary>
	public void OnBtnReceive( MailData<Template> d) {
		soundMgr.PlayEffectSound ("UI_Click01");
		UserPreference user = Singleton<UserPreference>.Instance;

		Debug.Log("OnBtnReceive " + d.GetCode());

		if(d.GetCode () == "FRIEND_GIFT_1" || d.GetCode () == "INVITE_REWARD_0" || (d.GetType() == 2 && d.GetUrl() == "HEART")) {
			// This cap check runs before the click guard, so a full heart bag shows its message
			// even while a request is pending.
			if(Singleton<UserPreference>.Instance.GetHeart() < 1004) {
				if (isClicked)
				{
					return;
				}

				// The guard is set before the request and stays set until the list is reloaded.
				isClicked 		= true;
				DefaultPopup.netMgr.Req_ReceiveMail(d.GetRecKey(), this);
			} else {
				JsonObject res	= new JsonObject();
				res.Put("message", "爱心包已满，无法收取更多爱心。");
				listener.Notify(15, res, null);
			}
		} else {
			if (isClicked)
			{
				return;
			}
			isClicked 		= true;
			// Emerald, coin and roll keys are requested without any limit check.
			switch (d.GetAttachmentCode()) {
				case "EMERALD" :
				case "COIN" :
				case "ROLLKEY" :
					DefaultPopup.netMgr.Req_ReceiveMail(d.GetRecKey(), this);
					break;

                case "HEART":
                    // The current hearts plus the mail's amount must stay within 1004. For
                    // example, 1000 + 5 = 1005 is refused, and the guard is cleared so another
                    // mail can be tried.
                    if (user.GetHeart() + d.GetAmount() > 1004)
                    {
                        // 如果爱心上限为1004，
                        isClicked = false;
                        JsonObject res = new JsonObject();
                        res.Put("message", "爱心包已满，无法收取更多爱心。");
                        listener.Notify(15, res, null);
                    }
                    else
                    {
                        DefaultPopup.netMgr.Req_ReceiveMail(d.GetRecKey(), this);
                    }
                    break;
                default:
					try {
						// Other attachments are refused when 99 or more are already owned. If the
						// lookup or cast throws, for example because the code is missing and the
						// entry is null, the request is sent anyway.
						int amount 	= ((ShopItemData<Template>)user.GetShopItemTable()[d.GetAttachmentCode()]).GetAmount();
						if(amount < 99) {
							DefaultPopup.netMgr.Req_ReceiveMail(d.GetRecKey(), this);
						} else {
							isClicked = false;
							JsonObject res	= new JsonObject();
							res.Put("message", "已无法再领取");
							listener.Notify(15, res, null);
						}
					} catch (Exception) {
						DefaultPopup.netMgr.Req_ReceiveMail(d.GetRecKey(), this);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Sends true to accept the friend request; OnBtnReject sends false for the same mail key.
	/// Neither uses the click guard.
	/// </summary>
	public void OnBtnAccept( MailData<Template> d) {
		soundMgr.PlayEffectSound ("UI_Click01");
		DefaultPopup.netMgr.Req_AcceptFriend(d.GetRecKey(), true, this);
	}

	public void OnBtnReject( MailData<Template> d) {
		soundMgr.PlayEffectSound ("UI_Click01");
		DefaultPopup.netMgr.Req_AcceptFriend(d.GetRecKey(), false, this);
	}

	public void CloseMail () {
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}

	/// <summary>
	/// Only the mail list reply is handled here. It is parsed straight away, and the UI work is
	/// left to Update through compMailList.
	/// </summary>
	public void NetComp( int type, Json data ) {
		switch (type) {
		case PROTOCOL.REQ_FRIEND_MAILLIST :
			SetMailList(data);
			break;
		default :
			break;
		}
	}

	/// <summary>
	/// Expects mailList (with dateTime and results), a userList array of player ids, and result 0
	/// as an object keyed by those ids.
	/// </summary>
	private void SetMailList( Json data ) {
		Json mailInfo		= ((JsonObject)data).Get("mailList");
		// The player's items are refreshed from result 1 of mailList.
		personal.SetMyItem(((JsonObject)mailInfo).GetString("dateTime"), DefaultPopup.netMgr.getResult(mailInfo, 1));

		JsonArray friendList= (JsonArray)((JsonObject)data).Get("userList");
		JsonObject infoList	= (JsonObject)DefaultPopup.netMgr.getResult(data, 0);
		
		infoTbl 			= new Hashtable();
		for (int j = 0; j < friendList.Size(); j++) {
			JsonObject eachInfo = (JsonObject)infoList.Get(friendList.GetString(j));
			Debug.Log(eachInfo.ToJsonStringPretty());
			string playerId	= friendList.GetString(j);
			JsonObject best = (JsonObject)eachInfo.Get("eachUserGameSelt");
			string uId		= best.GetString("userId");
			string score	= best.GetString("chrScore");
			string priId	= best.GetString("priId") == null ? string.Empty : best.GetString("priId");

			FriendData<Template> info = new FriendData<Template> ();
			info.SetFriendData (playerId, uId, score, 0, string.Empty, priId);
			// If an id appears twice in userList, the first entry is kept.
			if (!infoTbl.ContainsKey (playerId)) {
				infoTbl [playerId] 	= info;
			}
		}

		JsonArray jsonArray = (JsonArray)DefaultPopup.netMgr.getResult(mailInfo, 0);
		mailCnt 	= jsonArray.Size();
		mailList 	= new MailData<Template>[mailCnt];

		for (int i = 0; i < jsonArray.Size(); i++) {
			JsonObject eachMail 	= (JsonObject)jsonArray.Get(i);
			string recKey 			= eachMail.GetString("recKey");
			// State 0 marks the mail as new.
			bool isNew 				= eachMail.GetInt("state") == 0 ? true : false;
			int type 				= eachMail.GetInt("type");
			string code 			= eachMail.GetString("code");
			string title 			= eachMail.GetString("subject");
			string content 			= eachMail.GetString("msgContents");
			string contentSub		= eachMail.GetString("subContents");
			string contentCode  	= eachMail.GetString("attachmentCode");
			string from 			= eachMail.GetString("fromUserKey");
			int amount			 	= eachMail.GetInt("attachmentAmount");
			string attachCode	 	= eachMail.GetString("attachmentCode");

			string name 			= string.Empty;
			string priId			= string.Empty;

            // Remaining time is computed from the reply's dateTime and the mail's dateEnd, and is
            // later passed to the row's TimeChecker.
            double dt				= TimeUtil.GetRecordTime(((JsonObject)data).GetString("dateTime"), eachMail.GetString("dateEnd"));

			// A fromUserKey of "0" means no sender; any other key is looked up in infoTbl for the
			// name and priId.
			if(!from.Equals("0")) {
				FriendData<Template> fInfo	= (FriendData<Template>)infoTbl[from];
	            name					= fInfo.GetName();
				priId					= fInfo.GetPriId();
			}

			MailData<Template> d 	= new MailData<Template> ();
			d.SetMailData (recKey, isNew, type, title, content, contentSub, contentCode, from, name, dt, amount, code, priId, attachCode);

			mailList [i] = d;
		}
		
		// Set only after mailList is fully filled, so Update never builds rows from a partial
		// array.
		compMailList 					= true;
	}

	/// <summary>
	/// Only mail list failures raise the error flag; errors from other requests are ignored here.
	/// </summary>
	public void OnNetError(int type) {
		switch (type) {
		case PROTOCOL.REQ_FRIEND_MAILLIST :
			isNetErr = true;
			break;
		default :
			break;
		}
	}
}
