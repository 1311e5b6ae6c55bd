/*
 * Tells the player the next map can't be opened yet, and sends POPUP_CLOSE once, more than 2
 * seconds after Raise.
 */
using UnityEngine;

public class NextMapCantPopup : DefaultPopup {

	private PopupListener listener;

	private float closeCnt;
	private bool timerStart;

	public void SetNextMapCant(PopupListener l) {
		listener 	= l;
		timerStart 	= false;
	}

	public override void Raise() {
		listener.Notify (-1, null, null);

		this.closeCnt	= 0f;
		this.timerStart	= true;
	}

	void Update() {
		if(timerStart) {
			closeCnt 	+= Time.deltaTime;
			if(closeCnt > 2) {
				timerStart = false;
				listener.Notify(Constants.POPUP_CLOSE, null, null);
			}
		}
	}
}
