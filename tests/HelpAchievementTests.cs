/*
 * Drives the game through a fresh PlayerSession in each test by running scripts of clicks, keys
 * and waits, then checks the lines that Show lists, the scene name, Errors and some component
 * fields. Most tests reach the main menu through ToMenu. Others load a scene by name or call
 * managers and Browser directly. Several tests change shared state first, such as
 * GlobalVariables.DEMO_BUILD, an achievement trigger, LevelManager's _applicationToLoad or a
 * bfdata.xml in the working directory. That state must be set before the script that loads the
 * scene.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// How to play and the achievements screen from the main menu, the end survey screen, and the test scenes the
/// editor opens by name; then the rules under them (paging, locked postcards, a survey link opened once).
/// </summary>
public class HelpAchievementTests
{
	/// <summary>
	/// Each target is an x and a y joined by one space, and is spliced straight after "click " in
	/// the scripts.
	/// </summary>
	const string MenuHelp = "128 384", MenuAchievements = "128 288", CreateAlone = "512 288";
	const string Back = "90 58", Right = "742 134", Left = "435 134", Panel2 = "128 461";
	// ACH_FEED is the ninth achievement: second row, fourth column of the postcard wall.
	const string FeedPostcard = "692 450", LockedPostcard = "152 600";

	/// <summary>
	/// Fails with the current scene name as its message if the menu does not come within 20.
	/// Otherwise it types a name and clicks CreateAlone in a single Run, whose commands run in
	/// order.
	/// </summary>
	static void ToMenu(PlayerSession s)
	{
		Assert.True(s.WaitForScene("MainMenuScene", 20), s.Scene);
		s.Run("wait 1\ntype tester\nclick " + CreateAlone + "\nwait 1");
	}

	/// <summary>
	/// Matches the name plus a space at the start of a line, so "text_page" cannot match a longer
	/// name that begins the same way. The second text may appear anywhere on that same line, and
	/// Show is read again on every call.
	/// </summary>
	static bool Shows(PlayerSession s, string name, string what) => s.Show().Any(l => l.StartsWith(name + " ") && l.Contains(what));

	[Fact]
	public void HelpPagesStepForwardAndBackAndReturnToTheMenu()
	{
		using PlayerSession s = new PlayerSession();
		ToMenu(s);
		s.Run("click " + MenuHelp);
		Assert.True(s.WaitForScene("HelpScene", 5));
		s.Run("wait 0.5");
		// The page is matched with its quotes, so "1 / 3" cannot match inside a longer value.
		Assert.True(Shows(s, "text_page", "\"1 / 3\"") && Shows(s, "text_button_panel_1", "Basics"));
		// On the first page no left button is listed at all.
		Assert.False(s.Show().Any(l => l.StartsWith("button_left ")));
		s.Run("click " + Right + "\nwait 0.2");
		Assert.True(Shows(s, "text_page", "\"2 / 3\"") && Shows(s, "image", "sprite=basics_2"));
		s.Run("click " + Left + "\nwait 0.2");
		Assert.True(Shows(s, "text_page", "\"1 / 3\""));
		// The other panel restarts its own count at "1 / 2" instead of keeping the page it was on.
		s.Run("click " + Panel2 + "\nwait 0.2");
		Assert.True(Shows(s, "text_page", "\"1 / 2\"") && Shows(s, "image", "sprite=microgames_1"));
		// Back from help returns to the main menu, while back from achievements goes to the map.
		s.Run("click " + Back);
		Assert.True(s.WaitForScene("MainMenuScene", 5));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void AchievementsShowTheUnlockedPostcardAndFocusItOnAClick()
	{
		using PlayerSession s = new PlayerSession();
		ToMenu(s);
		// Fired before the achievements scene is opened, so the postcard wall is built with the
		// feed achievement already unlocked.
		AchievementManager.GetInstance().Trigger(AchievementTriggerType.MIC_FEED);
		s.Run("click " + MenuAchievements);
		Assert.True(s.WaitForScene("AchievementsScene", 5));
		s.Run("wait 0.5");
		// The CHEMZ postcard keeps the locked sprite, so only the triggered achievement changed.
		Assert.True(Shows(s, "postcard_ACH_FEED", "sprite=ach_feed") && Shows(s, "postcard_ACH_CHEMZ", "sprite=postcard_locked"));
		Assert.False(s.Show().Any(l => l.StartsWith("focused_image ")));
		s.Run("click " + FeedPostcard + "\nwait 0.3");
		Assert.Equal(AchievementsSceneState.FOCUSED, s.Find<AchievementsScene>()._state);
		Assert.True(Shows(s, "focused_image", "sprite=ach_feed") && Shows(s, "text_focused_title", "Full belly"));
		// A click anywhere puts the postcard back; back then leaves for the map.
		s.Run("click 512 200\nwait 0.3");
		Assert.False(s.Show().Any(l => l.StartsWith("focused_image ")));
		s.Run("click " + Back);
		// Unlike help, back from this screen leads to MapScene.
		Assert.True(s.WaitForScene("MapScene", 5));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void LockedPostcardDoesNotFocus()
	{
		using PlayerSession s = new PlayerSession();
		ToMenu(s);
		s.Run("click " + MenuAchievements);
		Assert.True(s.WaitForScene("AchievementsScene", 5));
		s.Run("wait 0.5\nclick " + LockedPostcard + "\nwait 0.3");
		// Nothing was triggered in this test, so the click falls on a locked postcard and the
		// scene stays NORMAL.
		Assert.Equal(AchievementsSceneState.NORMAL, s.Find<AchievementsScene>()._state);
		Assert.False(s.Show().Any(l => l.StartsWith("focused_image ")));
	}

	[Fact]
	public void EndSurveyShowsItsMessageAndItsButtonQuits()
	{
		using PlayerSession s = new PlayerSession();
		// Loaded by name without the menu; its texts are instantiated, so their names carry
		// "(Clone)".
		s.Run("load EndSurveyScene\nwait 0.5");
		Assert.True(Shows(s, "text_endsurvey_title(Clone)", "Thank you!") && Shows(s, "text_endsurvey(Clone)", "tell us what you think"));
		s.Run("click 512 192");
		// The quit is observed through the host's Quit flag.
		Assert.True(s.Host.Quit);
	}

	[Fact]
	public void DemoBuildThanksThePlayer()
	{
		using PlayerSession s = new PlayerSession();
		// A static read when the scene loads, so it is set before the load and cleared right after
		// for the tests that follow.
		GlobalVariables.DEMO_BUILD = true;
		s.Run("load EndSurveyScene\nwait 0.5");
		GlobalVariables.DEMO_BUILD = false;
		Assert.True(Shows(s, "text_button_survey", "\"Quit\"") && !Shows(s, "text_endsurvey(Clone)", "tell us what you think"));
	}

	[Fact]
	public void SurveyLinkFromBfdataOpensOnce()
	{
		using PlayerSession s = new PlayerSession();
		// Written before the Browser is made and deleted in finally, so no other test finds it.
		string file = Path.Combine(Directory.GetCurrentDirectory(), "bfdata.xml");
		File.WriteAllText(file, "<bfdata><surveylink name=\"endsurvey\" url=\"http://survey.example/end\"/></bfdata>");
		try
		{
			Browser browser = new Browser();
			browser.OpenNamedURL("endsurvey");
			// The repeat and the unlisted name must add nothing, because exactly one OpenURL line
			// is expected.
			browser.OpenNamedURL("endsurvey");
			browser.OpenNamedURL("other");
			// The OpenURL output is expected in the log returned by this short run after the
			// calls.
			string log = s.Run("wait 0.1");
			Assert.Single(log.Split('\n').Where(l => l.Contains("OpenURL: http://survey.example/end")));
		}
		finally { File.Delete(file); }
	}

	[Fact]
	public void BaseScenePrintsTheLoadedPrefabsOnP()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("load BaseScene\nwait 0.2");
		// Pressing P prints the prefab list into the log that Run returns.
		string printed = s.Run("key P");
		Assert.Contains("GMPrefabs/Microgame/GraveWhackHelper", printed);
		Assert.Contains("count is", printed);
	}

	[Fact]
	public void StressTestAddsAStationAndACharacterThatWalksToAClick()
	{
		using PlayerSession s = new PlayerSession();
		// The script ends with a click at (600, 300) and a 4 second wait, so the newest character
		// has time to reach it.
		s.Run("load StressTestScene\nwait 1.2\nclick 120 650\nwait 0.2\nclick 120 720\nwait 0.2\nclick 120 720\nwait 0.2\nclick 600 300\nwait 4");
		Assert.True(Shows(s, "DebugText", "characters: 2,  stations: 1,  fps: 60"));
		// The newest walked to the click; the other stands idle where it was added.
		Assert.True(Shows(s, "bonnie_normal_0", "(600, 364) sprite=idle"));
		// Both lines carry the name bonnie_normal_0, so two different lines must match, one at
		// each position.
		Assert.True(Shows(s, "bonnie_normal_0", "(200, 564) sprite=idle"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void TestCharacterZombieWalksToEachClick()
	{
		using PlayerSession s = new PlayerSession();
		// It walks from where it stands (the screen's middle), then stands idle at the click.
		string log = s.Run("load TestCharacterScene\nwait 0.2\nclick 800 200\nwait 1");
		// One second after the click it is partway there and still uses its walk sprite.
		Assert.True(Shows(s, "zombie1b_0", "(686, 337) sprite=walk_side"));
		// The logs of both runs are joined, so the animation check covers the whole walk.
		log += s.Run("wait 3");
		Assert.True(Shows(s, "zombie1b_0", "(800, 264) sprite=idle"));
		Assert.DoesNotContain("has no animation", log);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void TestJohnnyPlaysTheCurrentLevelAndFlushLoadsTheNamedScene()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("load TestJohnny\nwait 3");
		Assert.Equal("InteriorScene", s.Scene);
		// Set on the singleton before Flush loads, and Flush then goes to the named scene.
		LevelManager.GetInstance()._applicationToLoad = "HelpScene";
		s.Run("load Flush\nwait 0.5");
		Assert.Equal("HelpScene", s.Scene);
	}
}
