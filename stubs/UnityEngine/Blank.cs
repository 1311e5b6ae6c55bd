// Stands in for the content of Unity's scenes and prefabs: blank objects made on demand, and the data file (Assets/EngineData.json) for what a blank cannot give.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Blank
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly List<Component> filling = new List<Component>();
		internal static readonly List<Component> created = new List<Component>();
		internal static bool Filling { get { return filling.Count > 0; } }
		static Dictionary<string, Type> types;
		static int assemblyCount;
		static JsonElement data;

		internal static void Reset() { assets.Clear(); created.Clear(); }

		// The data file: "prefabs" {name: [classes]}, "fields" {"Class.field": count (1 for a script of its own), [classes] or {member: value} (the values its scene sets)},
		// "clips" {state: [[method, delay, arg?]]}, "children" {name: {path: [classes]}}.
		internal static JsonElement Data(string section)
		{
			if (data.ValueKind == JsonValueKind.Undefined)
			{
				string path = Path.Combine(AppContext.BaseDirectory, "Assets", "EngineData.json");
				data = JsonDocument.Parse(File.Exists(path) ? File.ReadAllText(path) : "{}").RootElement;
			}
			JsonElement e;
			return data.TryGetProperty(section, out e) ? e : default(JsonElement);
		}

		internal static bool Entry(string section, string key, out JsonElement value)
		{
			JsonElement s = Data(section);
			value = default(JsonElement);
			return s.ValueKind == JsonValueKind.Object && s.TryGetProperty(key, out value);
		}

		// A class of the game's by name, in any loaded assembly.
		internal static Type FindType(string name)
		{
			Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
			if (types == null || assemblyCount != all.Length)
			{
				types = new Dictionary<string, Type>();
				assemblyCount = all.Length;
				foreach (Assembly a in all)
				{
					Type[] ts;
					try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
					foreach (Type t in ts)
						if (t != null && typeof(Component).IsAssignableFrom(t) && !types.ContainsKey(t.Name)) types[t.Name] = t;
				}
			}
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			// the game's assembly may not be loaded yet when only its constants were used
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry == null || probed) return null;
			probed = true;
			foreach (AssemblyName a in entry.GetReferencedAssemblies()) Assembly.Load(a);
			return FindType(name);
		}
		static bool probed;

		// The blank for an asset loaded by name; the same name gives the same asset.
		public static Object Asset(Type type, string name)
		{
			string key = type.FullName + "/" + name;
			Object o;
			if (assets.TryGetValue(key, out o) && o) return o;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = Children(new GameObject(name, null, null, true));
				JsonElement classes;
				if (Entry("prefabs", name, out classes))
					foreach (JsonElement c in classes.EnumerateArray()) Add(go, FindType(c.GetString()));
				else Add(go, FindType(name));
				if (type != typeof(GameObject)) Add(go, type);
				o = type == typeof(GameObject) ? (Object)go : go.Find(type);
			}
			else
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
			}
			assets[key] = o;
			return o;
		}

		static void Add(GameObject go, Type t)
		{
			if (t != null && !t.IsAbstract && go.Find(t) == null) go.AddComponent(t);
		}

		internal static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
		}

		// Gives a new script's unset inspector fields blank content.
		internal static void Fill(Component c)
		{
			if (c.GetType().Assembly == typeof(Object).Assembly) return;
			filling.Add(c);
			try
			{
				for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// a field listed in the data file is serialized content even when hidden or set in code
						JsonElement entry;
						bool listed = Entry("fields", t.Name + "." + f.Name, out entry);
						if (!Serialized(f) || f.FieldType.IsValueType || !listed && (f.IsDefined(typeof(HideInInspector)) || f.GetValue(c) != null)) continue;
						object v = Value(c, f.FieldType, f.Name, entry);
						if (entry.ValueKind == JsonValueKind.Object) Set(v, entry);
						f.SetValue(c, v);
					}
			}
			finally { filling.Remove(c); }
		}

		static object Value(Component owner, Type type, string name, JsonElement entry)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				bool named = entry.ValueKind == JsonValueKind.Array;
				int n = named ? entry.GetArrayLength() : entry.ValueKind == JsonValueKind.Number ? entry.GetInt32() : 0;
				Array a = Array.CreateInstance(et, n);
				for (int i = 0; i < n; i++)
					// each entry is an object of its own, not the live instance
					a.SetValue(named ? Named(owner, et, entry[i].GetString()) : typeof(MonoBehaviour).IsAssignableFrom(et) && !et.IsAbstract
						? Child(owner, name + i).gameObject.AddComponent(et) : Value(owner, et, name + i, default(JsonElement)), i);
				return a;
			}
			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType) return Activator.CreateInstance(type);
			if (!typeof(Object).IsAssignableFrom(type)) return null;
			if (entry.ValueKind == JsonValueKind.String) return Named(owner, type, entry.GetString());
			if (type == typeof(GameObject)) return Child(owner, name).gameObject;
			if (typeof(Transform).IsAssignableFrom(type)) return Child(owner, name);
			// an animator's clip events go to the scripts beside it
			if (type == typeof(Animator)) return owner.gameObject.GetComponent<Animator>();
			if (typeof(Component).IsAssignableFrom(type))
			{
				// a script's field is a live one of that class, unless the data file counts it as the owner's own (1) or gives its values
				if (type.Assembly != typeof(Object).Assembly && entry.ValueKind != JsonValueKind.Number && entry.ValueKind != JsonValueKind.Object)
				{
					foreach (Component f in filling) if (type.IsInstanceOfType(f)) return f;
					Object live = Object.FindObjectOfType(type);
					if (live != null && !Holds(owner, live)) return live;
				}
				return type.IsAbstract ? null : Child(owner, name).gameObject.AddComponent(type);
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// The values a scene sets on an object: a number, or [x, y] for a Vector2.
		static void Set(object o, JsonElement members)
		{
			foreach (JsonProperty p in members.EnumerateObject())
				o.GetType().GetField(p.Name).SetValue(o, p.Value.ValueKind == JsonValueKind.Array
					? (object)new Vector2(p.Value[0].GetSingle(), p.Value[1].GetSingle()) : p.Value.GetSingle());
		}

		// Two fields of one script (say a coin and an emerald counter) are two objects in its scene.
		static bool Holds(Component owner, Object o)
		{
			for (Type t = owner.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.GetValue(owner) == (object)o) return true;
			return false;
		}

		// A name in the data file is the owner's child of that name when it has one (see "children"), else the asset of that name.
		static Object Named(Component owner, Type type, string name)
		{
			foreach (Transform c in owner.transform.children)
				if (c.name == name) return type == typeof(GameObject) ? (Object)c.gameObject : c.gameObject.Find(type);
			return AssetOf(type, name);
		}

		static Object AssetOf(Type type, string name)
		{
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return Asset(type, name);
			GameObject go = (GameObject)Asset(typeof(GameObject), name);
			return type == typeof(GameObject) ? go : go.Find(type);
		}

		static Transform Child(Component owner, string name) { return Children(new GameObject(name, null, owner.transform)).transform; }

		// The children a blank of that name has in its scene or prefab, with their classes: data file "children" {name: {path: [classes]}}.
		internal static GameObject Children(GameObject go)
		{
			JsonElement paths;
			if (Entry("children", go.name, out paths))
				foreach (JsonProperty p in paths.EnumerateObject())
				{
					GameObject child = go.transform.Find(p.Name).gameObject;
					foreach (JsonElement c in p.Value.EnumerateArray()) Add(child, FindType(c.GetString()));
				}
			return go;
		}
	}

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
