/*
 * Shows a hammer or shovel prompt: type 2 keeps only the hammer button and type 4 only the shovel,
 * each wired to Close, which notifies the listener with code 37. Types 1, 3 and 5 only store the
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectObjectPopup : DefaultPopup
{
	private PopupListener listener;
	public Text text;
	public Button btnHammer, btnShovel;

	public void SetMessageType (int type, int cnt, PopupListener l)
	{
		listener = l;
		switch (type) {
		case 1:	// unlock
			break;
		case 2:	// hammer
			text.text = "删除一个块你想要什么";
			btnHammer.onClick.AddListener (() => {
				Close ();
			});
			btnShovel.gameObject.SetActive(false);
			break;
		case 3:
			break;
		case 4:	// shovel
			text.text = "请选择要消除的障碍物!";
			btnShovel.onClick.AddListener (() => {
				Close ();
			});
			btnHammer.gameObject.SetActive(false);
			break;
		case 5: // bomb
			break;
		}
	}



	public void Close ()
	{
        DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (37, null, null);
	}

}
