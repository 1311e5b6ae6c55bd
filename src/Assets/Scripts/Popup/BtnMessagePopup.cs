/*
 * Message popup with one button. It shows a text, and OK reports POPUP_CLOSE to the listener;
 * Raise reports -1.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class BtnMessagePopup : DefaultPopup
{
    PopupListener listener;

    public Text ment;
    public Button BtnOK;

    public void SetMessage(string msg, PopupListener l)
    {
        listener = l;

        ment.text = msg;
        BtnOK.onClick.AddListener(() => { Close(); });
    }

    public override void Raise()
    {
        listener.Notify(-1, null);
    }

    public void Close()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        listener.Notify(Constants.POPUP_CLOSE, null);
    }
}
