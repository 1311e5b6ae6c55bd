/*
 * Shows up to four mission goals, then closes itself. Raise plays a sound and starts a timer, and
 * Update sends code 16 once, after more than 1.5 seconds.
 */
using UnityEngine;

public class MissionInfoPopup : DefaultPopup {

	private PopupListener listener;

	public MissionInfo[] missions;
	private int missionCnt;
	public Sprite[] missionSprite;

	private float closeCnt;
	private bool timerStart;

	/// <summary>
	/// type and goal must be the same length, and each type indexes missionSprite. Entries past
	/// four are ignored.
	/// </summary>
	public void SetMissionInfo(int[] type, int[] goal, PopupListener l) {
		missionCnt 	= type.Length;

		for (int i = 0; i < 4; i++) {
			if(i < missionCnt) {
				missions[i].gameObject.SetActive(true);

				missions[i].SetMissionData (type[i], missionSprite[type[i]], goal[i]);

				// Centres the active slots 100 units apart; with 3 missions, x is -100, 0 and 100.
				float x 	= (1 - missionCnt) * 50 + 100 * i;
				missions[i].transform.localPosition = new Vector3(x, 10f, 0);
			} else {
				missions[i].gameObject.SetActive(false);
			}
		}

		this.listener	= l;
	}

	public override void Raise() {
		listener.Notify (-1, null, null);
        DefaultPopup.soundMgr.PlayEffectSound ("UI_MissionInfo01");

		this.closeCnt	= 0f;
		this.timerStart	= true;
	}

	void Update () {
		if (timerStart) {
			closeCnt += Time.deltaTime;
			if(closeCnt > 1.5f) {
				timerStart 	= false;
				listener.Notify(16, null, null);
			}
		}
	}
}
