/*
 * Shows a text message that closes itself: SetMessage sets the text and listener, Raise starts a
 * timer, and Update sends POPUP_CLOSE once, after more than 2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : DefaultPopup {

	private PopupListener listener;

	public Text ment;

	private float closeCnt;
	private bool timerStart;

	public void SetMessage(string m, PopupListener l) {
		ment.text	= m;
		this.listener 	= l;
	}

	public override void Raise() {
		listener.Notify (-1, null, null);

		this.closeCnt	= 0f;
		this.timerStart	= true;
	}

	void Update () {
		if (timerStart) {
			closeCnt += Time.deltaTime;
			if(closeCnt > 2) {
				timerStart 	= false;
				listener.Notify(Constants.POPUP_CLOSE, null, null);
			}
		}
	}
}
