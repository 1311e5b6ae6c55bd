/*
 * Ends a stage-change animation by destroying its own object and telling the listener to show the
 * character-appear popup.
 */
using UnityEngine;

public class ChangeEffect : Context {
	private PopupListener listener;
	
	public void SetListener(PopupListener l){
		listener = l;
	}
	
	public void AnimEnd(){
		Debug.Log("ChageStage AnimEnd called***");
		Destroy(gameObject);
		listener.Notify(Constants.POPUP_CHAR_APPEAR, null, null);
	}
}
