// Stands in for UnityEngine.GameObject: components, children, active states, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool keep;		// DontDestroyOnLoad
		internal bool asset;	// a loaded prefab: outside the scene, no lifecycle
		readonly RectTransform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null, null) { }
		internal GameObject(string name, Transform like, Transform parent, bool asset = false)
		{
			this.name = name;
			this.asset = asset;
			tr = new RectTransform();
			Attach(tr);
			if (like != null) tr.CopyFrom(like);
			if (parent != null) { tr.parentT = parent; parent.children.Add(tr); this.asset = parent.gameObject.asset; }
			if (!this.asset) lock (Player.Sync) Player.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return selfActive && !asset && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			lock (Player.Sync) SetActiveNow(value);
		}

		void SetActiveNow(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (activeInHierarchy != was) Activate(!was);
		}

		// Runs Awake/OnEnable (or OnDisable, stopping coroutines) down the tree whose active-in-hierarchy state changed.
		internal void Activate(bool on)
		{
			if (dead || (on && !activeInHierarchy)) return;
			foreach (Component c in components.ToArray()) c.Activated(on);
			foreach (Transform t in tr.children.ToArray())
				if (t.gameObject.selfActive) t.gameObject.Activate(on);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			lock (Player.Sync) return AddComponentNow(type);
		}

		Component AddComponentNow(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			// as in a loaded scene, Awake runs once the blank content made for it is all in place
			Blank.created.Add(c);
			Blank.Fill(c);
			if (Blank.Filling) return c;
			Component[] made = Blank.created.ToArray();
			Blank.created.Clear();
			foreach (Component m in made)
				if (!m.dead && m.go.activeInHierarchy) m.Activated(true);
			return c;
		}

		internal Component[] GetComponentsAll() { return components.ToArray(); }

		internal Component Find(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// A blank object: asking for a component it lacks adds it.
		public T GetComponent<T>()
		{
			Component c = Find(typeof(T));
			// Unity's GetComponent never adds a component; it gives null when none is found.
			if (c == null && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract) c = AddComponent(typeof(T));
			return (T)(object)c;
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		void Collect<T>(List<T> list)
		{
			if (asset ? !selfActive : !activeInHierarchy) return;
			foreach (Component c in components)
				if (c is T) list.Add((T)(object)c);
			foreach (Transform t in tr.children) t.gameObject.Collect(list);
		}

		public T GetComponentInParent<T>()
		{
			// Parents are checked whether active or not, while Unity's default skips inactive
			// objects.
			for (Transform t = tr; t != null; t = t.parentT)
			{
				Component c = t.gameObject.Find(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		// Finds an active object by name or path; a missing one is made as a blank there.
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Player.objects.ToArray())
			{
				if (go.dead || go.tr.parentT != null || !go.activeInHierarchy) continue;
				if (parts.Length == 1)
				{
					GameObject found = go.FindByName(parts[0]);
					if (found != null) return found;
				}
				else if (go.name == parts[0]) return go.tr.Find(name.Trim('/').Substring(parts[0].Length + 1)).gameObject;
			}
			// Unity's Find gives null for a missing object instead of making one.
			GameObject root = new GameObject(parts[0]);
			return parts.Length == 1 ? root : root.tr.Find(name.Trim('/').Substring(parts[0].Length + 1)).gameObject;
		}

		GameObject FindByName(string n)
		{
			if (name == n) return this;
			foreach (Transform t in tr.children)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				GameObject found = t.gameObject.FindByName(n);
				if (found != null) return found;
			}
			return null;
		}

		// Calls the named method on every script of this object.
		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
			{
				// A component with no matching method is passed over silently, where Unity's
				// default logs an error when nothing receives the message.
				MethodInfo m = Player.FindMethod(c.GetType(), methodName, value == null ? 0 : 1) ?? Player.FindMethod(c.GetType(), methodName, 0);
				if (m != null) Player.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
		}
	}
}
