/*
 * Builds the in-game mission panel from a JSON array of type/goal entries and configures and lays
 * out up to four Mission slots. Afterwards it routes counted events to the slots by type and
 * answers whether the missions are cleared. Once a type 1 entry has been read, both clear checks
 * compare the score with that entry's goal instead of reading slot counts.
 */
using UnityEngine;
using TORLATIA;
using TORLATIA.Net.JsonBase;

public class MissionManager : Context {
	public GameObject missionBase;
	public Mission[] missions;
	public Sprite[] missionSprite;
	public Sprite[] completeSprite;

	private int[] missionType;
	private int[] missionGoal;

	private int missionCnt;

	private bool isScoreTypeMission = false;
	private int goalScore = 0;
	
	public void SetMissionData(JsonArray arr){
		missionCnt = arr.Size();
		missionType = new int[missionCnt];
		missionGoal = new int[missionCnt];

		JsonObject temp;
		int mType, mGoal;
		for (int i = 0; i < missionCnt; i++){
			temp = (JsonObject)arr.Get(i);
			mType = temp.GetInt("type");
			mGoal = temp.GetInt("goal");

			if (mType == 1){
				isScoreTypeMission = true;
				goalScore = mGoal;
			}

			missionType[i] = mType;
			missionGoal[i] = mGoal;

			// missions needs a slot for every entry, and both sprite arrays are indexed by type,
			// so each type used must have a sprite at that position.
			missions[i].SetMissionData(mType, missionSprite[mType], completeSprite[mType], mGoal);
		}
		// All four slots are touched and those past missionCnt are hidden, so missions must hold
		// at least four entries.
		for (int i = 0; i < 4; i++){
			if (i < missionCnt) {
				missions[i].gameObject.SetActive(true);
				// Slots sit in two columns at x -35 and 37, and with an odd count the last slot is
				// centered at x 1. Rows are at y 20 and -60 when there are more than two missions,
				// otherwise a single row at -20. Example with three missions: (-35,20), (37,20),
				// (1,-60).
				float cx = (missionCnt % 2 == 1) ? ((i + 1 == missionCnt) ? 1 : - 35 + 72 * (i % 2)) : - 35 + 72 * (i % 2);
                float cy = (missionCnt > 2) ? ((i / 2 == 0) ? 20 : -60) : -20;

				missions[i].transform.localPosition = new Vector3(cx, cy, 0);
			} else {
				missions[i].gameObject.SetActive(false);
			}
		}
	}

	public int[] GetMissionType(){
		return missionType;
	}
	public int[] GetMissionGoal(){
		return missionGoal;
	}
	
	public void CountMission(int type){
		for (int i = 0; i < missionCnt; i++){
			if (missionType[i] == type){
				missions[i].CountMission();
			}
		}
	}

	public bool IsClearAllMission(int score){
		if (isScoreTypeMission){
			return score >= goalScore;
		}
		bool isClear = true;
		for (int i = 0; i < missionCnt; i++){
			isClear = missions[i].IsClear() && isClear;
		}

		return isClear;
	}

	public bool Check(int score){
		if (isScoreTypeMission){
			return score >= goalScore;
		}

		return false;
	}
	
	public void RaiseMission(GameObject popupBase){
		missionBase.transform.SetParent(popupBase.transform);
	}
	
	public void SetBase(){
		missionBase.transform.SetParent(this.transform);
	}
	
	/// <summary>
	/// Returns the remaining count of the last slot with this type, or 0 when no slot has it.
	/// </summary>
	public int GetRemainDropCnt(int type){
	    int cnt = 0;
		for (int i = 0; i < missionCnt; i++){
			if (missionType[i] == type){
				cnt = missions[i].GetRemainCount();
			}
		}
		
		return cnt;
	}
}
