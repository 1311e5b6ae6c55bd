/*
 * Counts down a wait before a friend request can be sent again. While it runs it shows hours and
 * minutes; once it ends it shows the send button instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequestFriend : MonoBehaviour {
	private bool isTime;
	
	public GameObject RemainTime;
	public GameObject BtnSend;
	
	private double remainTime;
	
	private int remainSeconds;


	// Update is called per frame
	void Update () {
	    if (isTime){
	        FlowTime();
	    }	
	}
	
	private void FlowTime(){
	    // Unscaled time keeps the countdown running even when Time.timeScale is changed.
	    remainTime -= Time.unscaledDeltaTime;
	    if (remainTime < 0){
	        isTime = false;
	        remainTime = 180;
	        RemainTime.SetActive(false);
	        BtnSend.SetActive(true);
	    }
	    
        else {
	        // Below zero the timer stops, reloads 180, hides the time and shows the send button.
	        // Otherwise it refreshes the display each frame.
	        remainSeconds = (int)remainTime;
            RemainTime.SetActive(true);
	        BtnSend.SetActive(false);
            SetTime();
	    }
	}
	
	public void SetIsTime(bool t, double rTime){
	    remainTime = rTime; 
	    BtnSend.SetActive(false);
	    isTime = t;
	}
	
	public void SetTime(){
		isTime = true;

		// Seconds are dropped from the display: 3725 seconds shows as "01:02".
		string hours = "" + (remainSeconds / 3600);
		if (hours.Length < 2) hours = "0" + hours;
		
		string minutes = "" + ((remainSeconds % 3600) / 60);
		if (minutes.Length < 2) minutes = "0" + minutes;
		
		RemainTime.GetComponent<Text>().text = hours + ":" + minutes;
	}
}
