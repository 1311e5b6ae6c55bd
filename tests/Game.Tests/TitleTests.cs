// The title runs from the terms to the lobby against the server stand-in.
extern alias server;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Server = server::GameServer.Server;
using User = server::GameServer.User;

namespace Game.Tests
{
	/// <summary>
	/// Tests in this collection run one after another, since they share Player's static state, the
	/// static TitleScene.loadingState and the PANDA_ environment variables.
	/// </summary>
	[Collection("Player")]
	public class TitleTests
	{
		/// <summary>
		/// Reads the text of the Text under a counter, so a count can be compared with what the
		/// lobby shows.
		/// </summary>
		static string Shown(ImageFontTool counter) { return counter.GetComponentInChildren<Text>().text; }

		[Fact]
		public void NewUserGoesThroughTheTitleToMainWithTheServersState()
		{
			Server server;
			// If Main is not reached, StartToMain stops the server and throws, so the try only
			// guards a server that is still running.
			MainScene main = TestGame.StartToMain(out server, "newcomer");
			try
			{
				lock (Player.Sync)
				{
					User u = server.UsersByPriId["ALI_newcomer"];
					UserPreference user = UserPreference.Instance;
					Assert.Equal("STAGE_01_01", u.LastStage);
					Assert.Equal(1, u.Chars["LEBAO_DEFAULT"]);
					Assert.Equal("STAGE_01_01", user.GetLastStage());
					// Run took the offered nickname, so the name stored on the device is the one
					// the server holds.
					Assert.Equal(u.UserId, user.GetName());
					Assert.Equal("http://127.0.0.1:" + server.HttpPort + "/res/china/1.0.0/", Context.PANDA_RES_URL);
					Assert.Equal(2, user.GetMapTable().Count);
					Assert.Equal(u.Count("COIN"), user.GetCoin());
					Assert.Equal(u.Count("EMERALD"), user.GetEmerald());
					Assert.Equal(u.Count("COIN").ToString(), Shown(main.coinCnt));
					Assert.Equal(u.Count("EMERALD").ToString(), Shown(main.emeraldCnt));
					Assert.Equal(5, user.GetHeart());
					// Five hearts, so the heart counter's sprite is HeartFont5.
					Assert.Equal("HeartFont5", main.heartCount.GetComponent<Image>().sprite.name);
					StageMyCharacter me = Assert.Single(Player.Live<StageMyCharacter>());
					// The player's marker hangs two levels below a transform named for the stage
					// index: STAGE_01_01 gives Stage_0, and later STAGE_01_03 gives Stage_2.
					Assert.Equal("Stage_0", me.transform.parent.parent.name);
					Assert.Empty(Player.Errors);
				}
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void TermsShowUntilAgreedAndAreStored()
		{
			TestGame.Boot("reader", TestGame.NewDevice());
			// This uses Player.RunUntil rather than TestGame.Run, which would agree to the terms
			// by itself. No server is started, because the terms come before any request.
			Assert.True(Player.RunUntil(() => TitleScene.loadingState == TitleScene.LOADING_TERMS, 300));
			lock (Player.Sync)
			{
				TitleScene title = Object.FindObjectOfType<TitleScene>();
				Assert.Equal(((TextAsset)Resources.Load("Terms")).text, title.termsPopup.transform.Find("Content").GetComponent<Text>().text);
				Assert.False(LocalDataManager.GetTerms());
				// Agree stores the consent in LocalDataManager and hides the popup. The title then
				// moves on to LOADING_LE within 30 frames.
				title.Agree();
				Assert.True(LocalDataManager.GetTerms());
				Assert.False(title.termsPopup.activeSelf);
			}
			Assert.True(Player.RunUntil(() => TitleScene.loadingState == TitleScene.LOADING_LE, 30));
		}

		[Fact]
		public void NicknamePopupStoresTheChosenNickname()
		{
			Server server = TestGame.StartServer();
			try
			{
				TestGame.Boot("nameless", TestGame.NewDevice());
				// Run checks its condition before it acts, so it stops on the popup without
				// pressing OK itself.
				Assert.True(TestGame.Run(() => TitleScene.loadingState == TitleScene.LOADING_NICKNAME_POPUP));
				lock (Player.Sync)
				{
					TitleScene title = Object.FindObjectOfType<TitleScene>();
					Assert.StartsWith("DORREVIK_", title.defaultNickName.text);
					Assert.True(title.nickNamePopup.activeSelf);
					// The typed nickname replaces the offered one, and the server must store it as
					// the user's UserId.
					title.nickName.text = "熊猫大侠";
					title.OnNickNamePopupOK();
				}
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
				Assert.Equal("熊猫大侠", server.UsersByPriId["ALI_nameless"].UserId);
				Assert.Equal("熊猫大侠", UserPreference.Instance.GetName());
			}
			finally { server.Stop(); }
		}

		// Settings' logout signs in again through the SDK and re-enters the title, without the terms, as the account now signed in.
		[Fact]
		public void LogoutFromSettingsReentersTheTitleAsTheNewAccount()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "first");
			try
			{
				// The SDK reads PANDA_USER when it signs in again, so the new account is set
				// before logout.
				System.Environment.SetEnvironmentVariable("PANDA_USER", "second");
				lock (Player.Sync)
				{
					main.OpenSettingPopup();
					Object.FindObjectOfType<SettingPopup>().OnBntLogout();
				}
				Assert.True(TestGame.Run(() => Player.LoadedScene == Context.SCENE_TITLE && TitleScene.loadingState == TitleScene.LOADING_LE));
				lock (Player.Sync)
				{
					Assert.True(UserPreference.Instance.IsChangeAccount());
					// The title comes back with its cover hidden, which shows that the terms are
					// not asked again.
					Assert.False(Object.FindObjectOfType<TitleScene>().cover.activeSelf);
				}
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
				Assert.False(UserPreference.Instance.IsChangeAccount());
				Assert.Equal(server.UsersByPriId["ALI_second"].UserId, UserPreference.Instance.GetName());
			}
			finally { server.Stop(); }
		}

