/*
 * Pause dialog whose three buttons each play a click sound and send a fixed code to the listener
 * passed to SetListener. The buttons get their handlers only there, and a second call adds a
 * duplicate set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PausePopup : DefaultPopup {

	PopupListener listener;

	public Button btnContinue;
	public Button btnRetry;
	public Button btnExit;

	public void SetListener(PopupListener l){
		listener = l;

		btnContinue.onClick.AddListener (delegate {
			Close();
		});

		btnRetry.onClick.AddListener (delegate {
			Retry();
		});

		btnExit.onClick.AddListener (delegate {
			Exit();
		});
	}

	public void Close(){
		soundMgr.PlayEffectSound("UI_Click01");

		listener.Notify (Constants.POPUP_CLOSE, null, null);
	}

	public void Retry(){
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify (24, null, null);
	}

	public void Exit(){
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify (23, null, null);
	}
}
