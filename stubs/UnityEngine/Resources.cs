// Stands in for UnityEngine.Resources: a TextAsset from Assets/Resources/<name>.txt beside the program, else a blank of the type asked for.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".txt");
			if ((systemTypeInstance == null || systemTypeInstance == typeof(TextAsset)) && File.Exists(file))
				return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return Blank.Asset(systemTypeInstance ?? typeof(GameObject), Path.GetFileName(path));
		}
	}
}
