// Stands in for Unity's coroutine scheduler and its yield instructions: Coroutine, WaitForSeconds, AsyncOperation, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	// A scene load: progress reaches 0.9, then the scene is switched once allowSceneActivation is true.
	public class AsyncOperation : YieldInstruction
	{
		internal int scene;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	// A stack of enumerators: a nested IEnumerator runs on top of its caller.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal string method;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		Func<bool> waiting;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
		internal void Stop() { done = true; stack.Clear(); }
		internal bool Ready { get { return !done && (waiting == null || !waiting()); } }

		// Runs until the next yield that waits.
		internal void Advance()
		{
			waiting = null;
			while (!done)
			{
				bool more;
				try { more = stack.Peek().MoveNext(); }
				catch (Exception e) { Player.Fail(e); Stop(); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = stack.Peek().Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				waiting = Wait(y);
				return;
			}
		}

		static Func<bool> Wait(object y)
		{
			int frame = Player.frame;
			if (y is WaitForSeconds)
			{
				float end = Time.now + ((WaitForSeconds)y).seconds;
				return () => Player.frame == frame || Time.now < end;
			}
			if (y is Coroutine) { Coroutine c = (Coroutine)y; return () => !c.done; }
			if (y is AsyncOperation) { AsyncOperation a = (AsyncOperation)y; return () => !a.isDone; }
			if (y is CustomYieldInstruction) { CustomYieldInstruction w = (CustomYieldInstruction)y; return () => w.keepWaiting; }
			return () => Player.frame == frame;	// null or a number: the next frame
		}
	}
}
