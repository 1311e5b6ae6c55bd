/*
 * Exit confirmation in which both buttons play a click sound and forward the choice to the
 * listener, cancel as POPUP_CLOSE and yes as code 65.
 */
using UnityEngine;

public class ExitPopup : DefaultPopup {

	PopupListener listener;

	public void SetExit(PopupListener l){
		listener = l;
	}

	public override void Raise(){
		listener.Notify(-1, null, null);
	}


	public void CloseExitPopup(){
		soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (Constants.POPUP_CLOSE, null, null);
	}

	public void OnBtnYes(){
		soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (65, null, null);
	}
}
