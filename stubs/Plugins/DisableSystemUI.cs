// Stands in for DisableSystemUI, the Android immersive-mode plug-in: there is no system UI to hide here.
public class DisableSystemUI
{
	public static void DisableNavUI() { }
}
