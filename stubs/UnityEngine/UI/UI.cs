// Stands in for UnityEngine.UI: Text, Image, RawImage, Button, ScrollRect and GridLayoutGroup as components holding plain values (a button runs its listeners on a click, a scroll view scrolls on a drag); nothing is drawn.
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
		public enum OriginVertical { Bottom, Top }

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

	public class Button : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
	{
		// Runtime listeners belong to this button alone: a clone starts with none.
		[NonSerialized] UnityEvent click;
		public UnityEvent onClick { get { return click ?? (click = new UnityEvent()); } }

		// A click on the button's object runs its listeners.
		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) { onClick.Invoke(); }
	}

	public class ScrollRect : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler
	{
		public float verticalNormalizedPosition;
		float dragY;

		// Dragging scrolls: a screen's height of drag moves the view by one (1 = top), the way the finger moves the content.
		public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData) { dragY = eventData.position.y; }
		public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			// The content's size plays no part, unlike Unity, where the same drag moves a longer
			// content by a smaller fraction.
			verticalNormalizedPosition -= (eventData.position.y - dragY) / Screen.height;
			dragY = eventData.position.y;
		}
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
	}
}
