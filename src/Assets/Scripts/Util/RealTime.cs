/*
 * Static accessors expose Unity's unscaled time, unaffected by Time.timeScale.
 */
using UnityEngine;

public class RealTime : MonoBehaviour {

	public RealTime() {
	}

	public static float time {
		get {
			return Time.unscaledTime;
		}
	} 

	public static float deltaTime {
		get {
			return Time.unscaledDeltaTime;
		}
	}

}
