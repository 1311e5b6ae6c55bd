// Stands in for UnityEngine.Input: no device; a key pressed with SimulateKey is down during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return pressed.TryGetValue(key, out frame) && frame == Player.frame;
		}

		public static void SimulateKey(KeyCode key) { pressed[key] = Player.frame + 1; }
	}
}
