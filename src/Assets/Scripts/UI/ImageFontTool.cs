/*
 * Shows a number as text on a child named Number, created on first use and moved to (standardX,
 * locY) each time it is fetched; Invisible sets empty text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageFontTool : MonoBehaviour {
	public int standardX;
	public int locY;

	private Text number;

	public void SetNumber(int num) {
		GetNumberText().text = num.ToString();
	}

	public void Invisible() {
		GetNumberText().text = string.Empty;
	}

	protected Text GetNumberText() {
		if (number == null) {
			GameObject obj = new GameObject("Number");
			obj.transform.SetParent(transform);
			number = obj.AddComponent<Text>();
		}
		number.transform.localPosition = new Vector3(standardX, locY, 0f);
		return number;
	}
}
