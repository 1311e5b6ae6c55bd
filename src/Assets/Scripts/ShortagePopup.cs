/*
 * OK asks the listener for the emerald shop and close sends POPUP_CLOSE, each with a click sound;
 * SetShortage must run first to set the listener and wire both buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShortagePopup : DefaultPopup
{
	private PopupListener listener;
	public Button btnOK, btnClose;

    public void SetShortage (PopupListener l)
    {
        listener = l;
        btnOK.onClick.AddListener(() =>
            {
                GoEmeraldShop();
            });
        btnClose.onClick.AddListener(() =>
            {
                Close();
            });
    }
      
	public void GoEmeraldShop()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (Constants.POPUP_CALL_EMERALD_SHOP, null, null);
	}



	public void Close ()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (Constants.POPUP_CLOSE, null, null);
	}
}
