using UnityEngine;
using System.Collections;
using System.IO;

// The stage chosen in the lobby, its result for the way back, and the puzzle tuning.
public class GameSetting : Singleton<GameSetting> {
	// tuning (TouchManager, SpotManager)
	public int touchReactRange = 50;	// squared drag distance (px) that makes a move
	public int diagonalAngle = 30;		// degrees of each diagonal direction
	public int dropStartSpeed = 300;	// px per second
	public int dropEndSpeed = 1500;
	public int accelStartSpeed = 5;
	public int accelSpeed = 1;
	public float burstFreezeTime = 0.3f;
	public float sideFreezeTime = 0.1f;

	public bool isEnterGame;
	public bool isMapEvent;
	public bool isHeartUnlimit;
	public string currentTestMap = string.Empty;	// map file of the map test, under persistentDataPath

	private string curStageCode = string.Empty;
	private string nextStageCode = string.Empty;
	private string curStageReward = string.Empty;
	private int curStageGrade;
	private float curCharAbility;
	private int stageNo;
	private int stageType;	// 0 none, 1 retry, 2 next, 3 exit
	private int stageState;
	private bool isClear;
	private string startTime = string.Empty;
	private bool[] useItem = new bool[3];
	private Hashtable challenger = new Hashtable();

	public void Initialize() {
		SetStageCode(string.Empty, string.Empty, string.Empty, 0, 0);
		stageNo = 0;
		stageType = 0;
		stageState = 0;
		isClear = false;
		startTime = string.Empty;
		useItem = new bool[3];
		challenger = new Hashtable();
		isEnterGame = false;
		isMapEvent = false;
	}

	public void SetStageCode(string cur, string next, string reward, int grade, float charAbility) {
		curStageCode = cur;
		nextStageCode = next;
		curStageReward = reward;
		curStageGrade = grade;
		curCharAbility = charAbility;
	}

	public string GetCurStageCode() {
		return curStageCode;
	}

	public string GetNextStageCode() {
		return nextStageCode;
	}

	public string GetCurStageReward() {
		return curStageReward;
	}

	public int GetCurStageGrade() {
		return curStageGrade;
	}

	public float GetCurCharAbility() {
		return curCharAbility;
	}

	public void SetChallenger(Hashtable tbl) {
		challenger = tbl;
	}

	public void SetStageNo(int no) {
		stageNo = no;
	}

	public int GetStageNo() {
		return stageNo;
	}

	public void SetStageType(int type) {
		stageType = type;
	}

	public int GetStageType() {
		return stageType;
	}

	public void SetStageState(int state) {
		stageState = state;
	}

	public int GetStageState() {
		return stageState;
	}

	public void SetClear(bool clear) {
		isClear = clear;
	}

	public bool IsClear() {
		return isClear;
	}

	public void SetStartTime(string time) {
		startTime = time;
	}

	public string GetStartTime() {
		return startTime;
	}

	public void SetUseItem(bool[] items) {
		useItem = items;
	}

	public bool[] GetUseItem() {
		return useItem;
	}

	// json text of the test map, or empty when no map test runs
	public string GetTestMap() {
		if (currentTestMap.Length == 0) {
			return string.Empty;
		}
		string path = Path.Combine(Application.persistentDataPath, currentTestMap);
		return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}
}
