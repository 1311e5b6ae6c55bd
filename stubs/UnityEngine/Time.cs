// Stands in for UnityEngine.Time: each frame advances it by a fixed 1/30 s.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Frame = 1f / 30f;
		internal static float now, unscaledNow;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return Frame * timeScale; } }
		public static float unscaledDeltaTime { get { return Frame; } }
		public static float unscaledTime { get { return unscaledNow; } }
	}
}
