/*
 * Shows the tag and plays its Stamp animation, then after stampTime seconds a coroutine on this
 * object calls StampEnd on the Attendance passed in.
 */
using UnityEngine;
using System.Collections;

public class AttendanceTag : MonoBehaviour {
	public Animator anim;
	public float stampTime = 0.5f;

	public void SetActive(bool isActive) {
		gameObject.SetActive(isActive);
	}

	public void Stamp(Attendance attendance) {
		gameObject.SetActive(true);
		anim.Play("Stamp");
		StartCoroutine(StampEnd(attendance));
	}

	private IEnumerator StampEnd(Attendance attendance) {
		yield return new WaitForSeconds(stampTime);
		attendance.StampEnd();
	}
}
