/*
 * Edits the user's sound and push settings on a working copy from UserPreference. Each toggle
 * flips one entry, applies a mute right away for the sound entries, and redraws the buttons. The
 * copy is stored back only when the popup is closed. Other buttons just forward requests to the
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingPopup : DefaultPopup
{
	private PopupListener listener;
	private UserPreference user;

	public GameObject BGM;
	public GameObject Effect;
	public GameObject Push;
	public GameObject Term;

	public Sprite[] BtnOnoff;

	/// <summary>
	/// Working copy: index 0 is BGM, 1 is effect sound and 2 is push.
	/// </summary>
	bool[] setting;

	public void SetSetting (PopupListener l)
	{
		listener = l;
		user = Singleton<UserPreference>.Instance;
		SetSettingPopup ();
	}

	private void SetSettingPopup ()
	{
		setting = user.GetUserSettings ();
		SetButton ();
	}

	private void SetButton ()
	{
		Debug.Log ("SetButton Called!!");
		// BtnOnoff[0] marks an enabled setting and BtnOnoff[1] a disabled one.
		BGM.GetComponent<Image> ().sprite = setting [0] ? BtnOnoff [0] : BtnOnoff [1];
		Effect.GetComponent<Image> ().sprite = setting [1] ? BtnOnoff [0] : BtnOnoff [1];
		Push.GetComponent<Image> ().sprite = setting [2] ? BtnOnoff [0] : BtnOnoff [1];
	}

    public override void Raise()
    {
        listener.Notify(-1, null, null);
    }

	public void CloseSettingPopup ()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		user.UserSettings (setting, true);				// 셋팅파일 저장
		listener.Notify (Constants.POPUP_CLOSE, null, null);
	}

	public void OnBtnBGM ()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		setting [0] = !setting [0];
	
		// True means sound on, so the mute call gets the negation.
		Singleton<SoundManager>.Instance.MuteBgSound (!setting [0]);
		SetButton ();
	}

	public void OnBtnEffect ()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		setting [1] = !setting [1];

		Singleton<SoundManager>.Instance.MuteEffectSound (!setting [1]);
		SetButton ();
	}

	public void OnBtnPush ()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		// Push has no immediate effect here; it is only saved on close.
		setting [2] = !setting [2];
		SetButton ();
	}

	public void OnBtnTerms ()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (Constants.POPUP_CALL_TERMS, null, null);
	}

    public void OnBtnCoupon()
    { 
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
        listener.Notify(Constants.POPUP_CALL_COUPON, null, null);
    }

	public void OnBntLogout ()
	{
		DefaultPopup.soundMgr.PlayEffectSound ("UI_Click01");
		listener.Notify (Constants.POPUP_CALL_LOGOUT, null, null);
	}
		
}
