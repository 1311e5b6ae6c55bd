/*
 * Shows the reward view chosen by type and reports to the listener: -1 when raised, and
 * POPUP_CLOSE after the close click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;


public class TutorialRewardPopup : DefaultPopup{
    PopupListener listener;
	private int tutoType;

	public GameObject[] RwdType;


	public void SetTutorial(int type, PopupListener l)
    {
		listener = l;
		tutoType = type;

		// type indexes RwdType directly, and this only activates that entry; no other entry is
		// deactivated here.
		RwdType [tutoType].SetActive (true);
    }

	public override void Raise()
	{
		listener.Notify(-1);
	}

    public void CloseRwdPopup()
    {
        soundMgr.PlayEffectSound("UI_Click01");

		ClosePopup ();
	}

	void ClosePopup(){
		listener.Notify (Constants.POPUP_CLOSE);
	}
}
