/*
 * Coroutines that load a scene asynchronously and hold its activation until loading reaches 0.9.
 * The second overload also runs the given fade-out to completion before switching scenes.
 */
using UnityEngine;
using System.Collections;
using TORLATIA.Net.JsonBase;

public class DefaultScene : Context {
	[HideInInspector]
	public SoundManager soundMgr;

	public IEnumerator ChangeScene(string scene)
	{
		AsyncOperation async = Application.LoadLevelAsync(scene);
		if (async == null) {
			Debug.LogError(" Err> AsyncOperation is null");
			yield break;
		}
		
		// While activation is held, Unity stops progress at 0.9, so this loop waits one frame per
		// pass until loading is ready.
		async.allowSceneActivation = false; 
		while (async.progress < 0.9f) {
			yield return 0;
		}
		
		async.allowSceneActivation = true;
		yield return async;
	}

	public IEnumerator ChangeScene(string scene, Fade fade)
	{
		AsyncOperation async = Application.LoadLevelAsync(scene);
		if (async == null) {
			Debug.LogError(" Err> AsyncOperation is null");
			yield break;
		}
		
		async.allowSceneActivation = false; 
		while (async.progress < 0.9f) {
			yield return 0;
		}

		// The fade runs while the loaded scene is still inactive.
		yield return StartCoroutine(fade.FadeOut());
		async.allowSceneActivation = true;
		yield return async;
	}

}
