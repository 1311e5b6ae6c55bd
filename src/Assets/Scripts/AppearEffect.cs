/*
 * Hides its own game object once the appearing animation calls AnimeEnd.
 */
using UnityEngine;

public class AppearEffect : Context {
	public void AnimeEnd(){
		gameObject.SetActive(false);
	}
}
