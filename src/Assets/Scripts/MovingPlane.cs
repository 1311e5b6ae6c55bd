/*
 * Drives the plane animation between maps. On start it shows the face of the selected character.
 * Its arrival callbacks tell the popup listener to move to the next map or return to the default
 * view.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovingPlane : Context {
	private PopupListener listener;
	
	public GameObject Character;
	public GameObject Tag;
	
	public Sprite[] FaceImg;

    void Start(){
        // Keeps the selected character code up to its first underscore, so the code must contain
        // an underscore.
        string curFriend = Singleton<UserPreference>.Instance.GetSelectCharacter().Substring(0, Singleton<UserPreference>.Instance.GetSelectCharacter().IndexOf("_"));
        Character.GetComponent<Image>().sprite = FaceImg[GetIndex(curFriend)];
        Character.SetActive(true);
        Tag.SetActive(false);
    }
	
	public void SetListener(PopupListener l){
		listener = l;
	}
	
	private int GetIndex(string fp){
	    // Unlisted prefixes fall through to 0 and show the first face.
	    int idx = 0;
	    switch(fp){
            case "LEBAO":
                idx = 0;
                break;
            case "AIBAO":
                idx = 1;
                break;
            case "HOUOI":
                idx = 2;
                break;
            case "LAON":
                idx = 3;
                break;
            case "KORONG":
                idx = 4;
                break;
            case "RALPH":
                idx = 5;
                break;
            case "GOMSIK":
                idx = 6;
                break;
            case "MONGNYANG":
                idx = 7;
                break;
            case "TTACHO":
                idx = 8;
                break;
            default: break;
	    }
	    return idx;
	}
	
	/// <summary>
	/// Hides the face and requests the next map before playing MoveUp. SetListener must have run
	/// before this.
	/// </summary>
	public void ArriveLand(){
	    Character.SetActive(false);
	    listener.Notify(Constants.POPUP_GOTO_NEXT_MAP, null, null);
	    GetComponent<Animator>().Play("MoveUp");
	}
	
	public void ArriveSky(){
	    listener.Notify(Constants.POPUP_GOTO_DEFAULT, null, null);
	}
}
