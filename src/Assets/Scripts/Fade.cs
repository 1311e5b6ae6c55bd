/*
 * Fades a full-screen black image. Initialize shows it opaque. FadeIn ramps alpha from 1 to 0 over
 * fadeTime seconds and then hides it. FadeOut shows it and ramps alpha back up to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Fade : MonoBehaviour {
	public Image fadeImage;
	public float fadeTime = 0.5f;

	public void Initialize() {
		fadeImage.gameObject.SetActive(true);
		SetAlpha(1f);
	}

	public IEnumerator FadeIn() {
		for (float t = 0f; t < fadeTime; t += Time.deltaTime) {
			SetAlpha(1f - t / fadeTime);
			yield return null;
		}
		SetAlpha(0f);
		fadeImage.gameObject.SetActive(false);
	}

	public IEnumerator FadeOut() {
		fadeImage.gameObject.SetActive(true);
		for (float t = 0f; t < fadeTime; t += Time.deltaTime) {
			SetAlpha(t / fadeTime);
			yield return null;
		}
		SetAlpha(1f);
	}

	private void SetAlpha(float alpha) {
		fadeImage.color = new Color(0f, 0f, 0f, alpha);
	}
}
