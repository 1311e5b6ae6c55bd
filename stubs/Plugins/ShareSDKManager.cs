// Stands in for ShareSDKManager, the ShareSDK plug-in's share sheet: it prints what would be shared.
using UnityEngine;

public class ShareSDKManager : MonoBehaviour
{
	public void ShowShareList(string title, string text, string url, string imagePath)
	{
		Debug.Log("Share: " + title + " | " + text + " | " + url + " | " + imagePath);
	}
}
