// Stands in for UnityEngine.AssetBundle. The stand-in format is one JSON object { "assetName": content }: a TextAsset's
// text is its content (a string as it is, anything else as its JSON text; null marks an asset that is not text);
// any other asset is a blank of the type asked for.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> contents = new Dictionary<string, string>();

		internal AssetBundle(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					contents[p.Name] = p.Value.ValueKind == JsonValueKind.Null ? null
						: p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
			}
		}

		public bool Contains(string name) { return contents.ContainsKey(name); }

		// Without a type, an asset with content is a TextAsset and any other a GameObject.
		public Object LoadAsset(string name)
		{
			string content;
			return LoadAsset(name, contents.TryGetValue(name, out content) && content != null ? typeof(TextAsset) : typeof(GameObject));
		}
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

		public Object LoadAsset(string name, Type type)
		{
			string content;
			if (type == typeof(TextAsset) && contents.TryGetValue(name, out content) && content != null) return new TextAsset(content) { name = name };
			return Blank.Asset(type, name);
		}
	}
}
