/*
 * Forwards a tap on the plane button to the listener as a map-reselect request. SetPlane supplies
 * that listener.
 */
using UnityEngine;

public class Plane : Context {
	PopupListener listener;
	
	public void SetPlane(PopupListener l){
        listener = l;
    }
    
    public void OnBtnPlane(){
        listener.Notify(Constants.POPUP_RECALL_SELECT_MAP, null, null);
    }
}
