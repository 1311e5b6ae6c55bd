/*
 * Shows itself and notifies the listener; EndLoading hides it and notifies the listener stored by
 * StartLoading, so it needs StartLoading first.
 */
using UnityEngine;

public class PreLoading : MonoBehaviour {
	private PreLoadingListener listener;

	public void StartLoading(PreLoadingListener l) {
		listener = l;
		gameObject.SetActive(true);
		listener.PreLoadingStart();
	}

	public void EndLoading() {
		gameObject.SetActive(false);
		listener.PreLoadingEnd();
	}
}
