// The start: scene 0 applies the stored user settings, shows its logo and asks for the Title scene.
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Player")]
	public class IntroTests
	{
		[Fact]
		public void IntroAppliesStoredSettingsAndAsksForTitle()
		{
			Player.Reset();
			// A fresh data folder for this test, so settings stored by another test are not read.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "panda-test-" + Path.GetRandomFileName());
			bool[] stored = { false, true, true, false, true, true, true, true };
			LocalDataManager.SetSettingData(stored);
			Player.RegisterScene(0, "Intro", "IntroScene");
			Player.RegisterScene(1, Context.SCENE_TITLE, "TitleScene");
			Player.LoadScene(0);

			Assert.True(Player.RunUntil(() => Player.RequestedScene == Context.SCENE_TITLE, 150));
			IntroScene intro = Object.FindObjectOfType<IntroScene>();
			Assert.Same(intro.logo, intro.bg.sprite);
			// The eight flags stored before scene 0 loads are the settings the user preference now
			// holds.
			Assert.Equal(stored, UserPreference.Instance.GetUserSettings());
			// Music ends up muted and effects not, from those same flags.
			Assert.Equal((true, false), (TestGame.Music().mute, TestGame.Effects().mute));
			Assert.Empty(Player.Errors);
		}
	}
}
