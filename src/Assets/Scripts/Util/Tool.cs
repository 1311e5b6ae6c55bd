/*
 * A delay coroutine, and a Resources load that gives null unless the asset is a GameObject.
 */
using UnityEngine;
using System.Collections;

public static class Tool {
	public static IEnumerator Waitamoment(float sec) {
		yield return new WaitForSeconds(sec);
	}

	public static GameObject LoadPrefabs(string name) {
		return Resources.Load(name) as GameObject;
	}
}
