// Starts the game as the README's start does, for the tests: the server stand-in in-process on free ports, the settings
// pointing the game at it, a fresh device, the build settings and scene 0; then plays the title as a user would.
// Call game code between frames inside lock (Player.Sync): network replies run game code on other threads.
extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Server = server::GameServer.Server;

namespace Game.Tests
{
	public static class TestGame
	{
		// The server stand-in (free ports unless given), with PANDA_SERVER, PANDA_SOCKET_PORT and PANDA_WEBLOG pointing the game at it.
		public static Server StartServer(int socketPort = 0, int httpPort = 0)
		{
			// Ports of 0 give free ports; the variables below are set after Start so that they
			// carry the ports actually bound.
			Server server = new Server(socketPort, httpPort);
			server.Start();
			Environment.SetEnvironmentVariable("PANDA_SERVER", "127.0.0.1");
			Environment.SetEnvironmentVariable("PANDA_SOCKET_PORT", server.SocketPort.ToString());
			Environment.SetEnvironmentVariable("PANDA_WEBLOG", "http://127.0.0.1:" + server.HttpPort + "/webportal-api/bigdata/insertLog");
			return server;
		}

		// A new device: an empty PlayerPrefs folder.
		public static string NewDevice()
		{
			// A random name each call, so no PlayerPrefs carry over; only the path is made here.
			return Path.Combine(Path.GetTempPath(), "panda-test-" + Path.GetRandomFileName());
		}

		// Starts the app as that SDK user (PANDA_USER) on that device: the build settings, then scene 0.
		public static void Boot(string user, string device)
		{
			Player.Reset();
			Application.persistentDataPath = device;
			Environment.SetEnvironmentVariable("PANDA_USER", user);
			// The indexes match the build settings' scene order.
			Player.RegisterScene(0, "Intro", "IntroScene");
			Player.RegisterScene(1, Context.SCENE_TITLE, "TitleScene");
			Player.RegisterScene(2, Context.SCENE_MAIN, "MainScene");
			Player.RegisterScene(3, Context.SCENE_GAME, "GameScene");
			Player.LoadScene(0);
		}

		// Steps frames until the condition holds; on the title it does what a user does: Agree to the terms,
		// press the sign-in button, and take the offered nickname. False if the bound runs out first.
		// Requests time out in game time (the title's version check, the lobby's wait icon), so while one is
		// pending the next frame waits for its reply, as frames in real time would (up to 5 s, then no more waits).
		public static bool Run(Func<bool> until, int maxFrames = 100000)
		{
			// Remembers the title whose nickname was accepted, so OK is pressed once per title;
			// the new title made after a retry gets it again.
			TitleScene named = null;
			bool patient = true;
			return Player.RunUntil(() =>
			{
				NetManager net;
				TitleScene title;
				lock (Player.Sync)
				{
					// The condition is tested before any title step, so a run can stop at a state
					// such as the nickname popup before it is answered.
					if (until()) return true;
					net = UnityEngine.Object.FindObjectOfType<NetManager>();
					title = UnityEngine.Object.FindObjectOfType<TitleScene>();
					if (title != null && TitleScene.loadingState == TitleScene.LOADING_TERMS && title.cover.activeSelf) title.Agree();
					if (title != null && TitleScene.loadingState == TitleScene.LOADING_LE) title.LeLogin();
					if (title != null && TitleScene.loadingState == TitleScene.LOADING_NICKNAME_POPUP && named != title)
					{
						named = title;
						title.OnNickNamePopupOK();
					}
				}
				// the version check's bar runs below 1 while its request is out
				if (patient) patient = SpinWait.SpinUntil(() => (net == null || !net.IsLoading()) && (title == null
					|| TitleScene.loadingState != TitleScene.LOADING_CHECK_VERSION || title.loadingBar.fillAmount >= 1f), 5000);
				return false;
			}, maxFrames);
		}

		// SoundManager's looping source, which plays the music, and its source for effects.
		public static AudioSource Music() { return Player.Live<AudioSource>().Single(a => a.loop); }
		public static AudioSource Effects() { return Player.Live<AudioSource>().Single(a => !a.loop); }

		// The first live component of that class, or null.
		public static T Live<T>() where T : Component { return Player.Live<T>().FirstOrDefault(); }

		// The first object of that name under the root.
		public static Transform Find(Transform root, string name)
		{
			foreach (Transform c in Enumerable.Range(0, root.childCount).Select(root.GetChild))
			{
				Transform found = c.name == name ? c : Find(c, name);
				if (found != null) return found;
			}
			return null;
		}

		// Main has loaded: its map, hearts, coins and emeralds are set and its loading cover is gone.
		public static MainScene Lobby()
		{
			MainScene main = UnityEngine.Object.FindObjectOfType<MainScene>();
			return main != null && !main.preLoadingObj.activeSelf ? main : null;
		}

		// A new device, the server started, and the title played through to Main as that user.
		public static MainScene StartToMain(out Server server, string user)
		{
			server = StartServer();
			Boot(user, NewDevice());
			// Callers enter their try only after this returns, so the server must be stopped here
			// on failure.
			if (!Run(() => Lobby() != null))
			{
				server.Stop();
				throw new Exception("Main not reached; scene " + Player.LoadedScene + ", title state " + TitleScene.loadingState);
			}
			return Lobby();
		}
	}
}
