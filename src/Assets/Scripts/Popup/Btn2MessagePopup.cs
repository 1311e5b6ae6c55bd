/*
 * Message popup with two buttons. OK reports the caller's chosen type together with the earlier
 * popup object, and Close reports POPUP_CLOSE.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class Btn2MessagePopup : DefaultPopup
{
    PopupListener listener;

    public Text ment;
    public Button BtnOK;

    GameObject prePop;

    public void SetMessage(string msg, int type, GameObject prepop, PopupListener l)
    {
        listener = l;

        ment.text = msg;
        prePop = prepop;

        // AddListener appends, so every SetMessage call on the same instance adds one more OK
        // handler, each with its own type.
        BtnOK.onClick.AddListener(() => { OnBtnOK(type); });
    }

    public override void Raise()
    {
        listener.Notify(-1, null);
    }

    public void OnBtnOK(int type)
    {
        soundMgr.PlayEffectSound("UI_Click01");

        listener.Notify(type, null, prePop);
    }

    public void Close()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        listener.Notify(Constants.POPUP_CLOSE, null);
    }
}
