/*
 * Counts a time in seconds down each frame after SetTime, showing days and hours; when it drops
 * below zero it shows a dash and asks the parent MailPopup to reset its list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeChecker : MonoBehaviour {

	public Text remainTime;
	double timeF;
	bool isPlay = false;

	public void SetTime(double time)
	{
		isPlay = true;
		timeF = time;
	}

	public void Stop()
	{
		remainTime.text = string.Empty;
		isPlay = false;
	}

	void SetText(double time)
	{
		if (time < 0) { 
			remainTime.text = "-";
			isPlay = false;
			gameObject.GetComponentInParent<MailPopup>().ResetList();
		} else {
			int min = (int)time/60;
			int hour = min/60;
			string timeLeft = "剩余 " + hour/24 + "天 "+ hour%24 + "小时"; 
			remainTime.text = timeLeft;
		}
	}
	void Update()
	{
		if (isPlay) { SetText(timeF -= RealTime.deltaTime); }
	}

}
