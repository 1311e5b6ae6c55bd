/*
 * Shows a message from SetMent; closing it loads the title scene and destroys the popup object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerDownPopup : Context
{
	public Text ment;

	public void CloseServerDownPopup ()
	{
		ClosePopup ();
	}

	private void ClosePopup ()
	{
		Application.LoadLevel(SCENE_TITLE);
		Destroy(this.gameObject);
	}

	public void SetMent (string str)
	{
		ment.text = str;
	}

}
