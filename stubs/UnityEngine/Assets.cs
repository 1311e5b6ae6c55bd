// Stands in for Unity's asset types: Rect, Sprite, Texture2D, AudioClip and TextAsset. They hold plain values; nothing is drawn or played.
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Rect rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect }; }
	}

	// A grid of colours.
	public class Texture2D : Object
	{
		readonly Color[] pixels;
		public int width { get; }
		public int height { get; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		internal Texture2D() : this(0, 0) { }

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		internal TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}
}
