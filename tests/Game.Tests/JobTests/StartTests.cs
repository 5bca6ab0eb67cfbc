using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>The start: scene 0 loads scene 1, the user data is made and saved, and a restart shows the saved player.</summary>
	public class StartTests
	{
		[Fact]
		public void NewPlayerSeesWelcomeAndReturningPlayerSeesHomeWithSavedChipsAndLives()
		{
			string prefs = GameHarness.NewPrefsFile();
			GameHarness.InFreshGame(typeof(StartTests), nameof(FirstRun), prefs);
			GameHarness.InFreshGame(typeof(StartTests), nameof(SecondRun), prefs);
		}

		static void FirstRun(string prefs)
		{
			GameHarness.Start(prefs);
			Assert.True(UserData.IsUserDataLoaded);
			Assert.Equal(GameScreenType.Welcome, ScreenManager.CurrentScreen);
			Assert.Equal(2000, UserData.Chips);
			Assert.Equal(10, UserData.Lives);
			UserData.Chips = 1234;
			UserData.SaveUserData();
		}

		static void SecondRun(string prefs)
		{
			GameHarness.Start(prefs);
			Assert.Equal(GameScreenType.Home, ScreenManager.CurrentScreen);
			Assert.Equal(1234, UserData.Chips);
			Assert.Equal(10, UserData.Lives);
		}
	}
}
