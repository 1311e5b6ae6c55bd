/*
 * Asks whether to quit. SetAppClose must run first to store the listener and message, because
 * Raise notifies that listener with -1. The yes button quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class AppClosePopup : DefaultPopup
{
    PopupListener listener;

    public Text closeMent;

    public void SetAppClose(string ment, PopupListener l)
    {
        listener = l;

        closeMent.text = ment;
    }

    public override void Raise()
    {
        listener.Notify(-1, null);
    }

    public void OnBtnYes()
    {
        soundMgr.PlayEffectSound("UI_Click01");

        Application.Quit();
    }
}
