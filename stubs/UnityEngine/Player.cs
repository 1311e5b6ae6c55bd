// Stands in for Unity's player loop: the build settings, frames, scene loads, end-of-frame destroys, and EventSystem input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Player
	{
		// Held for a frame and by the calls that change the scene, so that game code run by network threads waits for the frame to end.
		public static readonly object Sync = new object();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;
		static readonly Dictionary<int, string[]> scenes = new Dictionary<int, string[]>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		// The last scene the game asked for, and the one loaded now.
		public static string RequestedScene { get; private set; }
		public static string LoadedScene { get; private set; }
		public static bool HasQuit { get; private set; }
		public static readonly List<Exception> Errors = new List<Exception>();

		// Build settings: the scene's index, its name, and the class driving it (found by name when loaded).
		public static void RegisterScene(int index, string name, string driver) { scenes[index] = new[] { name, driver }; }

		// The components of that class on active objects.
		public static T[] Live<T>() where T : Component { return Active().SelectMany(o => o.components).OfType<T>().ToArray(); }
		static GameObject[] Active() { return objects.Where(o => !o.dead && o.activeInHierarchy).ToArray(); }

		public static void LoadScene(int index)
		{
			SynchronizationContext.SetSynchronizationContext(PlayerContext.Instance);
			lock (Sync) Load(index);
		}

		internal static AsyncOperation RequestLoad(string name, int index)
		{
			if (name == null && scenes.ContainsKey(index)) name = scenes[index][0];
			if (name != null) index = scenes.Where(s => s.Value[0] == name).Select(s => s.Key).DefaultIfEmpty(-1).First();
			RequestedScene = name ?? index.ToString();
			if (!scenes.ContainsKey(index) || Blank.FindType(scenes[index][1]) == null)
			{
				Console.WriteLine("Scene '" + RequestedScene + "' is not in the build yet");
				return null;
			}
			var op = new AsyncOperation { scene = index };
			lock (Sync) loads.Add(op);
			return op;
		}

		// Destroys every object not kept by DontDestroyOnLoad, then makes the scene's root object with its driver.
		static void Load(int index)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			LoadedScene = scenes[index][0];
			Console.WriteLine("Scene '" + LoadedScene + "' loaded");
			Type driver = Blank.FindType(scenes[index][1]);
			new GameObject(driver.Name).AddComponent(driver);
		}

		public static void Step(int n)
		{
			for (int i = 0; i < n; i++) Step();
		}

		public static void Step()
		{
			SynchronizationContext.SetSynchronizationContext(PlayerContext.Instance);
			lock (Sync) Frame();
		}

		static void Frame()
		{
			frame++;
			Time.now += Time.deltaTime;
			Time.unscaledNow += Time.Frame;
			foreach (MonoBehaviour b in Behaviours<MonoBehaviour>())
			{
				if (b.started || !b.awoken || !b.isActiveAndEnabled) continue;
				b.started = true;
				IEnumerator r = Send(b, "Start") as IEnumerator;
				if (r != null) b.StartCoroutine(r);
			}
			foreach (MonoBehaviour b in Behaviours<MonoBehaviour>())
				if (b.started && !b.dead && b.isActiveAndEnabled) Send(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.owner.dead && c.Ready) c.Advance();
			coroutines.RemoveAll(c => c.done || c.owner.dead);
			foreach (Animator a in Behaviours<Animator>())
				if (!a.dead && a.isActiveAndEnabled) a.Tick();
			EndOfFrame();
		}

		// The condition is checked after each frame, so that a reply's handler is always followed by a frame before it is seen.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				// as fast as frames run, but not past a reply still on its way (up to 10 s)
				SpinWait.SpinUntil(() => !PlayerContext.Busy, 10000);
				Step();
				if (condition()) return true;
			}
			return false;
		}

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o is GameObject) DestroyNow((GameObject)o);
				else if (o is Component && !o.dead) DestroyComponent((Component)o);
				else o.dead = true;
			}
			foreach (AsyncOperation op in loads.ToArray())
			{
				if (op.progress < 0.9f) op.progress = 0.9f;
				else if (op.allowSceneActivation)
				{
					loads.Remove(op);
					Load(op.scene);
					op.progress = 1f;
					op.isDone = true;
				}
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.dead) return;
			if (go.activeInHierarchy) go.Activate(false);
			foreach (Component c in Tree(go)) if (c is Behaviour && c.awoken) Send(c, "OnDestroy");
			Kill(go);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		static IEnumerable<Component> Tree(GameObject go)
		{
			return go.components.ToArray().Concat(go.transform.children.ToArray().SelectMany(t => Tree(t.gameObject)));
		}

		static void Kill(GameObject go)
		{
			go.dead = true;
			objects.Remove(go);
			foreach (Component c in go.components) c.dead = true;
			foreach (Transform t in go.transform.children) Kill(t.gameObject);
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && c.awoken && c.gameObject.activeInHierarchy) b.Activated(false);
			if (b != null && c.awoken) Send(c, "OnDestroy");
			c.gameObject.components.Remove(c);
			c.dead = true;
		}

		// Destroys everything and starts the clock again (for tests).
		public static void Reset()
		{
			SynchronizationContext.SetSynchronizationContext(PlayerContext.Instance);
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			loads.Clear();
			Blank.Reset();
			Random.Restart();
			frame = 0;
			Time.now = Time.unscaledNow = 0;
			Time.timeScale = 1f;
			RequestedScene = LoadedScene = null;
			HasQuit = false;
			Errors.Clear();
		}

		// OnApplicationFocus, OnApplicationPause and OnApplicationQuit go to every live script.
		public static void Focus(bool focus)
		{
			SendAll("OnApplicationFocus", focus);
			SendAll("OnApplicationPause", !focus);
		}

		internal static void Quit()
		{
			SendAll("OnApplicationQuit", null);
			HasQuit = true;
		}

		static void SendAll(string message, object arg)
		{
			foreach (MonoBehaviour b in Behaviours<MonoBehaviour>())
			{
				MethodInfo m = FindMethod(b.GetType(), message, arg == null ? 0 : 1);
				if (m != null) Call(b, m, arg == null ? null : new[] { arg });
			}
		}

		// EventSystem input: a drag of (dx, dy) from the object's position, and a click.
		public static bool Drag(string objectName, float dx, float dy)
		{
			GameObject go = Active().FirstOrDefault(o => o.name == objectName);
			if (go == null) return false;
			var data = new PointerEventData { position = go.transform.position };
			foreach (IBeginDragHandler h in go.GetComponentsAll().OfType<IBeginDragHandler>()) Run(() => h.OnBeginDrag(data));
			data.position = new Vector2(data.position.x + dx, data.position.y + dy);
			// No OnEndDrag follows, unlike Unity's EventSystem.
			foreach (IDragHandler h in go.GetComponentsAll().OfType<IDragHandler>()) Run(() => h.OnDrag(data));
			return true;
		}

		/// <summary>
		/// No raycast picks the target, unlike Unity's EventSystem: the first active object of that
		/// name gets the click even when another covers it.
		/// </summary>
		public static bool Click(string objectName)
		{
			GameObject go = Active().FirstOrDefault(o => o.name == objectName);
			if (go == null) return false;
			var data = new PointerEventData { position = go.transform.position };
			foreach (IPointerClickHandler h in go.GetComponentsAll().OfType<IPointerClickHandler>()) Run(() => h.OnPointerClick(data));
			return true;
		}

		static IEnumerable<T> Behaviours<T>() where T : Component
		{
			return objects.ToArray().SelectMany(o => o.components.ToArray()).OfType<T>();
		}

		internal static object Send(Component c, string message)
		{
			MethodInfo m = FindMethod(c.GetType(), message, 0);
			return m == null ? null : Call(c, m, null);
		}

		// A method of the class or its bases, of any visibility, taking that many arguments (or any count up to one).
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
			return methods[key] = found;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Fail(e.InnerException); }
			catch (ArgumentException e) { Fail(e); }
			return null;
		}

		static void Run(Action a)
		{
			try { a(); } catch (Exception e) { Fail(e); }
		}

		// As in Unity, an exception in a script is logged and the frame goes on.
		internal static void Fail(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}
	}
}
