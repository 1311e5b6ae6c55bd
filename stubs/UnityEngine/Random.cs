// Stands in for UnityEngine.Random: one shared System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// A fixed sequence from a new start of the player (tests), so that a run can be repeated.
		internal static void Restart() { rng = new System.Random(1); }

		// max is exclusive; when max < min the range runs the other way, as Unity's does.
		public static int Range(int min, int max) { return max < min ? rng.Next(max + 1, min + 1) : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static float value { get { return (float)rng.NextDouble(); } }
	}
}
