// Stands in for UnityEngine.UI: Text, Image, RawImage, Button, ScrollRect and GridLayoutGroup as components holding plain values; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		const float CharSize = 14f;	// Unity's default font size; each character is taken as a square of it
		public string text = "";

		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in text.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * CharSize;
			}
		}
		public float preferredHeight { get { return text.Split('\n').Length * CharSize; } }
	}

	public class Image : MonoBehaviour
	{
		public enum FillMethod { Vertical = 1 }

		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
		public int fillOrigin;

		public void SetNativeSize()
		{
			if (sprite != null) GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MonoBehaviour
	{
		public Texture2D texture;
	}

	public class Button : MonoBehaviour
	{
		// Runtime listeners belong to this button alone: a clone starts with none.
		[NonSerialized] UnityEvent click;
		public UnityEvent onClick { get { return click ?? (click = new UnityEvent()); } }
	}

	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition;
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
	}
}
