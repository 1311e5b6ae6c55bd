/*
 * Builds a five-stage event map popup from the user's stage table, showing each stage's lock or
 * medal, number tag, reward box and the player's marker. SetEventMap(int, listener) derives the
 * map name and picks the furthest reachable stage with findLastStage. It then lays out the stage
 * prefabs with the parameterless SetEventMap. During layout it records the objects that need
 * effects (ChangeStage, MyCharacter, EffectCharacterAppear) and raises isSetDone, so the next
 * Update plays the medal-change and character-appear animations once. Notify hides the appear
 * effect when the character animation reports back, and back and close actions are forwarded to
 * the listener.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

using TORLATIA;
using TORLATIA.Net;
using TORLATIA.Net.HTTPBase;
using TORLATIA.Net.JsonBase;

public class EventMapPopup : DefaultPopup, PopupListener{

	PopupListener listener;
	GameSetting setting;
	public GameObject StageParent;

	string mapName;
	Hashtable stageTbl;
	string lastStage;
	bool isClear = false;
	bool isSetDone = false;
	bool isAppear = false;
	GameObject MyCharacter;
	GameObject ChangeStage;
	GameObject EffectCharacterAppear;

	/// <summary>
	/// Local X and Y positions of stages 1 to 5 under StageParent, indexed by stage number minus
	/// one, so both arrays need five entries.
	/// </summary>
	int[] locationX = { -156, 140, 5, -141, 142 };
	int[] locationY = { -434, -333, -150, 36, 130 };

	public void SetEventMap(int idx, PopupListener l){
		listener = l;

		setting = Singleton<GameSetting>.Instance;
		// The suffix is the tens digit and the ones digit of idx joined as text: idx 123 gives 123
		// % 100 / 10 = 2 and 123 % 10 = 3, so mapName is "Event_23" and the stage keys run from
		// "STAGE_Event_23_01" to "STAGE_Event_23_05".
		mapName = "Event_" + idx % 100 / 10 + (idx % 10);
		stageTbl = Singleton<UserPreference>.Instance.GetStageTable();

		// lastStage must be known before the layout, because the player marker is placed on it
		// when GameSetting reports no matching clear.
		findLastStage();
		isAppear = false;
		SetEventMap();
	}

	/// <summary>
	/// The back action reports -1 to the listener.
	/// </summary>
	public override void Raise(){
		listener.Notify(-1, null, null);
	}

	//가장 lastStage 찾기
	void findLastStage(){
		// Walks stages 1 to 5 in order and stops at the first match. Stage 1 with state -1 gets
		// fresh info through SetMyStageInfo(0,0,0,0) and is chosen, any stage with state 0 is
		// chosen, and stage 5 with state 1 is chosen and sets isClear. If nothing matches,
		// lastStage keeps its earlier value.
		for (int i = 0; i < 5; i++) {
			// A key missing from stageTbl makes this step throw, since GetState is then called on
			// no data.
			StageData<Template> st = (StageData<Template>)stageTbl ["STAGE_" + mapName + "_0" + (i + 1)];
		
			if (i == 0 && st.GetState () == -1) {
				st.SetMyStageInfo (0, 0, 0, 0);
				lastStage = "STAGE_" + mapName + "_0" + (i + 1);
				break;
			}

			if (st.GetState () == 0) {
				lastStage = "STAGE_" + mapName + "_0" + (i + 1);
				break;
			}

			if (i == 4 && st.GetState () == 1) {
				lastStage = "STAGE_" + mapName + "_0" + (i + 1);
				isClear = true;
				break;
			}
		}
		Debug.Log ("Event Map lastStage : " + lastStage);
	}

	void SetEventMap(){
		// One prefab is loaded and instantiated once for each of the five stages.
		GameObject ev = Resources.Load ("StageEvent", typeof(GameObject)) as GameObject;

		for (int i = 0; i < 5; i++) {
			string stCode = "STAGE_" + mapName + "_0" + (i + 1);
			GameObject stage = Instantiate (ev, ev.transform.position, ev.transform.rotation) as GameObject;
			stage.name = "Stage_" + i;

			stage.transform.SetParent (StageParent.transform);
			stage.transform.localPosition = new Vector3 (locationX [i], locationY [i], (float)0);
			stage.transform.localScale = Vector3.one;

			// StageEvent receives the stage code and the outer listener, not this popup.
			stage.GetComponentInChildren<StageEvent> ().SetStageEvent (stCode, listener);

			StageData<Template> st = (StageData<Template>)stageTbl [stCode];
			// Without arguments GetComponentsInChildren returns only active children, and the
			// branches below dispatch on each child's name.
			Transform[] objs = stage.GetComponentsInChildren<Transform> ();

			for (int j = 0; j < objs.Length; j++) {
				if (objs [j].name.StartsWith ("StageImg")) {
					// A state below 1 shows the default sprite, and a state of 1 or more shows a
					// medal chosen by star count.
					if (st.GetState () < 1) {
						objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Stage_Event_Default", typeof(Sprite)) as Sprite;
					} else {
						// This runs when GameSetting reports a clear of this very stage and holds
						// a grade below the stage's star count, for example grade 1 with 2 stars.
						// A hidden ChangeEffect is then attached under the image with this popup
						// as its listener, and isAppear is raised so Update can play it.
						if (setting.IsClear () && setting.GetCurStageCode () == st.GetCode () && setting.GetCurStageGrade () < st.GetStar ()) {
							GameObject chgEffect = Resources.Load ("ChangeEffect", typeof(GameObject)) as GameObject;
							GameObject chg = Instantiate (chgEffect) as GameObject;
							ChangeStage = chg;
							chg.GetComponent<ChangeEffect> ().SetListener (this);
							chg.transform.SetParent (objs [j]);
							chg.transform.localScale = Vector3.one;
							chg.transform.localPosition = Vector3.zero;
							chg.SetActive (false);

							isAppear = true;

						}

						// Star counts 1, 2 and 3 map to bronze, silver and gold, and any other
						// count keeps the prefab's sprite.
						if (st.GetStar ().Equals (1)) {
							objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Stage_Event_Bronze", typeof(Sprite)) as Sprite;
						} else if (st.GetStar ().Equals (2)) {
							objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Stage_Event_Silver", typeof(Sprite)) as Sprite;
						} else if (st.GetStar ().Equals (3)) {
							objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Stage_Event_Gold", typeof(Sprite)) as Sprite;
						} 
					}
				} else if (objs [j].name == "ShineStage") {
					// The shine is shown only for a state of exactly 1.
					if (st.GetState ().Equals (1)) {
						objs [j].gameObject.SetActive (true);
					} else {
						objs [j].gameObject.SetActive (false);
					}
				} else if (objs [j].name == "StageNum") {
					// The plain number shows while the state is below 1, and StageNumTag and
					// TagNum show only at state 1, so a state above 1 shows neither.
					if (st.GetState () < 1) {
						objs [j].gameObject.SetActive (true);
						objs [j].gameObject.GetComponent<Text> ().text = (i + 1) + "";
					} else {
						objs [j].gameObject.SetActive (false);
					}
				} else if (objs [j].name == "StageNumTag") {
					// The tag background uses the same star-to-medal mapping as the stage image.
					if (st.GetState () == 1) {
						if (st.GetStar ().Equals (1)) {
							objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Back_StageNumber_Bronze", typeof(Sprite)) as Sprite;
						} else if (st.GetStar ().Equals (2)) {
							objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Back_StageNumber_Silver", typeof(Sprite)) as Sprite;
						} else if (st.GetStar ().Equals (3)) {
							objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Back_StageNumber_Gold", typeof(Sprite)) as Sprite;
						} 
						objs [j].gameObject.SetActive (true);

						objs [j].gameObject.SetActive (true);
					} else {
						objs [j].gameObject.SetActive (false);
					}
				} else if (objs [j].name == "TagNum") {
					if (st.GetState () == 1) {
						objs [j].gameObject.SetActive (true);
						objs [j].gameObject.GetComponent<Text> ().text = (i + 1) + "";
					} else {
						objs [j].gameObject.SetActive (false);
					}
				
				} else if (objs [j].name == "BtnReward") {
					// The sprite name uses the second '_'-separated piece of the reward code, so
					// "A_B_C" gives "B". A code without '_' makes the index 1 access throw.
					string s = st.GetRewardCode ().Split ('_') [1];

					// This one piece is renamed to match its sprite file before loading.
					if (s == "CHRACTERLV4") {
						s = "CharacterL4";
					}

					objs [j].gameObject.GetComponent<Image> ().sprite = Resources.Load ("Stage/Reward_Event_" + s, typeof(Sprite)) as Sprite;

					//reward box 숨기기
					if(st.GetStar().Equals(3)){
						objs [j].gameObject.SetActive(false);
					}
					else{
						objs [j].gameObject.SetActive(true);
					}
				} else if (objs [j].name == "MyCharacter") {
					// When GameSetting reports a clear, the marker goes on the next stage with the
					// animate flag true. Otherwise it sits on lastStage with the flag false.
					// MyCharacter keeps the most recently created marker.
					if (setting.IsClear () && setting.GetNextStageCode () == st.GetCode ()) {
						GameObject obj = Resources.Load ("StageMyCharacter", typeof(GameObject)) as GameObject;
						GameObject objC = Instantiate (obj) as GameObject;
						objC.transform.SetParent (objs [j]);
						objC.transform.localPosition = Vector3.zero;
						objC.transform.localScale = Vector3.one;
						objC.GetComponent<StageMyCharacter> ().SetMyCharacter (st, true, this);

						MyCharacter = objC;
					} else if (st.GetCode () == lastStage) {
						GameObject obj = Resources.Load ("StageMyCharacter", typeof(GameObject)) as GameObject;
						GameObject objC = Instantiate (obj) as GameObject;
						objC.transform.SetParent (objs [j]);
						objC.transform.localPosition = Vector3.zero;
						objC.transform.localScale = Vector3.one;
						objC.GetComponent<StageMyCharacter> ().SetMyCharacter (st, false, this);

						MyCharacter = objC;
					}

				} else if (objs [j].name == "AppearEffect") {
					// The appear effect is remembered only on the next stage after a clear, and
					// every appear effect starts hidden until Update shows it.
					if (setting.IsClear () && setting.GetNextStageCode () == st.GetCode ()) {
						Debug.Log (setting.IsClear () && Singleton<GameSetting>.Instance.GetNextStageCode () == st.GetCode ());
					
						EffectCharacterAppear = objs [j].gameObject;
					}
					objs [j].gameObject.SetActive (false);

				}
			}
		}
		// Update picks this up on a following frame.
		isSetDone = true;
	}

	void Update(){
		// The body runs once per layout, because isSetDone is cleared at its end.
		if (isSetDone) {
			if (ChangeStage != null) {
				ChangeStage.SetActive (true);
			}

			if (isAppear) {
				isAppear = false;
				// isAppear is set true only in the branch that creates ChangeStage. The
				// character-appear animation therefore plays only alongside a medal change.
				ChangeStage.GetComponent<Animator> ().Play ("ChangeEffect");

				if (EffectCharacterAppear != null) {
					EffectCharacterAppear.SetActive (true);
					EffectCharacterAppear.GetComponent<Animator> ().Play ("CharApear");
					MyCharacter.GetComponent<StageMyCharacter> ().AppearCharacter ();
				}
			}

			isSetDone = false;
		}
	}

	// 챕터 보상 이펙트 끝.
	public void Notify (int type, Json data, GameObject obj)
	{
		// Only POPUP_CHAR_APPEAR is handled, by hiding the appear effect, and other types are
		// ignored.
		switch (type) {
		case Constants.POPUP_CHAR_APPEAR:
			if (EffectCharacterAppear != null) {
				EffectCharacterAppear.SetActive (false);
			}
			break;
		default:
			break;
		}
	}

	public void CloseEventMapPopup(){
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}


}
