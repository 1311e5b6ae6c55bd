// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: the lifecycle messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		/// <summary>
		/// Goes through GameObject.GetComponent, which adds a missing component, where Unity's
		/// gives null.
		/// </summary>
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		internal virtual void Activated(bool on) { }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && go.activeInHierarchy) Enabled(value);
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }

		internal override void Activated(bool on)
		{
			if (on && !awoken)
			{
				awoken = true;
				Player.Send(this, "Awake");
				if (!go.activeInHierarchy) return;	// Awake may deactivate its own object
			}
			if (isEnabled && awoken) Enabled(on);
		}

		internal virtual void Enabled(bool on) { Player.Send(this, on ? "OnEnable" : "OnDisable"); }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		internal override void Activated(bool on)
		{
			base.Activated(on);
			if (!on) StopAllCoroutines();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			lock (Player.Sync)
			{
				Coroutine c = new Coroutine(this, routine);
				Player.coroutines.Add(c);
				c.Advance();
				return c;
			}
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		// The method is found by name on this class or its bases, as Unity does.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Player.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Player.FindMethod(GetType(), methodName, 0);
			if (m == null) throw new MissingMethodException(GetType().Name, methodName);
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			Coroutine c = StartCoroutine(e);
			if (c != null) c.method = methodName;
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Player.coroutines) if (c.owner == this && c.method == methodName) c.Stop();
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Player.coroutines) if (c.owner == this && c.Runs(routine)) c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Player.coroutines) if (c.owner == this) c.Stop();
		}
	}
}
