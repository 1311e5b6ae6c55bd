/*
 * Shows one mission's icon and remaining count. CountMission lowers the count by one but never
 * below zero. At zero the icon switches to the complete sprite and the digits are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA;
using TORLATIA.Util;

public class Mission : Context {
	public ImageFontTool ift;
	public Image type;

	private Sprite mission;
	private Sprite complete;

	private int remainCount;

	public void SetMissionData(int mType, Sprite m, Sprite c, int r){
		mission = m;
		complete = c;
		remainCount = r;

		type.sprite = mission;
		type.SetNativeSize();

		if (mType == 1){
			ift.standardX = 10;
			ift.locY = -50;
		} else {
			ift.standardX = 20;
			ift.locY = -20;
		}

		SetNumber(remainCount);
	}
	public void SetNumber(int num){
		ift.SetNumber(num);

		// This checks the stored remainCount, not num, so callers pass remainCount to keep the
		// number and the icon in step.
		if (remainCount > 0) {
			type.sprite = mission;
		} else {
			type.sprite = complete;
			ift.Invisible();
		}
	}
	public void CountMission(){
		if (remainCount > 0){
			remainCount--;
			SetNumber(remainCount);
		}
	}
	public int GetRemainCount(){
		return remainCount;
	}

	public bool IsClear(){
		return remainCount == 0;
	}
}
