/*
 * Plays the startup splash: Awake applies saved sound settings and readies the fade, then Start
 * waits, shows the logo with a fade-in, waits again and moves to the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IntroScene : DefaultScene
{
	public Camera camera;
	public Fade fade;
	public Image bg;
	public Sprite logo;
	// Music variables

	private bool isMute;

	void Awake ()
	{

		Screen.orientation = ScreenOrientation.Portrait;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		ApplicationStateManager.Instance.StartApplication();

		bool[] setting = LocalDataManager.GetSettingData ();
		UserPreference.Instance.UserSettings (setting, false);
		// Saved flags are negated into mute flags, with index 0 for background sound and index 1
		// for effect sound.
		SoundManager.Instance.MuteBgSound (!setting [0]);
		isMute = !setting [1];
		SoundManager.Instance.MuteEffectSound (isMute);

		fade.Initialize ();

	}

	IEnumerator Start ()
	{

		yield return StartSplash ();
	}

	IEnumerator StartSplash ()
	{
		SetPandaResolution ();

		yield return StartCoroutine ("Waitamoment", 0.5f);
		bg.sprite = logo;
		// Not yielded, so the fade-in runs during the following 1.5-second wait.
		StartCoroutine (fade.FadeIn ());

		yield return StartCoroutine ("Waitamoment", 1.5f);
		StartCoroutine (ChangeScene (SCENE_TITLE, fade));
	}

	/// <summary>
	/// Sets the panda resolution.
	/// </summary>
	/// On Android the height is set to screen width / 720 * 1280.
	public void SetPandaResolution ()
	{

		if (Application.platform == RuntimePlatform.Android) {  // android

			// Keeps a 720:1280 aspect, so a width of 1080 gives a height of 1920.
			int screenHeight = (int)(Screen.width / 720.0f * 1280);
			Screen.SetResolution (Screen.width, screenHeight, true);

		}

	}

}