		// The same user and device again: no terms, no nickname, the server's state as it is now, and a friend's marker on the map.
		[Fact]
		public void SecondStartKeepsTheUsersStateAndShowsFriendsOnTheMap()
		{
			Server server;
			TestGame.StartToMain(out server, "friend");
			try
			{
				// This is the device StartToMain made for "friend", whose terms are already
				// agreed, so "returning" shares it.
				string device = Application.persistentDataPath;
				TestGame.Boot("returning", device);
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
				User me = server.UsersByPriId["ALI_returning"], friend = server.UsersByPriId["ALI_friend"];
				lock (server)
				{
					me.UserId = "Returner";
					me.LastStage = "STAGE_01_03";
					me.Goods["COIN"] = 1234;
					friend.LastStage = "STAGE_01_05";
					me.Friends.Add(friend.UserKey);
				}
				// The flags are ORed on every frame, because a state may last only a frame or two
				// and still have to be caught.
				bool terms = false, nickname = false;
				TestGame.Boot("returning", device);
				Assert.True(TestGame.Run(() =>
				{
					// The terms count only while the cover is up, the same test Run uses before it
					// agrees.
					terms |= TitleScene.loadingState == TitleScene.LOADING_TERMS && Object.FindObjectOfType<TitleScene>().cover.activeSelf;
					nickname |= TitleScene.loadingState == TitleScene.LOADING_NICKNAME;
					return TestGame.Lobby() != null;
				}));
				lock (Player.Sync)
				{
					Assert.False(terms);
					Assert.False(nickname);
					Assert.Equal("STAGE_01_03", me.LastStage);
					Assert.Equal("1234", Shown(TestGame.Lobby().coinCnt));
					Assert.Equal("Stage_2", Assert.Single(Player.Live<StageMyCharacter>()).transform.parent.parent.name);
					StageFriendCharacter marker = Assert.Single(Player.Live<StageFriendCharacter>());
					// The friend's STAGE_01_05 gives Stage_4: the index is the stage number minus
					// one.
					Assert.Equal("Stage_4", marker.transform.parent.parent.name);
					Assert.Equal(friend.UserId, marker.FriendName.text);
				}
			}
			finally { server.Stop(); }
		}

		// With the server down the net-error popup shows and the title starts again; once the server is up, the retry reaches Main.
		[Fact]
		public void ServerDownShowsNetErrorAndTheTitleRetries()
		{
			// The server is started and stopped at once to claim free ports with nothing listening
			// on them. Later the server is restarted on those same ports, so the environment
			// variables already set still point at it.
			Server down = TestGame.StartServer();
			down.Stop();
			TestGame.Boot("unlucky", TestGame.NewDevice());
			TitleScene first = null;
			Assert.True(TestGame.Run(() => TitleScene.loadingState == TitleScene.LOADING_NET_ERR_POP));
			lock (Player.Sync)
			{
				first = Object.FindObjectOfType<TitleScene>();
				Assert.True(first.netErrPopup.activeSelf);
				Assert.True(first.cover.activeSelf);
			}
			// The net-error popup leads to a new TitleScene. Waiting for one other than the first
			// shows that the title started again.
			Assert.True(TestGame.Run(() => Player.Live<TitleScene>().Any(t => t != first), 300));
			Server server = TestGame.StartServer(down.SocketPort, down.HttpPort);
			try
			{
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
				Assert.Equal("STAGE_01_01", server.UsersByPriId["ALI_unlucky"].LastStage);
			}
			finally { server.Stop(); }
		}

		class FailingServer : Server
		{
			public FailingServer(int socketPort, int httpPort, string function) : base(socketPort, httpPort) { functions.Remove(function); }
		}

		// A login update or nickname update that the server fails shows the net-error popup, as a failed connect does.
		[Theory]
		[InlineData("USR:LoginUpdt")]
		[InlineData("USR:GameUserIdUpdt")]
		public void FailedLoginShowsNetError(string function)
		{
			Server down = TestGame.StartServer();
			down.Stop();
			// The server is built directly rather than through StartServer, because the variables
			// from the stopped server already name these ports.
			Server server = new FailingServer(down.SocketPort, down.HttpPort, function);
			server.Start();
			try
			{
				TestGame.Boot("refused", TestGame.NewDevice());
				// The scene check keeps the popup state from a title that has not yet loaded from
				// counting.
				Assert.True(TestGame.Run(() => Player.LoadedScene == Context.SCENE_TITLE && TitleScene.loadingState == TitleScene.LOADING_NET_ERR_POP, 3000));
				lock (Player.Sync) Assert.True(Object.FindObjectOfType<TitleScene>().netErrPopup.activeSelf);
			}
			finally { server.Stop(); }
		}
	}
}
