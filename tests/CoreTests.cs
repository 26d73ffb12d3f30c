/*
 * Drives the game through PlayerSession scripts, one command per line (type, key, click at screen
 * pixels, wait, load), and checks the outcome through the managers' instances and the object lines
 * that Show returns. Tests that check saving hand one fresh temp folder to two sessions in turn,
 * so the second session starts from what the first wrote, and then delete the folder. Each menu
 * test begins with ToMenu, which waits for the main menu scene before any input is sent.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The main menu: profiles (create, choose, delete), options, game mode and the menu buttons, played through the
/// host from the splash on; then the rules these rest on (modal windows, corrupt saves, counted pauses, level
/// cutscenes).
/// </summary>
public class CoreTests
{
	// Screen pixels of the main menu's buttons and of the windows' controls (see the prefabs).
	const string Play = "128 576", Options = "128 480", Help = "128 384", Achievements = "128 288", Credits = "128 192", Exit = "128 96";
	const string Badge = "896 720", Slot1 = "512 624", Slot2 = "512 528", SelectOk = "704 96", Delete = "512 96";
	const string CreateAlone = "512 288", ConfirmOk = "416 288", ConfirmCancel = "608 288";

	/// <summary>
	/// The GUID in "N" format (32 hex digits, no hyphens) gives each test its own save folder, so
	/// no test reads another's profiles; the folder is not created here.
	/// </summary>
	static string NewDir() => Path.Combine(Path.GetTempPath(), "core-test-" + Guid.NewGuid().ToString("N"));

	static void ToMenu(PlayerSession s)
	{
		// On failure the message lists the scene reached and then every logged error, each after "
		// | ", so a stuck start can be told from a crash.
		Assert.True(s.WaitForScene("MainMenuScene", 20), s.Scene + string.Concat(s.Errors.Select(e => " | " + e.Message)));
		s.Run("wait 1");
	}

	static void ToMenuWithProfile(PlayerSession s, string name)
	{
		ToMenu(s);
		// With no profile yet, the name window is open, so the typed name goes into it and
		// CreateAlone makes it the active profile.
		s.Run("type " + name + "\nclick " + CreateAlone + "\nwait 1.5");
	}

	/// <summary>
	/// The space after the name makes the match exact on the object's name: "text_name" matches
	/// "text_name ..." but not "text_name2 ...". The text may then appear anywhere in that line.
	/// </summary>
	static bool Shows(PlayerSession s, string name, string text) => s.Show().Any(l => l.StartsWith(name + " ") && l.Contains(text));

	[Fact]
	public void FirstStartAsksForAProfileRefusesAnEmptyNameAndKeepsItAfterARestart()
	{
		string dir = NewDir();
		using (PlayerSession s = new PlayerSession(dir))
		{
			ToMenu(s);
			// A fresh folder has no profile, so the name field is expected to show only "_".
			Assert.True(Shows(s, "text_name", "text=\"_\""));
			// "A" followed by Backspace leaves an empty name, so Create must refuse it and the
			// temporary profile must still stand.
			s.Run("type A\nkey Backspace\nclick " + CreateAlone + "\nwait 1");
			Assert.True(PlayerDataManager.GetInstance()._tempProfileAdded);
			s.Run("type Ann\nclick " + CreateAlone + "\nwait 1");
			Assert.Equal(new[] { "Ann" }, PlayerDataManager.GetInstance().GetAllPlayers());
			Assert.Empty(s.Errors);
		}
		// The same folder read again: Ann must come back as the active player without the name
		// prompt.
		using (PlayerSession s = new PlayerSession(dir))
		{
			ToMenu(s);
			Assert.True(Shows(s, "text_player", "text=\"Ann\""));
			Assert.False(PlayerDataManager.GetInstance()._tempProfileAdded);
		}
		Directory.Delete(dir, true);
	}

	[Fact]
	public void ASecondProfileIsCreatedTheFirstChosenAgainAndOneDeletedAfterConfirming()
	{
		using PlayerSession s = new PlayerSession();
		ToMenuWithProfile(s, "Ann");
		// With a profile the window has Cancel, back to the list; Create sits beside it.
		s.Run($"click {Badge}\nwait 1\nclick {Slot2}\nwait 1\nclick {ConfirmCancel}\nwait 1");
		Assert.True(Shows(s, "text_title", "Choose a profile"));
		// The empty second slot opens the create form again; ConfirmOk saves Bob and makes him
		// active.
		s.Run($"click {Slot2}\nwait 1\ntype Bob\nclick {ConfirmOk}\nwait 1.5");
		Assert.Equal("Bob", PlayerDataManager.GetInstance().GetActiveProfile()._name);

		// Picking a slot alone does not switch; SelectOk does.
		s.Run($"click {Badge}\nwait 1\nclick {Slot1}\nclick {SelectOk}\nwait 1");
		Assert.Equal("Ann", PlayerDataManager.GetInstance().GetActiveProfile()._name);
		Assert.True(Shows(s, "text_player", "text=\"Ann\""));

		// Delete only asks first, so Bob must survive until ConfirmOk.
		s.Run($"click {Badge}\nwait 1\nclick {Slot2}\nclick {Delete}\nwait 1");
		Assert.True(PlayerDataManager.GetInstance().HasProfile("Bob"));
		s.Run($"click {ConfirmOk}\nwait 1.5");
		Assert.Equal(new[] { "Ann" }, PlayerDataManager.GetInstance().GetAllPlayers());
		Assert.False(File.Exists(PlayerProfile.GetFilePath("Bob")));
		// The freed slot falls back to its placeholder label.
		Assert.True(Shows(s, "text_name2", "Player Name"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void OptionsCancelPutsTheOldValuesBackAndOkKeepsThemAfterARestart()
	{
		string dir = NewDir();
		using (PlayerSession s = new PlayerSession(dir))
		{
			ToMenuWithProfile(s, "Ann");
			// Music slider to the right, sound slider to the left, custom cursor off.
			string change = $"click {Options}\nwait 1\nclick 600 576\nclick 420 480\nclick 512 288\n";
			s.Run(change);
			Assert.True(AppManager.GetInstance().BGMVolume > 0.8f);
			Assert.False(AppManager.GetInstance().UseCustomCursor);
			// Cancel must restore the values a new folder starts with: music 0.7, sound 1 and the
			// custom cursor on.
			s.Run("click 512 144\nwait 1");
			Assert.Equal(0.7f, AppManager.GetInstance().BGMVolume, 3);
			Assert.Equal(1f, AppManager.GetInstance().SFXVolume, 3);
			Assert.True(AppManager.GetInstance().UseCustomCursor);
			// The same changes, this time confirmed with Ok, so that the next session can check
			// they were saved.
			s.Run(change + "click 320 144\nwait 1");
			Assert.Empty(s.Errors);
		}
		using (PlayerSession s = new PlayerSession(dir))
		{
			ToMenu(s);
			// The ranges follow from where the clicks fell on the sliders: music near the right
			// end, sound near the left.
			Assert.InRange(AppManager.GetInstance().BGMVolume, 0.85f, 0.9f);
			Assert.InRange(AppManager.GetInstance().SFXVolume, 0.05f, 0.15f);
			Assert.False(AppManager.GetInstance().UseCustomCursor);
		}
		Directory.Delete(dir, true);
	}

	[Fact]
	public void PlayAsksANewProfileForTheGameModeSavesItAndOpensTheMap()
	{
		string dir = NewDir();
		using (PlayerSession s = new PlayerSession(dir))
		{
			ToMenuWithProfile(s, "Ann");
			// For a profile without a mode, Play opens the mode window; the two clicks choose
			// NORMAL and confirm it.
			s.Run($"click {Play}\nwait 1\nclick 512 384\nclick 416 144");
			Assert.Equal(GameMode.NORMAL, PlayerDataManager.GetInstance().GetActiveProfile()._gameMode);
			Assert.True(s.WaitForScene("MapScene", 3));
		}
		using (PlayerSession s = new PlayerSession(dir))
		{
			ToMenu(s);
			Assert.Equal(GameMode.NORMAL, PlayerDataManager.GetInstance().GetActiveProfile()._gameMode);
		}
		Directory.Delete(dir, true);
	}

	[Fact]
	public void MenuButtonsLeadToHelpAchievementsCreditsAndQuitAfterAsking()
	{
		using PlayerSession s = new PlayerSession();
		ToMenuWithProfile(s, "Ann");
		s.Run($"click {Help}\nwait 0.5");
		Assert.Equal("HelpScene", s.Scene);
		// The load command returns straight to the menu, so each button is tested from a freshly
		// loaded menu.
		s.Run($"load MainMenuScene\nwait 1\nclick {Achievements}\nwait 0.5");
		Assert.Equal("AchievementsScene", s.Scene);
		s.Run($"load MainMenuScene\nwait 1\nclick {Credits}\nwait 0.5");
		// Credits play as a cutscene that must return to the menu by itself within the wait.
		Assert.Equal("CutScene", s.Scene);
		Assert.True(s.WaitForScene("MainMenuScene", 15));

		// Cancel in the exit dialog must leave the host running; only ConfirmOk sets Quit.
		s.Run($"wait 1\nclick {Exit}\nwait 1\nclick {ConfirmCancel}\nwait 1");
		Assert.False(s.Host.Quit);
		s.Run($"click {Exit}\nwait 1\nclick {ConfirmOk}\nwait 1");
		Assert.True(s.Host.Quit);
	}

	[Fact]
	public void AnOpenDialogKeepsClicksFromTheMenuBeneath()
	{
		using PlayerSession s = new PlayerSession();
		ToMenuWithProfile(s, "Ann");
		// Exit's dialog stays open, so the click on Help lands under it and must not change the
		// scene.
		s.Run($"click {Exit}\nwait 1\nclick {Help}\nwait 0.5");
		Assert.Equal("MainMenuScene", s.Scene);
	}

	[Fact]
	public void ACorruptProfileListIsSetAsideAndANewProfileAskedFor()
	{
		string dir = NewDir();
		using (PlayerSession s = new PlayerSession(dir))
		{
			// The first session only supplies the save folder; the XML written into it is cut off
			// mid-tag, so the next start cannot parse it.
			File.WriteAllText(Path.Combine(Utils.GetSaveFolder(), PlayerDataManager.MAIN_FILE), "<Players><Play");
		}
		using (PlayerSession s = new PlayerSession(dir))
		{
			ToMenu(s);
			// The unreadable file is expected to be kept beside the others with ".corrupt" added,
			// and a fresh profile asked for.
			Assert.True(AppManager.GetInstance()._mainFileCorrupted);
			Assert.True(File.Exists(Path.Combine(Utils.GetSaveFolder(), PlayerDataManager.MAIN_FILE + ".corrupt")));
			Assert.True(PlayerDataManager.GetInstance()._tempProfileAdded);
			Assert.True(Shows(s, "text_name", "text=\"_\""));
		}
		Directory.Delete(dir, true);
	}

	[Fact]
	public void PausesAreCountedAndAMicrogamePauseHoldsTheGameToo()
	{
		using PlayerSession s = new PlayerSession();
		Singleton single = Singleton.GetInstance();
		// Pauses are counted: after two pauses, one resume still leaves the game paused and a
		// second ends the pause.
		single.GlobalPause();
		single.GlobalPause();
		single.GlobalResume();
		Assert.True(single.CheckPause());
		single.GlobalResume();
		Assert.False(single.CheckPause());
		single.MicrogamePause();
		Assert.True(single.CheckPause());
		// A microgame pause also counts as a pause, and SinglesReset is expected to clear it.
		single.SinglesReset();
		Assert.False(single.CheckPause());
	}

	[Fact]
	public void TheFirstLevelPlaysItsCutsceneFirstAndTheLevelSeesItCameFromIt()
	{
		using PlayerSession s = new PlayerSession();
		ToMenuWithProfile(s, "Ann");
		// Started directly rather than by a click, the first level must pass through CutScene and
		// record it as the previous scene.
		LevelManager.GetInstance().PlayLevel();
		s.Run("wait 0.5");
		Assert.Equal("CutScene", s.Scene);
		Assert.True(s.WaitForScene("InteriorScene", 10));
		Assert.Equal(SceneType.FUNERARIA, LevelManager.GetInstance()._currentScene);
		Assert.Equal(SceneType.CUTSCENE, LevelManager.GetInstance()._previousScene);
	}
}
