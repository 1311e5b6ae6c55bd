/*
 * Shows an event or notice image downloaded from a URL and reports its closing to a listener.
 * SetEventPopup stores the settings and starts LoadImage. Closing saves a "not today" choice for
 * events, then tells the listener to recheck for events or just close otherwise.
 */
using UnityEngine;
using System.Collections;
using TORLATIA;
using TORLATIA.Net;
using TORLATIA.Net.HTTPBase;
using TORLATIA.Net.JsonBase;
using System.IO;
using SocketIO;
using UnityEngine.UI;

public class EventPopup : DefaultPopup {

	PopupListener listener;

	public GameObject checkTag;
	public Image EventImg;

	string path;
	string recKey;
	bool isEvent;
	bool loadingComp = false;
	bool todayCheck = false;

	public void SetEventPopup(bool t, string url, string rec, PopupListener l){
		listener = l;
		isEvent = t;
		path = url;
		recKey = rec;
		todayCheck = false;

		checkTag.SetActive (false);
		StartCoroutine("LoadImage");
	}

	public override void Raise(){
		listener.Notify(-1, null, null);
	}

	/// <summary>
	/// On a download error the image keeps its current sprite. On success the sprite covers the
	/// whole texture with a centred pivot.
	/// </summary>
	IEnumerator LoadImage(){
		WWW www = new WWW(path);
		yield return www;
		
		if( www.error == null ){
			EventImg.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f));
		}
		www.Dispose();
	}

	public void CloseBtnEventPopup(){
		Singleton<SoundManager>.Instance.PlayEffectSound ("UI_Click01");
		ClosePopup ();
	}

	public override void ClosePopup(){
		// The today flag is saved under recKey only for events with the box ticked.
		if(isEvent && todayCheck){
			LocalDataManager.SetEventToday(recKey);
		}
		listener.Notify( isEvent ? Constants.POPUP_RECHECK : Constants.POPUP_CLOSE, null, null);
	}

	public void OnBtnNoShow(){
		// The toggle runs before closing, so a first tap marks the event for today and closes at
		// once.
		todayCheck = !todayCheck;
		checkTag.SetActive (todayCheck);
		CloseBtnEventPopup ();
	}
}
