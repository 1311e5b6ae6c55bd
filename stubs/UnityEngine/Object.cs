// Stands in for UnityEngine.Object: names, Instantiate (whole-tree clone), Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool dead;

		public virtual string name { get { return objName; } set { objName = value; } }

		// As in Unity, a destroyed object compares equal to null.
		static bool Gone(Object o) { return (object)o == null || o.dead; }
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == (object)b) return true;
			return Gone(a) && Gone(b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Gone(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && dead); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { lock (Player.Sync) if (!Gone(obj)) Player.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.Root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Player.objects)
			{
				if (go.dead || !go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) return go;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

		// Clones the whole tree; fields that point into the tree point into the clone.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			lock (Player.Sync) return CloneNow(original, position, rotation);
		}

		static Object CloneNow(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Objects outside a GameObject get a shallow MemberwiseClone here, so reference fields
			// are shared and the name gains no "(Clone)", whereas Unity copies serialized fields
			// into a new object whose name ends in "(Clone)".
			if (src == null) return (Object)original.MemberwiseClone();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(src, null, map);
			copy.name = src.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			copy.Activate(copy.activeInHierarchy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform, parent);
			go.selfActive = src.selfActive;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour) ((Behaviour)cc).isEnabled = ((Behaviour)c).isEnabled;
				go.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		// Copies what Unity serializes: public and [SerializeField] fields of script classes, every field of engine classes.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (!engine && !Blank.Serialized(f))) continue;
					object v = CopyValue(f.GetValue(from), map, engine);
					if (v != Skip) f.SetValue(to, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Keep(a.GetValue(i), map, engine), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) l.Add(Keep(e, map, engine));
				return l;
			}
			// engine helper objects (e.g. an onClick event) start fresh, as Unity drops runtime listeners
			if (v.GetType().Assembly == typeof(Object).Assembly) return Activator.CreateInstance(v.GetType(), true);
			// A plain class object in a script field is not copied here, so the clone keeps the
			// value its own initializer gave, whereas Unity deep-copies fields of [Serializable]
			// classes.
			return engine ? v : Skip;
		}
		static object Keep(object v, Dictionary<Object, Object> map, bool engine) { object c = CopyValue(v, map, engine); return c == Skip ? v : c; }
		static readonly object Skip = new object();	// not serialized: the clone keeps its own initial value
	}
}
