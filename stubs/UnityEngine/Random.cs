// Stands in for UnityEngine.Random: one shared System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		// max is exclusive; when max < min the range runs the other way, as Unity's does.
		public static int Range(int min, int max) { return max < min ? rng.Next(max + 1, min + 1) : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static float value { get { return (float)rng.NextDouble(); } }
	}
}
