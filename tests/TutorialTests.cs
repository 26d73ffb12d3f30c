using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// In-level tutorials, side quests, power-ups, notices and achievements, played through the host from
/// a saved profile: each level is started as the map starts it (town, level, PlayLevel).
/// </summary>
public class TutorialTests
{
	/// <summary>A save folder with the NORMAL-mode profile "Tester" that has finished the given tutorials.</summary>
	static string SaveWith(params int[] tutorials)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		string folder = dir + GlobalVariables.AppDataLocation;
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "players.xml"), "<Players active=\"Tester\"><Player name=\"Tester\" /></Players>");
		File.WriteAllText(Path.Combine(folder, "profile_Tester.xml"), "<Profile name=\"Tester\" mode=\"NORMAL\" town=\"1\" level=\"0\" money=\"0\" "
			+ "lastAssistant=\"-1\" lastPart=\"-1\" newPart=\"False\">"
			+ string.Concat(tutorials.Select(t => "<Tutorial id=\"" + t + "\" value=\"1\" />")) + "</Profile>");
		return dir;
	}

	static readonly int[] FirstTutorials = { 1, 2, 3, 4, 5, 18, 19, 21, 27, 28, 29 };

	/// <summary>Starts level index of town as the map does.</summary>
	static void Start(PlayerSession s, int town, int index)
	{
		s.Run("wait 0.5");
		LevelManager lm = LevelManager.GetInstance();
		lm.SetTown(town);
		lm.SetLevel(lm._townData._levelList[index]);
		lm.PlayLevel(false);
	}

	/// <summary>Starts a funeral-home level and plays up to the play stage (Play on the upgrade bar).</summary>
	static PlayerSession Play(int town, int index, params int[] tutorials)
	{
		PlayerSession s = new PlayerSession(SaveWith(tutorials));
		Start(s, town, index);
		Assert.True(s.WaitForScene("InteriorScene", 5));
		// After the upgrade stage the first customer not met before is introduced by its card: clicked away.
		if (town != 1 || index != 0) s.Run("wait 2\nclick 915 46\nwait 5\nclick 512 173");
		s.Run("wait 3");
		Assert.Equal(GameStateType.PLAY, s.Find<InteriorScene>()._gameStateType);
		return s;
	}

	static string Line(PlayerSession s, string name) => s.Show().LastOrDefault(l => l.StartsWith(name + " "));

	static string Arrow(PlayerSession s) => s.Show().LastOrDefault(l => l.StartsWith("arrow ") && l.Contains("sprite=arrow_down"));

	static string At(PlayerSession s, string name)
	{
		string line = Line(s, name);
		return line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 1).Replace(",", "");
	}

	static PlayerProfile Profile => PlayerDataManager.GetInstance().GetActiveProfile();

	[Fact]
	public void FirstLevelTeachesStepByStepWithArrowOnTheTarget()
	{
		using PlayerSession s = Play(1, 0);
		Assert.Contains("Welcome to your funeral", Line(s, "text_instructions"));
		Assert.Null(Arrow(s));

		s.Run("click 300 300");
		Assert.Contains("Prepare each corpse", Line(s, "text_instructions"));
		// Last step of the first tutorial: the level goes on and the first customer comes in, with its own tutorial.
		s.Run("click 300 300\nclick 300 300\nwait 3");
		Assert.Contains("Drag the corpse from the", Line(s, "text_instructions"));
		string zombie = At(s, "zombie1_0");
		Assert.StartsWith("arrow (" + zombie.Split(' ')[0] + ",", Arrow(s));

		// Done as told: the corpse dropped on the ChemicalZ station moves the tutorial on and the arrow follows.
		s.Run("down " + zombie + "\nmove 300 390\nmove 420 380\nup 420 380\nwait 0.5");
		Assert.Contains("Join the pipes", Line(s, "text_instructions"));
		Assert.StartsWith("arrow (420,", Arrow(s));
	}

	[Fact]
	public void FinishedStationTasksMoveTheFirstCorpseTutorialOn()
	{
		using PlayerSession s = Play(1, 0);
		s.Run("click 300 300\nclick 300 300\nclick 300 300\nwait 3");
		// The ChemicalZ microgame runs out on its clock: its task is done and the tutorial says so.
		s.Run("down " + At(s, "zombie1_0") + "\nmove 300 390\nmove 420 380\nup 420 380\nwait 50");
		Assert.Contains("Well done!", Line(s, "text_instructions"));
		s.Run("click 300 300\ndown 420 440\nmove 550 400\nmove 650 380\nup 650 380\nwait 50");
		Assert.Contains("Great!", Line(s, "text_instructions"));
		s.Run("click 300 300\nclick 300 300\ndown 650 440\nmove 750 300\nmove 870 240\nup 870 240\nwait 8");
		Assert.Contains("Your first corpse is done", Line(s, "text_instructions"));
		Assert.Equal(ZombieStateType.FINISHED, ZombieManager.GetInstance().GetZombie(0)._state);
		// After the last step the level goes on: the next customer comes in with its own tutorial.
		s.Run("click 300 300\nwait 3");
		Assert.NotEqual(ZombieStateType.WAITING, ZombieManager.GetInstance().GetZombie(1)._state);
		Assert.Equal(21, TutorialManager.GetInstance().GetCurrentTutorialID());
	}

	[Fact]
	public void SkipEndsTheFirstLevelTutorials()
	{
		using PlayerSession s = Play(1, 0);
		Assert.NotNull(Line(s, "text_instructions"));
		s.Run("click " + At(s, "button_skip") + "\nwait 3");

		Assert.Null(Line(s, "text_instructions"));
		Assert.All(new[] { 1, 2, 3, 18, 21 }, id => Assert.Equal(1, Profile.GetTutorial(id)));
		// Customers come in without waiting for the tutorials.
		Assert.NotNull(Line(s, "zombie1_0"));
		Assert.True(ZombieManager.GetInstance()._allowZombieEntrance);
	}

	[Fact]
	public void SideQuestShowsItsGoalAndCountsCollectedItems()
	{
		using PlayerSession s = Play(1, 2, FirstTutorials);
		Assert.Contains("sprite=sq_collect", Line(s, "icon"));
		Assert.Contains(s.Show(), l => l.StartsWith("text (") && l.EndsWith("text=\"0/3\" alpha=1"));

		s.Run("click " + At(s, "lost_item"));
		Assert.Contains(s.Show(), l => l.StartsWith("text (") && l.EndsWith("text=\"1/3\" alpha=1"));
		Assert.Equal(2, s.Show().Count(l => l.StartsWith("lost_item ")));

		// The last item finishes the quest and pays its reward.
		int before = LevelManager.GetInstance()._totalScore;
		s.Run("click " + At(s, "lost_item"));
		s.Run("click " + At(s, "lost_item"));
		Assert.Contains(s.Show(), l => l.StartsWith("text (") && l.EndsWith("text=\"3/3\" alpha=1"));
		Assert.Equal(before + 150, LevelManager.GetInstance()._totalScore);
	}

	[Fact]
	public void PowerUpOfTheTownFiresOnceAndGreysOut()
	{
		using PlayerSession s = Play(2, 1, FirstTutorials);
		// Town 2 unlocks chamomile only.
		Assert.NotNull(Line(s, "powerup_1"));
		Assert.Null(Line(s, "powerup_2"));

		s.Run("click 51 192\nwait 0.5");
		Assert.Null(Line(s, "powerup_1"));
		float alpha = Alpha(Line(s, "whiteoverlay(Clone)"));
		Assert.InRange(alpha, 0.3f, 0.7f);
		Assert.True(AchievementManager.GetInstance().IsUnlocked("ACH_CHAMOMILE"));

		// A second click on its place fires nothing: the flash keeps fading.
		s.Run("click 51 192");
		Assert.True(Alpha(Line(s, "whiteoverlay(Clone)")) < alpha);
	}

	static float Alpha(string line) => float.Parse(line.Substring(line.LastIndexOf('=') + 1), CultureInfo.InvariantCulture);

	[Fact]
	public void PassingTheGoalScoreShowsTheGoalPopup()
	{
		using PlayerSession s = Play(1, 1, FirstTutorials);
		Assert.DoesNotContain(s.Show(), l => l.Contains("Goal reached!"));
		LevelManager.GetInstance().AddScore(LevelManager.GetInstance()._selectedQueueData._goalScore, true);
		s.Run("wait 0.5");
		Assert.Contains(s.Show(), l => l.Contains("Goal reached!"));
	}

	[Fact]
	public void FinishingTheTutorialLevelUnlocksItsAchievementOnTheProfile()
	{
		using PlayerSession s = Play(1, 0, FirstTutorials);
		LevelManager.GetInstance().AddScore(LevelManager.GetInstance()._selectedQueueData._goalScore, true);
		s.Find<InteriorScene>().PlayFinished();
		for (int i = 0; i < 10 && Line(s, "button_continue") == null; i++) s.Run("wait 1");
		s.Run("click " + At(s, "button_continue") + "\nwait 1");

		Assert.True(AchievementManager.GetInstance().IsUnlocked("ACH_GRADUATE"));
		string saved = File.ReadAllText(PlayerProfile.GetFilePath("Tester"));
		Assert.Contains("<Achievement id=\"ACH_GRADUATE\"", saved);
	}

	[Fact]
	public void MicrogameShowsItsTutorialOnItsFirstPlayAndSkipLetsTheClocksRun()
	{
		using PlayerSession s = Play(1, 1, FirstTutorials);
		s.Run("wait 2\ndown 150 380\nmove 300 380\nmove 420 400\nup 420 400\nwait 3");
		Assert.NotNull(Line(s, "instructions_text"));
		Assert.Contains("Mix the chemicals", Line(s, "text_instructions"));
		Assert.Equal(6, TutorialManager.GetInstance().GetCurrentTutorialID());
		// Skip: the level's clock and the round's timer run again.
		s.Run("click " + At(s, "button_skip") + "\nwait 1");
		Assert.False(((MainHud)UIManager.GetInstance().GetWindow(UI_Type.HUD))._pauseTime);
		Assert.False(Singleton.GetInstance()._activeMicrogamesWindow.HasTutorial);
	}

	[Fact]
	public void TwoCustomersWaitingOnStationsShowTheQueueTutorialWithTheirNames()
	{
		using PlayerSession s = Play(1, 1, FirstTutorials.Where(t => t != 4).ToArray());
		// Both dropped before the hero, walking to the first, gets there.
		s.Run("wait 6\ndown 150 380\nmove 300 380\nmove 420 400\nup 420 400\ndown 150 220\nmove 400 300\nmove 650 400\nup 650 400");
		Assert.Contains("waiting at \\nChemicalZ and Bonefix", Line(s, "text_instructions"));
		Assert.True(Singleton.GetInstance()._mainCharacter._queueTutorial);
	}

	[Fact]
	public void GraveyardGameShowsItsPagedTutorialOnce()
	{
		string save = SaveWith(FirstTutorials);
		using (PlayerSession s = new PlayerSession(save))
		{
			Start(s, 1, 5);
			Assert.True(s.WaitForScene("WhackScene", 5));
			s.Run("wait 2");
			Assert.Contains("Zombies rise from the", Line(s, "text_instructions"));
			Assert.Null(Line(s, "button_left"));
			s.Run("click " + At(s, "button_right"));
			Assert.Contains("Drag them back into", Line(s, "text_instructions"));
			s.Run("click " + At(s, "button_right"));
			Assert.Null(Line(s, "button_right"));
			s.Run("click " + At(s, "button_continue") + "\nwait 1");
			Assert.Null(Line(s, "text_instructions"));
			Assert.Equal(1, Profile.GetTutorial(14));
		}
		using (PlayerSession s = new PlayerSession(save))
		{
			Start(s, 1, 5);
			Assert.True(s.WaitForScene("WhackScene", 5));
			s.Run("wait 2");
			Assert.Null(Line(s, "text_instructions"));
		}
	}

	/// <summary>Starts town 1's VIP level, clicks its VIP card away and waits for the first customer to come in at the door.</summary>
	static PlayerSession PlayVip()
	{
		PlayerSession s = new PlayerSession(SaveWith(FirstTutorials));
		Start(s, 1, 4);
		Assert.True(s.WaitForScene("InteriorScene", 5));
		// The card of a customer not met before comes first, then the VIP's.
		s.Run("wait 2\nclick 915 46\nwait 3");
		Assert.Contains("Stiff", Line(s, "text_title"));
		s.Run("click " + At(s, "button_ok") + "\nwait 3");
		Assert.Contains("VIP", Line(s, "text_title"));
		s.Run("click " + At(s, "button_ok"));
		for (int i = 0; i < 50 && Line(s, "zombie1_0") == null; i++) s.Run("wait 0.1");
		return s;
	}

	static void WaitForEnd(PlayerSession s)
	{
		for (int i = 0; i < 40 && s.Find<InteriorScene>()._gameStateType != GameStateType.END; i++) s.Run("wait 5");
		s.Run("wait 3");
	}

	[Fact]
	public void VipLeftAloneIsBittenByEachCustomerAndTheThirdBiteFailsTheLevelAndWipesItsScore()
	{
		using PlayerSession s = PlayVip();
		LevelManager.GetInstance().AddScore(100, true);
		s.Run("wait 2");
		Assert.Contains("sprite=hit", Line(s, "vip_0"));
		Assert.True(SideQuestManager.GetInstance().HasVIP());

		WaitForEnd(s);
		Assert.False(SideQuestManager.GetInstance().HasVIP());
		Assert.Equal(0, LevelManager.GetInstance()._totalScore);
		Assert.Contains("The VIP left unhappy", Line(s, "text_totaltitle"));
	}

	[Fact]
	public void ClickingTheWalkingAttackerSendsTheHeroToWhackItAndTheVipSurvivesAndPays()
	{
		using PlayerSession s = PlayVip();
		s.Run("wait 0.2\nclick " + At(s, "zombie1_0") + "\nwait 2");
		Assert.Contains("sprite=dazed", Line(s, "zombie1_0"));
		Assert.Contains("sprite=idle", Line(s, "vip_0"));

		WaitForEnd(s);
		Assert.True(SideQuestManager.GetInstance().HasVIP());
		Assert.Contains("sprite=thankful", Line(s, "vip_0"));
		Assert.Equal("300", Line(s, "text_totalvalue").Split('"')[1]);
	}

	[Fact]
	public void TutorialsUnlockUpToTheCurrentLevelAndStayOnceFinished()
	{
		using PlayerSession s = new PlayerSession(SaveWith(2));
		LevelManager lm = LevelManager.GetInstance();
		lm._currentScene = SceneType.FUNERARIA;
		lm._townID = 1;
		lm._levelIndex = 1;
		TutorialManager tm = TutorialManager.GetInstance();
		tm.PrepareTutorial();
		// Town 1 level 1 opens the tutorials of levels 0 and 1, never a finished one, a later town's, or a graveyard's.
		Assert.True(tm._availableTutorials.ContainsKey(1) && tm._availableTutorials.ContainsKey(4));
		Assert.False(tm._availableTutorials.ContainsKey(2) || tm._availableTutorials.ContainsKey(19) || tm._availableTutorials.ContainsKey(15));

		lm._currentScene = SceneType.STONE_DEFENSE;
		tm.PrepareTutorial();
		Assert.True(tm._availableTutorials.ContainsKey(15));
		Assert.False(tm._availableTutorials.ContainsKey(1));
	}

	[Fact]
	public void AchievementCountsEachTownOnceAndOnlyTheTownsItNames()
	{
		using PlayerSession s = new PlayerSession(SaveWith());
		AchievementManager am = AchievementManager.GetInstance();
		am.CustomTrigger(AchievementTriggerType.ALL_VEHICLE_TOWNS_FINISHED, 3);
		am.CustomTrigger(AchievementTriggerType.ALL_VEHICLE_TOWNS_FINISHED, 3);
		am.CustomTrigger(AchievementTriggerType.ALL_VEHICLE_TOWNS_FINISHED, 1);
		Assert.Equal(new[] { 3 }, am.GetProgress("ACH_ALL_VEHICLES"));
		for (int town = 4; town <= 8; town++) am.CustomTrigger(AchievementTriggerType.ALL_VEHICLE_TOWNS_FINISHED, town);
		Assert.False(am.IsUnlocked("ACH_ALL_VEHICLES"));
		am.CustomTrigger(AchievementTriggerType.ALL_VEHICLE_TOWNS_FINISHED, 9);
		Assert.True(am.IsUnlocked("ACH_ALL_VEHICLES"));
	}

	[Fact]
	public void NoticesOfOneCornerWaitTheirTurn()
	{
		using PlayerSession s = new PlayerSession(SaveWith());
		NotificationManager nm = NotificationManager.GetInstance();
		nm.AddToNotifications(NotificationType.ASSISTANT);
		nm.AddToNotifications(NotificationType.SIDEQUEST_COLLECTION);
		nm.AddToNotifications(NotificationType.LEVEL);
		nm.ShowAssistantNofication();
		nm.ShowSideQuestNotification();
		nm.ShowLevelNotification();
		// The side-quest notice shares the lower corner with the assistant one; the level notice has its own.
		Assert.True(nm.GetNotification(NotificationType.ASSISTANT).gameObject.active);
		Assert.False(nm.GetNotification(NotificationType.SIDEQUEST_COLLECTION).gameObject.active);
		Assert.True(nm.GetNotification(NotificationType.LEVEL).gameObject.active);

		nm.GetNotification(NotificationType.ASSISTANT).EndNotification();
		Assert.True(nm.GetNotification(NotificationType.SIDEQUEST_COLLECTION).gameObject.active);
	}
}
