/*
 * Error popup whose OK button, wired in SetError, tells the listener to refresh; opening reports
 * -1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ErrorPopup : DefaultPopup {
	private PopupListener listener;
	public Button btnOK;
	
	public void SetError(PopupListener l) {
		listener = l;
		btnOK.onClick.AddListener(() => {
			OK();
			}
		);
	}

	public override void Raise() {
		listener.Notify(-1, null, null);
	}

	public void OK() {
		listener.Notify(Constants.POPUP_REFRESH, null, null);
	}
}
