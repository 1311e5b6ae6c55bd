using UnityEngine;

public class Plane : Context {
	PopupListener listener;
	
	public void SetPlane(PopupListener l){
        listener = l;
    }
    
    public void OnBtnPlane(){
        listener.Notify(8, null, null);
    }
}
