// Stands in for UnityEngine.Application's scene part: LoadLevel, LoadLevelAsync and Quit.
namespace UnityEngine
{
	public static partial class Application
	{
		public static void LoadLevel(string name) { Player.RequestLoad(name, -1); }
		public static void LoadLevel(int index) { Player.RequestLoad(null, index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Player.RequestLoad(name, -1); }
		public static void Quit() { Player.Quit(); }
	}
}

namespace UnityEngine.SceneManagement
{
	// Only named in using lines; the game loads scenes through Application.
	internal static class SceneManager { }
}
