// Stands in for UnityEngine.Animator: nothing moves; a clip's events (from Assets/EngineData.json "clips") reach the object's scripts after their delays.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		JsonElement events;
		int next;
		float elapsed;

		public void Play(string stateName)
		{
			Blank.Entry("clips", stateName, out events);
			next = 0;
			elapsed = 0;
		}

		public void StopPlayback() { events = default(JsonElement); }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetBool(string name, bool value) { bools[name] = value; }

		// The default state: the clip named after the object.
		internal override void Enabled(bool on)
		{
			base.Enabled(on);
			if (on) Play(name.Replace("(Clone)", ""));
			else StopPlayback();
		}

		internal void Tick()
		{
			elapsed += Time.deltaTime;
			while (events.ValueKind == JsonValueKind.Array && next < events.GetArrayLength() && events[next][1].GetSingle() <= elapsed)
			{
				JsonElement e = events[next++];
				object arg = e.GetArrayLength() < 3 ? null : e[2].ValueKind == JsonValueKind.Number ? (object)e[2].GetInt32() : e[2].GetString();
				gameObject.SendMessage(e[0].GetString(), arg);
			}
		}
	}
}
