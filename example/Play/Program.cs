// Plays Unity's part: registers the build settings, loads scene 0, runs frames in real time, prints what the screen shows and the music and sounds as they
// change, and reads typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	/// <summary>
	/// Last printed line per component, keyed by reference so two components never share an entry
	/// even when they compare equal; ShowChanges diffs against it and then replaces it.
	/// </summary>
	static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>(ReferenceEqualityComparer.Instance);

	static void Main()
	{
		// The scenes are registered before LoadScene(0) below, and indices 1 to 3 take their names
		// from Context's scene constants.
		Player.RegisterScene(0, "Intro", "IntroScene");
		Player.RegisterScene(1, Context.SCENE_TITLE, "TitleScene");
		Player.RegisterScene(2, Context.SCENE_MAIN, "MainScene");
		Player.RegisterScene(3, Context.SCENE_GAME, "GameScene");

		var lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so a background thread queues each line and the frame loop only
		// drains the queue with TryTake, never waiting on input; IsBackground lets the process end
		// while this thread still sits in ReadLine.
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); }) { IsBackground = true }.Start();

		// Hooked before the first scene loads, so one-shot sounds from the first frame print too;
		// looping music is reported by ShowChanges instead.
		AudioSource.OneShotStarted += (source, clip) => Console.WriteLine(Path(source) + ": sound " + clip.name);
		Player.LoadScene(0);
		Stopwatch clock = Stopwatch.StartNew();
		// Frames count from 1 so that frame n is due n*1000/30 ms after the clock started.
		for (long frame = 1; !Player.HasQuit; frame++)
		{
			string line;
			while (lines.TryTake(out line)) lock (Player.Sync) Command(line.Trim());
			// A quit typed this frame ends the loop before another Step runs.
			if (Player.HasQuit) break;
			Player.Step();
			lock (Player.Sync) ShowChanges();
			// Deadlines are absolute, so a slow frame is caught up rather than pushing later
			// frames back: frame 3 is due at 3*1000/30 = 100 ms, and if 120 ms have passed wait is
			// -20 and no sleep happens.
			long wait = frame * 1000 / 30 - clock.ElapsedMilliseconds;
			if (wait > 0) Thread.Sleep((int)wait);
		}
	}

	/// <summary>
	/// Splits on spaces and dispatches on the first word; a missing argument or an unparsable
	/// number throws, and the catch prints the message, using the inner exception for errors raised
	/// inside a method that Call invoked through reflection.
	/// </summary>
	static void Command(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A blank line, or one of only spaces, does nothing.
		if (w.Length == 0) return;
		try
		{
			switch (w[0])
			{
			case "call": Call(w[1], w.Skip(2).ToArray()); break;
			case "drag": if (!Player.Drag(w[1], Number(w[2]), Number(w[3]))) Console.WriteLine("no active object " + w[1]); break;
			case "click": if (!Player.Click(w[1])) Console.WriteLine("no active object " + w[1]); break;
			case "screen":
				// Prints every live non-empty Text now, not only the changes.
				foreach (Text t in Player.Live<Text>()) if (t.text != "") Console.WriteLine(Path(t) + ": " + t.text);
				break;
			case "type":
				Text field = Player.Live<Text>().FirstOrDefault(t => t.name == w[1]);
				// The remaining words are joined with single spaces, so runs of spaces in the
				// typed text collapse to one.
				if (field == null) Console.WriteLine("no active text " + w[1]); else field.text = string.Join(" ", w.Skip(2));
				break;
			// The key is looked up by its exact enum member name; an unknown name throws and is
			// printed by the catch.
			case "key": Input.SimulateKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
			case "focus": Player.Focus(bool.Parse(w[1])); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("commands: call [<object>:]<Class>.<Method> [args] | drag <object> <dx> <dy> | click <object> | type <text object> <text> | key <KeyCode> | focus <true|false> | screen | quit"); break;
			}
		}
		catch (Exception e) { Console.WriteLine(e.InnerException?.Message ?? e.Message); }
	}

	// A public method of the live component of that class, as a button wired in a scene would call it;
	// "<object>:<Class>.<Method>" picks the one on or under the live object of that name (one of many list rows).
	static void Call(string target, string[] args)
	{
		// For "row3:Shop.Buy" this gives "/row3/"; the slashes make the later Contains match a
		// whole path segment, so row3 does not match row30.
		string on = target.Contains(':') ? "/" + target.Split(':')[0] + "/" : null;
		// Without a colon IndexOf returns -1 and Substring(0) keeps the whole target.
		target = target.Substring(target.IndexOf(':') + 1);
		int dot = target.LastIndexOf('.');
		// The class is found by full name in the assembly that holds Context; with no dot in the
		// target, dot is -1 and Substring throws, which Command prints.
		Type type = typeof(Context).Assembly.GetType(target.Substring(0, dot));
		// With no object name, FindObjectOfType takes the first live instance; with one, the first
		// live component of that type whose path has that segment, on its own object or any
		// ancestor.
		UnityEngine.Object live = type == null ? null : on == null ? UnityEngine.Object.FindObjectOfType(type)
			: Player.Live<Component>().FirstOrDefault(c => type.IsInstanceOfType(c) && ("/" + Path(c) + "/").Contains(on));
		if (live == null) { Console.WriteLine("no live " + target.Substring(0, dot)); return; }
		// Takes the first public instance method with that name and argument count, so overloads
		// of equal count cannot be told apart; no match makes First throw.
		MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).First(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Length == args.Length);
		// Each word becomes its parameter type: enums by member name, others by Convert.ChangeType
		// in invariant culture, e.g. "3" to int and "0.5" to float.
		object[] values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		object result = m.Invoke(live, values);
		if (m.ReturnType != typeof(void)) Console.WriteLine(result);
	}

	/// <summary>
	/// Invariant culture makes "." the decimal separator whatever the system locale.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Nothing is drawn or heard: the texts, pictures and music that appear, change, move or go are printed instead.
	static void ShowChanges()
	{
		var now = new Dictionary<Component, string>(ReferenceEqualityComparer.Instance);
		foreach (Text t in Player.Live<Text>())
			if (t.text != "") now[t] = Path(t) + ": \"" + t.text + "\"";
		foreach (Image i in Player.Live<Image>())
			if (i.sprite != null || i.color.a < 1 || i.color.r + i.color.g + i.color.b < 3)
				now[i] = Path(i) + ": " + (i.sprite != null ? "picture " + i.sprite.name : "colour") + string.Format(CultureInfo.InvariantCulture, " alpha {0:0.0}", i.color.a);
		foreach (AudioSource a in Player.Live<AudioSource>())
			if (a.loop && a.isPlaying) now[a] = Path(a) + ": music " + a.clip.name + (a.mute ? " (muted)" : "");
		foreach (KeyValuePair<Component, string> e in now)
		{
			string was;
			// Prints components that are new this frame or whose line changed.
			if (!shown.TryGetValue(e.Key, out was) || was != e.Value) Console.WriteLine(e.Value);
		}
		// Components printed last frame but absent from this frame's set print as hidden.
		foreach (Component c in shown.Keys.Where(c => !now.ContainsKey(c))) Console.WriteLine(Path(c) + ": (hidden)");
		// Replaced wholesale rather than merged, so hidden components drop out.
		shown.Clear();
		foreach (KeyValuePair<Component, string> e in now) shown[e.Key] = e.Value;
	}

	static string Path(Component c)
	{
		string p = c.name;
		// Prepends each ancestor's name up to the root, giving "Root/Child/Name"; the cast to
		// object compares the reference with null without Unity's overloaded == operator.
		for (Transform t = c.transform.parent; (object)t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}
}
