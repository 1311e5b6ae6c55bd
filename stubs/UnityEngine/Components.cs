// Stands in for Unity's Camera, Canvas, CanvasGroup and Collider components: plain values.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}

	public class Collider : Component
	{
	}
}
