using UnityEngine;

public class ApplicationStateManager : Singleton<ApplicationStateManager>
{
	private static bool upper44 = false;
	
	private static bool autoLogout = false;
	
	private bool browser;
	
	public delegate void OnApplicationFocusEvent(bool focus);
	public static event OnApplicationFocusEvent AfterApplicationFocus = delegate{};

    public void StartApplication() 
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			string os = SystemInfo.operatingSystem;
			try
			{
				string[] ver = os.Substring(11).Split(' ')[0].Split('.');
				int a = int.Parse(ver[0]);
				int b = ver.Length > 1 ? int.Parse(ver[1]) : 0;
				Debug.Log(a + " / " + b + " / " + ApplicationChrome.dimmed);
				if(a > 4 || (a == 4 && b >= 4))
				{
					upper44 = true;
					ApplicationChrome.statusBarState = ApplicationChrome.States.Hidden;
					ApplicationChrome.navigationBarState = ApplicationChrome.States.Hidden;
				}
			} catch
			{
			}
		}
		
		DisableNavUI();
	}
	
	public void OpenBrowser(string url)
	{
		#if UNITY_ANDROID
		browser = true;
		#endif
		Application.OpenURL(url);
	}
	
	private void OnApplicationFocus(bool focus) 
	{
		AfterApplicationFocus(focus);
	}
	
	public void DisableNavUI()
	{
		if(upper44)
		{
			DisableSystemUI.DisableNavUI();
		}
	}
}
