/*
 * Shows or hides the cover, then after timeLimit seconds (30 unless set) calls the listener's
 * TimeLimit once, unless the coroutine has stopped before then.
 */
using UnityEngine;
using System.Collections;

public class WaitIcon : MonoBehaviour {
	public GameObject cover;
	public float timeLimit = 30f;

	// the caller ends the wait by destroying this object
	public void StartWait(WaitListener l) {
		cover.SetActive(true);
		StartCoroutine(CheckTimeLimit(l));
	}

	public void StartWaitWithNoCover(WaitListener l) {
		cover.SetActive(false);
		StartCoroutine(CheckTimeLimit(l));
	}

	private IEnumerator CheckTimeLimit(WaitListener l) {
		yield return new WaitForSeconds(timeLimit);
		l.TimeLimit();
	}
}
