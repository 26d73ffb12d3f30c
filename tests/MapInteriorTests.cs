using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The world map (towns, focused town, compass, starting a level) and the funeral-home level (loading,
/// play, clock, summary, saved score), played through the host as a user would.
/// </summary>
public class MapInteriorTests
{
	/// <summary>A save folder holding one NORMAL-mode profile "Tester" with the given scores ("town_levelIndex").</summary>
	static string SaveWith(params (string key, int value)[] scores)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		string folder = dir + GlobalVariables.AppDataLocation;
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "players.xml"), "<Players active=\"Tester\"><Player name=\"Tester\" /></Players>");
		string lines = string.Concat(scores.Select(s => "<Score key=\"" + s.key + "\" value=\"" + s.value + "\" />"));
		// Tutorials 1-3 done, as after the first level, so the later levels open without them.
		File.WriteAllText(Path.Combine(folder, "profile_Tester.xml"), "<Profile name=\"Tester\" mode=\"NORMAL\" town=\"1\" level=\"0\" money=\"0\" "
			+ "lastAssistant=\"-1\" lastPart=\"-1\" newPart=\"False\">" + lines
			+ "<Tutorial id=\"1\" value=\"1\" /><Tutorial id=\"2\" value=\"1\" /><Tutorial id=\"3\" value=\"1\" /></Profile>");
		return dir;
	}

	static string Line(PlayerSession s, string name) => s.Show().FirstOrDefault(l => l.StartsWith(name + " "));

	static string Sprite(PlayerSession s, string name)
	{
		string line = Line(s, name);
		return line == null ? null : line.Substring(line.IndexOf("sprite=") + 7).Split(' ')[0];
	}

	static void ToMap(PlayerSession s)
	{
		Assert.True(s.WaitForScene("MainMenuScene", 60));
		s.Run("wait 1\nclick 128 576");
		Assert.True(s.WaitForScene("MapScene", 10));
		s.Run("wait 1");
	}

	/// <summary>From the map of a profile with level 1 passed: plays level 2 of town 1 up to the play stage.</summary>
	static void StartSecondLevel(PlayerSession s)
	{
		ToMap(s);
		s.Run("click 128 154\nwait 1\nclick 339 384\nwait 0.5\nclick 339 384");
		Assert.True(s.WaitForScene("InteriorScene", 10));
		// Upgrade stage: the tutorial card is skipped, then Play on the upgrade bar; the first customer's card is clicked away.
		s.Run("wait 4\nclick 723 476\nwait 1\nclick 915 46\nwait 5\nclick 512 173\nwait 3");
		Assert.Equal(GameStateType.PLAY, s.Find<InteriorScene>()._gameStateType);
	}

	static void WaitForSummary(PlayerSession s)
	{
		for (int i = 0; i < 90 && Line(s, "text_title") == null; i++) s.Run("wait 5");
		Assert.Contains("End of the day", Line(s, "text_title"));
		s.Run("wait 2");
	}

	[Fact]
	public void NewUserMapShowsFirstTownOpenAndItsFirstLevelLoadsAfterItsCutscene()
	{
		using PlayerSession s = new PlayerSession();
		Assert.True(s.WaitForScene("MainMenuScene", 60));
		s.Run("wait 1\ntype Tester\nclick 512 288\nwait 2\nclick 128 576\nwait 2\nclick 512 384\nwait 0.5\nclick 416 144");
		Assert.True(s.WaitForScene("MapScene", 10));
		s.Run("wait 1");

		List<string> icons = s.Show().Where(l => l.StartsWith("icon ")).ToList();
		Assert.Equal(GlobalVariables.LAST_TOWN, icons.Count);
		Assert.Contains("sprite=town1_unlocked ", icons[0]);
		Assert.All(icons.Skip(1), l => Assert.Contains("_locked ", l));

		// A click on a locked town does nothing; on town 1 it focuses the town.
		s.Run("click 282 192\nwait 3");
		Assert.Null(Line(s, "level_1"));
		s.Run("click 128 154\nwait 1");
		Assert.Equal("normal_unlocked", Sprite(s, "level_1"));
		Assert.Equal("normal_locked", Sprite(s, "level_2"));
		Assert.Equal("minigame_locked", Sprite(s, "level_6"));

		// A locked level is refused, the open one starts: its start cutscene first.
		s.Run("click 339 384\nwait 0.5");
		Assert.Equal("MapScene", s.Scene);
		s.Run("click 224 384");
		Assert.True(s.WaitForScene("CutScene", 3));
		for (int i = 0; i < 600 && s.Scene != "InteriorScene"; i++) s.Run("wait 0.05");
		// The loading screen shows a piece more each step and goes once the level is in.
		Assert.Equal("part1", Sprite(s, "part1"));
		Assert.Null(Line(s, "part10"));
		s.Run("wait 3");
		Assert.Null(Line(s, "text_load"));
		Assert.Contains("text=\"$150\"", Line(s, "text_goalvalue"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void PassingScoreOnTheSaveShowsItsMedalAndOpensTheNextLevel()
	{
		using PlayerSession s = new PlayerSession(SaveWith(("1_0", 200)));
		ToMap(s);
		// Goal 150, expert 300: bronze, on the map marker as on the focused town.
		Assert.Equal("tiny_nbronze", Sprite(s, "1"));
		s.Run("click 128 154\nwait 1");
		Assert.Equal("normal_bronze", Sprite(s, "level_1"));
		Assert.Equal("normal_unlocked", Sprite(s, "level_2"));
		Assert.Equal("normal_locked", Sprite(s, "level_3"));

		// The scored level replays its summary from the map; its Play button starts it.
		s.Run("click 224 384\nwait 2");
		Assert.Contains("$200", Line(s, "text_totalvalue"));
		s.Run("click 666 58");
		Assert.True(s.WaitForScene("InteriorScene", 10));
	}

	[Fact]
	public void CompassListsMatchThreeTownsUpToTheHighestUnlockedAndMenuLeadsBack()
	{
		(string, int)[] scores = Enumerable.Range(0, 6).SelectMany(i => new[] { ("1_" + i, 900), ("2_" + i, 900) }).ToArray();
		using PlayerSession s = new PlayerSession(SaveWith(scores));
		ToMap(s);
		Assert.Contains("sprite=town3_unlocked ", s.Show().Where(l => l.StartsWith("icon ")).ElementAt(2));
		s.Run("click 954 710\nwait 2");
		Assert.NotNull(Line(s, "button_town3"));
		Assert.Null(Line(s, "button_town4"));
		Assert.Contains("Town 3", Line(s, "text_tooltip"));
		// Where town 4 would be nothing answers; the close button puts the compass away.
		s.Run("click 662 534\nwait 1");
		Assert.Contains("Town 3", Line(s, "text_tooltip"));
		Assert.Equal("MapScene", s.Scene);
		s.Run("click 819 653\nwait 2");
		Assert.Null(Line(s, "button_town3"));
		Assert.Equal("MapScene", s.Scene);

		// The menu button leads back to the main menu.
		s.Run("click 70 710");
		Assert.True(s.WaitForScene("MainMenuScene", 5));
	}

	[Fact]
	public void MatchThreeFromTheCompassLeavesTheTownsLevelsAsTheyAre()
	{
		(string, int)[] scores = Enumerable.Range(0, 6).SelectMany(i => new[] { ("1_" + i, 900), ("2_" + i, 900) }).ToArray();
		using PlayerSession s = new PlayerSession(SaveWith(scores));
		ToMap(s);
		// Town 3's match-three from the compass (twice on its button, then Play), left through the pause menu's Map.
		s.Run("click 954 710\nwait 2");
		string town3 = Line(s, "button_town3").Split('(', ')')[1].Replace(",", "");
		s.Run("click " + town3 + "\nwait 0.5\nclick " + town3 + "\nwait 3\nclick 627 211");
		Assert.True(s.WaitForScene("MatchThreeScene", 10));
		s.Run("wait 5\nkey Escape\nwait 2\nclick 512 288\nwait 1");
		s.Run("click " + Line(s, "button_ok").Split('(', ')')[1].Replace(",", ""));
		Assert.True(s.WaitForScene("MapScene", 10));

		// Town 1's first level is still a funeral-home level: its medal, its summary, its scene.
		string town1 = s.Show().First(l => l.StartsWith("icon ") && l.Contains("town1_")).Split('(', ')')[1].Replace(",", "");
		s.Run("wait 1\nclick " + town1 + "\nwait 6");
		Assert.Equal("normal_gold", Sprite(s, "level_1"));
		s.Run("click 224 384\nwait 0.5\nclick 224 384\nwait 2");
		Assert.Contains("$900", Line(s, "text_totalvalue"));
		s.Run("click 666 58");
		Assert.True(s.WaitForScene("InteriorScene", 10));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ClockRunsOutUnderTheGoalShowsTheFailedSummaryAndSavesNothing()
	{
		using PlayerSession s = new PlayerSession(SaveWith(("1_0", 200)));
		StartSecondLevel(s);
		s.Run("wait 95");
		Assert.NotNull(Line(s, "closed"));
		WaitForSummary(s);
		Assert.Equal("icon_failed", Sprite(s, "result"));
		Assert.Null(Line(s, "button_continue"));

		// Map: back to the map, the level still open and unscored.
		s.Run("click 358 58");
		Assert.True(s.WaitForScene("MapScene", 10));
		Assert.Equal(0, PlayerDataManager.GetInstance().GetActiveProfile().GetScore(1, 1));
		// The town played from is focused again, the level still open; it can be started again.
		s.Run("wait 1");
		Assert.Equal("normal_unlocked", Sprite(s, "level_2"));
		Assert.Equal("normal_locked", Sprite(s, "level_3"));
		s.Run("click 339 384\nwait 0.5\nclick 339 384");
		Assert.True(s.WaitForScene("InteriorScene", 10));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void PauseStopsTheClockResumeGoesOnAndMapAsksFirst()
	{
		using PlayerSession s = new PlayerSession(SaveWith(("1_0", 200)));
		StartSecondLevel(s);
		s.Run("key Escape\nwait 1");
		string clock = Line(s, "arrow");
		string[] walkers = s.Show().Where(l => l.StartsWith("zombie") && l.Contains("sprite=walk")).ToArray();
		s.Run("wait 3");
		Assert.Equal(clock, Line(s, "arrow"));
		// A customer walking in is held where it stands.
		Assert.NotEmpty(walkers);
		Assert.Equal(walkers, s.Show().Where(l => l.StartsWith("zombie") && l.Contains("sprite=walk")));
		s.Run("click " + Line(s, "button_resume").Split('(', ')')[1].Replace(",", "") + "\nwait 3");
		Assert.NotEqual(clock, Line(s, "arrow"));
		s.Run("key Escape\nwait 1");
		s.Run("click " + Line(s, "button_map").Split('(', ')')[1].Replace(",", "") + "\nwait 1");
		Assert.Equal("InteriorScene", s.Scene);
		s.Run("click " + Line(s, "button_ok").Split('(', ')')[1].Replace(",", "") + "\nwait 2");
		Assert.True(s.WaitForScene("MapScene", 10));
	}

	[Fact]
	public void ScoreAtTheGoalIsSavedAndTheMapOpensTheNextLevel()
	{
		using PlayerSession s = new PlayerSession(SaveWith(("1_0", 200)));
		StartSecondLevel(s);
		// The cash the customers pay; level 2's goal is 200.
		LevelManager.GetInstance().AddScore(200, true);
		WaitForSummary(s);
		Assert.Equal("icon_goal", Sprite(s, "result"));
		s.Run("click 512 58");
		Assert.True(s.WaitForScene("MapScene", 10));
		Assert.Equal(200, PlayerDataManager.GetInstance().GetActiveProfile().GetScore(1, 1));
		Assert.Contains("<Score key=\"1_1\" value=\"200\"", File.ReadAllText(s.SaveDir + GlobalVariables.AppDataLocation + "/profile_Tester.xml"));
		// Back on the map the town played from is focused again.
		s.Run("wait 1");
		Assert.Equal("normal_bronze", Sprite(s, "level_2"));
		Assert.Equal("normal_unlocked", Sprite(s, "level_3"));
	}

	[Fact]
	public void ASecondLevelInTheSameRunPlaysItsOwnCustomersToItsOwnSummary()
	{
		using PlayerSession s = new PlayerSession(SaveWith(("1_0", 200)));
		StartSecondLevel(s);
		LevelManager.GetInstance().AddScore(200, true);
		WaitForSummary(s);
		s.Run("click 512 58");
		Assert.True(s.WaitForScene("MapScene", 10));
		// Level 3 opens with its customer not met before (the card), then the level's notice.
		s.Run("wait 1\nclick 454 384\nwait 0.5\nclick 454 384");
		Assert.True(s.WaitForScene("InteriorScene", 10));
		s.Run("wait 4\nclick 915 46\nwait 5");
		Assert.Contains("Mrs. Stiff", Line(s, "text_title"));
		s.Run("click 512 173");
		Assert.False(PlayerDataManager.GetInstance().GetActiveProfile().CheckNewZombie(2));
		for (int i = 0; i < 50 && !s.Show().Contains("text (819, 614) text=\"Level 3\" alpha=1"); i++) s.Run("wait 0.1");
		Assert.Contains("text (819, 614) text=\"Level 3\" alpha=1", s.Show());
		// Its second customer is served: bone fix once the hero is there (its tutorial clicked on; skull, then the left arm twice), then the casket.
		for (int i = 0; i < 30 && Line(s, "zombie2_0") != "zombie2_0 (150, 234) sprite=idle alpha=1"; i++) s.Run("wait 0.5");
		s.Run("down 150 234\nmove 300 300\nmove 650 380\nup 650 380");
		for (int i = 0; i < 20 && Line(s, "common_bg") == null; i++) s.Run("wait 0.5");
		s.Run("wait 1\nclick 300 600\nwait 1");
		s.Run("click 650 365\nwait 0.2\nclick 554 365\nwait 0.2\nclick 554 365\nwait 2\ndown 650 444\nmove 700 300\nmove 870 220\nup 870 220");
		for (int i = 0; i < 20 && ZombieManager.GetInstance().GetZombie(1)._state != ZombieStateType.FINISHED; i++) s.Run("wait 0.5");
		Assert.Equal(ZombieStateType.FINISHED, ZombieManager.GetInstance().GetZombie(1)._state);
		LevelManager.GetInstance().AddScore(250, true);
		WaitForSummary(s);
		Assert.Contains("1 of 3", Line(s, "text_prepared"));
		s.Run("click 512 58");
		Assert.True(s.WaitForScene("MapScene", 10));
		Assert.True(PlayerDataManager.GetInstance().GetActiveProfile().GetScore(1, 2) > 0);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ServedCustomerHandsOverItsAssistantPartWhichTheWonLevelKeeps()
	{
		using PlayerSession s = new PlayerSession(SaveWith(("1_0", 200)));
		StartSecondLevel(s);
		Assert.Equal("Get an assistant part", NotificationManager.GetInstance().GetNotification(NotificationType.ASSISTANT).transform.FindChild("text").GetComponent<GMText>().GetText());
		// The second customer carries the butler's head: bones, then the casket.
		PlayerDataManager.GetInstance().GetActiveProfile().SaveTutorial(7, 1);
		Zombie carrier = ZombieManager.GetInstance()._zombieList[1];
		s.Run("wait 9\ndown 150 230\nmove 400 300\nmove 650 400\nup 650 400");
		for (int i = 0; i < 60 && carrier.GetStationOfCurrentQueue() != 2; i++) s.Run("wait 1");
		s.Run("down 650 440\nmove 760 300\nmove 870 240\nup 870 240");
		for (int i = 0; i < 40 && Line(s, "part_0") == null; i++) s.Run("wait 0.25");
		Assert.Equal(ZombieStateType.FINISHED, carrier._state);
		Assert.Equal("butler_head", Sprite(s, "part_0"));

		LevelManager.GetInstance().AddScore(200, true);
		WaitForSummary(s);
		Assert.Contains("You found an assistant part!", Line(s, "text_partfound"));
		Assert.Equal("butler_head", Sprite(s, "butler"));
		s.Run("click 512 58");
		Assert.True(s.WaitForScene("MapScene", 10));
		Assert.Contains("<Assistant id=\"1\" parts=\"1,0,0,0,0\"", File.ReadAllText(s.SaveDir + GlobalVariables.AppDataLocation + "/profile_Tester.xml"));
	}

	[Fact]
	public void DraggedZombiesStayOnTheFloorAndSnapToFloorWaypoints()
	{
		using PlayerSession s = new PlayerSession();
		LevelWaypointData data = LevelWaypointData.GetInstance();
		data.Load(1);
		Assert.False(data.IsWithinDragLimits(500, 700));
		Assert.Equal(new UnityEngine.Vector2(500, 470), data.GetClosestDragPointWithOffset(500, 700, 50));
		// The door point is nearest to (512, 600), but a dropped zombie only lands on floor points.
		int id = Map.GetInstance().NearestWayPoint(512, 600, false, true);
		Assert.False(data.GetWaypoint(id)._isDoor);
		Assert.True(data.GetWaypoint(Map.GetInstance().NearestWayPoint(512, 600, true, false))._isDoor);
	}
}
