using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The microgames, each opened by a customer dropped on its station in the first town that has it and played by
/// typed mouse input (a won round pays the customer its bonus; one is lost on time, one runs in relaxed mode);
/// then the grave helper's drag prompts.
/// </summary>
public class MicrogameTests
{
	/// <summary>A save whose profile has every tutorial done and met both customers, in the given mode.</summary>
	static string Save(GameMode mode)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")), folder = dir + GlobalVariables.AppDataLocation;
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "players.xml"), "<Players active=\"Tester\"><Player name=\"Tester\" /></Players>");
		File.WriteAllText(Path.Combine(folder, "profile_Tester.xml"), "<Profile name=\"Tester\" mode=\"" + mode + "\" town=\"1\" level=\"0\" money=\"0\" lastAssistant=\"-1\" "
			+ "lastPart=\"-1\" newPart=\"False\">" + string.Concat(Enumerable.Range(1, 40).Select(t => "<Tutorial id=\"" + t + "\" value=\"1\" />")) + "<Zombie id=\"1\" /><Zombie id=\"2\" /></Profile>");
		return dir;
	}

	/// <summary>Plays level index of the town up to the second customer on a stretcher, drags it onto the station of
	/// its first step and waits for that station's round to open.</summary>
	static T Drop<T>(PlayerSession s, int town, int index) where T : MicrogamesWindow
	{
		s.Run("wait 0.5");
		LevelManager lm = LevelManager.GetInstance();
		lm.SetTown(town);
		lm.SetLevel(lm._townData._levelList[index]);
		lm.PlayLevel(false);
		Assert.True(s.WaitForScene("InteriorScene", 5));
		s.Run("wait 2\nclick 915 46\nwait 3");
		Zombie z = ZombieManager.GetInstance()._zombieList[1];
		for (int i = 0; i < 20 && !z.AllowCarry(); i++) s.Run("wait 0.5");
		Vector2 from = z._station.GetScreenPosition(), st = StationManager.GetInstance().GetStation(z.GetStationOfCurrentQueue(), 0).GetScreenPosition();
		s.Run($"down {from.x} {from.y + 50}\nmove 500 300\nmove {st.x} {st.y + 20}\nup {st.x} {st.y + 20}");
		for (int i = 0; i < 20 && !(Singleton.GetInstance()._activeMicrogamesWindow is T); i++) s.Run("wait 0.5");
		s.Run("wait 1");
		return (T)Singleton.GetInstance()._activeMicrogamesWindow;
	}

	/// <summary>Screen pixel of a point given in world units from the open window's centre; it is on the screen.</summary>
	static string At(PlayerSession s, double x, double y)
	{
		int[] c = Pos(s, "common_bg ").Split(' ').Select(int.Parse).ToArray();
		Assert.InRange(c[0] + x * 384, 0, 1023);
		return Math.Round(c[0] + x * 384) + " " + Math.Round(c[1] + y * 384);
	}

	/// <summary>Screen pixel "x y" of the first shown object whose line starts so (and holds what).</summary>
	static string Pos(PlayerSession s, string start, string what = "")
	{
		string line = s.Show().First(l => l.StartsWith(start) && l.Contains(what));
		string[] xy = line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 1).Split(", ");
		return xy[0] + " " + xy[1];
	}

	static bool Shows(PlayerSession s, string name, string sprite) => s.Show().Any(l => l.StartsWith(name + " ") && l.Contains("sprite=" + sprite + " "));

	/// <summary>Waits for the round's end and checks its mood (the window resets it once it has gone).</summary>
	static void WaitEnd(PlayerSession s, MicrogamesWindow w, MicrogameFeedbackState mood)
	{
		for (int i = 0; i < 60 && !w._endFlag; i++) s.Run("wait 0.05");
		Assert.True(w._endFlag);
		Assert.Equal(mood, w.feedbackState);
	}

	/// <summary>The end animation ran and the window went away with its black fade.</summary>
	static void AssertGone(PlayerSession s, MicrogamesWindow w)
	{
		s.Run("wait 1");
		Assert.False(w._gameObject.active || UIManager.GetInstance().HasBlackFade());
		Assert.Empty(s.Errors);
	}

	/// <summary>The round ended so, and the customer that played it (its index in the queue) has its bonus for a won round or none.</summary>
	static void AssertEnd(PlayerSession s, MicrogamesWindow w, bool won, int zombie = 1)
	{
		WaitEnd(s, w, won ? MicrogameFeedbackState.HAPPY : MicrogameFeedbackState.ANGRY);
		AssertGone(s, w);
		Assert.Equal(won ? 25 : 0, ZombieManager.GetInstance()._zombieList[zombie].GetBonus());
	}

	[Fact]
	public void ChemicalZFromItsStationWinsWhenThePipesJoinEntryToExit()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("load TestJohnny\nwait 8\nclick 723 396");
		PlayerDataManager.GetInstance().GetActiveProfile()._gameMode = GameMode.NORMAL;
		// The first zombie walks in to the stretcher and is dragged from there onto the chemical Z station.
		for (int i = 0; i < 20 && !s.Show().Any(l => l.StartsWith("zombie1_0 ") && l.Contains("sprite=idle")); i++) s.Run("wait 0.5");
		string zombie = Pos(s, "zombie1_0 "), station = Pos(s, "sprite1 ", "sprite=station4_1");
		s.Run("down " + zombie + "\nmove 300 390\nmove " + station + "\nup " + station + "\nwait 4");
		ChemicalZ window = (ChemicalZ)Singleton.GetInstance()._activeMicrogamesWindow;
		Assert.True(Shows(s, "pipe_entry_top", "pipe_entry_top") && Shows(s, "pipe_exit_bot", "pipe_exit_bot"));
		// Top left turns until the flow reaches the bottom left elbow, which then turns until the exit is joined.
		string topLeft = Pos(s, "cell_top_left "), bottomLeft = Pos(s, "cell_bot_left ");
		string bottomLeftGlows = "spr_pipe (" + bottomLeft.Replace(" ", ", ") + ") sprite=elbowbigb ";
		for (int i = 0; i < 4 && !s.Show().Any(l => l.StartsWith(bottomLeftGlows)); i++) s.Run("click " + topLeft + "\nwait 0.3");
		for (int i = 0; i < 4 && !window._endFlag; i++) s.Run("click " + bottomLeft + "\nwait 0.1");
		Assert.True(AchievementManager.GetInstance().IsUnlocked("ACH_CHEMZ"));
		AssertEnd(s, window, true, 0);
	}

	[Fact]
	public void ChemicalZExitTurnedAwayFromItsFeedTakesTheFlowOfItsOtherFlowingNeighbour()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("load TestJohnny\nwait 8\nclick 723 396");
		PlayerDataManager.GetInstance().GetActiveProfile()._gameMode = GameMode.NORMAL;
		// A layout of three crosses and an elbow exit: the exit is fed from the left first, then from the top.
		ChemicalZData data = MicrogameManager.GetInstance().GetChemicalZData(1);
		foreach (ChemZGridPos pos in new[] { ChemZGridPos.TOP_LEFT, ChemZGridPos.TOP_RIGHT, ChemZGridPos.BOT_LEFT })
			data.pipeInfo[pos] = new ChemicalPipeInfo { pipeType = ChemicalPipeType.CROSS };
		data.pipeInfo[ChemZGridPos.BOT_RIGHT] = new ChemicalPipeInfo { pipeType = ChemicalPipeType.ELBOW, pipeRotation = ChemicalPipeRotation.ROT_90 };
		for (int i = 0; i < 20 && !s.Show().Any(l => l.StartsWith("zombie1_0 ") && l.Contains("sprite=idle")); i++) s.Run("wait 0.5");
		string zombie = Pos(s, "zombie1_0 "), station = Pos(s, "sprite1 ", "sprite=station4_1");
		s.Run("down " + zombie + "\nmove 300 390\nmove " + station + "\nup " + station + "\nwait 4");
		ChemicalZ window = (ChemicalZ)Singleton.GetInstance()._activeMicrogamesWindow;
		s.Run("click " + Pos(s, "cell_top_left ") + "\nwait 0.3");
		Assert.Equal(3, s.Show().Count(l => l.StartsWith("spr_pipe ") && l.Contains("sprite=crossbigb ")));
		// The exit turns until its top and right sides are open: its left feed is closed, the top one flows.
		string exit = Pos(s, "cell_bot_right ");
		for (int i = 0; i < 4 && !window._endFlag; i++) s.Run("click " + exit + "\nwait 0.3");
		AssertEnd(s, window, true, 0);
	}

	[Fact]
	public void FeedingFromItsStationTakesTheAskedDishesAndAWrongDishGoesBack()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.NORMAL));
		FeedingGame w = Drop<FeedingGame>(s, 2, 0);
		string cake = At(s, 0.45, 0.3), fish = At(s, 0.45, 0.1), brains = At(s, 0.45, -0.1);
		s.Run("click " + fish + "\nwait 1.5");
		Assert.False(w._endFlag);
		Assert.True(Shows(s, "item", "fishc"));
		s.Run("click " + cake + "\nwait 1\nclick " + brains);
		WaitEnd(s, w, MicrogameFeedbackState.HAPPY);
		Assert.True(Shows(s, "food", "cake") && Shows(s, "food", "brains"));
		Assert.True(AchievementManager.GetInstance().IsUnlocked("ACH_FEED"));
		AssertEnd(s, w, true);
	}

	[Fact]
	public void MakeupFromItsStationIsLostOnTimeAfterAWrongTry()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.NORMAL));
		MakeupGame w = Drop<MakeupGame>(s, 2, 1);
		// Level 1 does not fail on a wrong item: the round goes on until its 12 s run out.
		s.Run("click " + At(s, 0.45, 0.25) + "\nwait 9");
		Assert.False(w._endFlag);
		Assert.True(Shows(s, "timer_progress", "timer_low"));
		AssertEnd(s, w, false);
	}

	[Fact]
	public void ToothbrushFromItsStationFollowsEachArrow()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.NORMAL));
		ToothbrushGame w = Drop<ToothbrushGame>(s, 3, 0);
		string P(int x, int y) => At(s, x / 384.0, y / 384.0);
		// Zigzag through its four targets, then the arc over the top, clockwise from 150 to 30 degrees.
		s.Run($"down {P(-115, 0)}\nmove {P(-38, 58)}\nmove {P(39, -19)}\nmove {P(116, 58)}\nup {P(116, 58)}");
		Assert.False(Shows(s, "stain_1", "stain_1"));
		// The arc's start and end targets show their idle arrow.
		Assert.True(Shows(s, "start", "mini-arrow-yellow ") && Shows(s, "end", "mini-arrow-yellow "));
		s.Run($"down {P(-83, 10)}\nmove {P(-48, 45)}\nmove {P(0, 58)}\nmove {P(48, 45)}\nmove {P(83, 10)}\nup {P(83, 10)}");
		AssertEnd(s, w, true);
	}

	[Fact]
	public void ToothbrushArcReleasedOnItsEndBeforeReachingItIsDoneAndStopsTheBrushSound()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.NORMAL));
		ToothbrushGame w = Drop<ToothbrushGame>(s, 3, 0);
		string P(int x, int y) => At(s, x / 384.0, y / 384.0);
		bool brushing() => s.FindAll<AudioSource>().Any(a => a.isPlaying && a.loop && a.clip.name.EndsWith("station_tooth_brush"));
		s.Run($"down {P(-115, 0)}\nmove {P(-38, 58)}\nmove {P(39, -19)}\nmove {P(116, 58)}\nup {P(116, 58)}");
		// The arc (centre 38.4 px below the window's) is dragged to a third of a degree short of its end, where the
		// brush already sits on the end target, and released there.
		s.Run($"down {P(-83, 10)}\nmove {P(-48, 45)}\nmove {P(0, 58)}\nmove {P(48, 45)}\nmove {P(129, 37)}");
		Assert.True(brushing());
		s.Run($"up {P(129, 37)}");
		Assert.False(brushing());
		Assert.True(s.Find<ToothbrushStage>().GetComponentsInChildren<ParticleSystem>().Single().isPlaying);
		AssertEnd(s, w, true);
	}

	[Fact]
	public void PhotoFromItsStationInRelaxedModeHasNoTimerAndTheAskedPoseWins()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.RELAXED));
		PhotoGame w = Drop<PhotoGame>(s, 3, 1);
		s.Run("wait 15");
		Assert.False(w._endFlag);
		Assert.False(s.Show().Any(l => l.StartsWith("timer_progress ")));
		// The customer (looks 2) is happy in pose sprite z2-1.
		for (int i = 0; i < 50 && !Shows(s, "zombie_poseset_2", "z2-1"); i++) s.Run("wait 0.1");
		s.Run("click " + At(s, 0.5, -0.3));
		AssertEnd(s, w, true);
	}

	[Fact]
	public void FlowerFromItsStationStaysOnlyOnTheGlowingSpotOfItsKind()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.NORMAL));
		FlowerArrangement w = Drop<FlowerArrangement>(s, 4, 0);
		string rose = At(s, 0.25, 0.3), daisy = At(s, 0.25, 0.1);
		// The first rose spot glows: a daisy flies there and back.
		s.Run("click " + daisy + "\nwait 1");
		Assert.True(Shows(s, "DAISY", "pieces-daisy_outline"));
		// Each hit moves the glow on to the next spot in order: the daisy, then the second rose.
		s.Run("click " + rose + "\nwait 0.7\nclick " + daisy + "\nwait 0.7\nclick " + rose);
		WaitEnd(s, w, MicrogameFeedbackState.HAPPY);
		Assert.Equal(3, s.Show().Count(l => l.StartsWith("ROSE ") && l.Contains("sprite=pieces-roses alpha") || l.StartsWith("DAISY ") && l.Contains("sprite=pieces-daisy alpha")));
		Assert.True(AchievementManager.GetInstance().IsUnlocked("ACH_FLOWER"));
		AssertEnd(s, w, true);
	}

	[Fact]
	public void CleansingFromItsStationRemovesEachDirt()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.NORMAL));
		CleansingGame w = Drop<CleansingGame>(s, 4, 1);
		// Level 1 dirt on corpse cz2 (the customer's looks): bug, cobweb and blood, 0.05 below Data/MicrogameData/cleaning_dirtpos_cz2.
		s.Run("click " + At(s, -0.39, 0.1) + "\nwait 0.2");
		Assert.False(s.Show().Any(l => l.StartsWith("dirt_bug ")));
		s.Run("click " + At(s, 0.14, 0.07) + "\nclick " + At(s, 0.14, -0.16));
		WaitEnd(s, w, MicrogameFeedbackState.HAPPY);
		Assert.False(s.Show().Any(l => l.StartsWith("dirt_")));
		AssertEnd(s, w, true);
	}

	[Fact]
	public void BonesFromTheirStationCentreAfterTheirClicksPageByPage()
	{
		using PlayerSession s = new PlayerSession(Save(GameMode.NORMAL));
		FixBones w = Drop<FixBones>(s, 1, 1);
		// Level 1: the skull takes one click, then the arms page shows the left arm needing two.
		string skull = At(s, 0, -0.05), leftArm = At(s, -0.25, -0.05);
		s.Run("click " + skull + "\nwait 0.2");
		Assert.True(Shows(s, "part_l_arm", "left_arm_right"));
		s.Run("click " + leftArm + "\nwait 0.2");
		Assert.True(Shows(s, "part_l_arm", "left_arm_left_hover"));
		Assert.False(w._endFlag);
		s.Run("click " + leftArm);
		AssertEnd(s, w, true);
	}

	[Fact]
	public void GraveHelperPromptIsConfirmedByDraggingAlongItsArrow()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("load BaseScene\nwait 0.2");
		GraveWhackDirection arrow = s.Find<GraveWhackDirection>();
		int confirmed = 0;
		arrow._OnEndReached = () => confirmed++;
		// Pointing up from (512, 384): the end target is 115 px above.
		arrow.Setup(90.0f);
		arrow.MouseMove(512, 384);
		Assert.True(arrow.MouseDown(512, 384));
		arrow.MouseMove(514, 450);
		arrow.MouseMove(512, 500);
		Assert.True(arrow.MouseUp(512, 500));
		Assert.Equal(1, confirmed);
		Assert.False(arrow.gameObject.active);
		// A later release anywhere confirms nothing more.
		Assert.False(arrow.MouseUp(100, 100));
		Assert.Equal(1, confirmed);
	}

	[Fact]
	public void GraveHelperPromptsAtTheCasketEndItsTimedTaskEarly()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("wait 2");
		PlayerProfile profile = PlayerDataManager.GetInstance().GetActiveProfile();
		profile._gameMode = GameMode.NORMAL;
		for (int i = 0; i < 60; i++) profile.SaveTutorial(i, 1);
		LevelManager.GetInstance().SetTown(1);
		LevelManager.GetInstance().SetLevel(1);
		LevelManager.GetInstance().PlayLevel(false);
		s.Run("wait 8");
		// The first customer is dragged to each station of its queue; their microgames run out on their clocks.
		Zombie z = ZombieManager.GetInstance()._zombieList[0];
		for (int step = 0; step < 4; step++)
		{
			Vector2 from = z._station.GetScreenPosition(), st = StationManager.GetInstance().GetStation(z.GetStationOfCurrentQueue(), 0).GetScreenPosition();
			s.Run($"down {from.x} {from.y + 50}\nmove 600 300\nmove {st.x} {st.y + 20}\nup {st.x} {st.y + 20}");
			for (int i = 0; i < 20 && z._state != ZombieStateType.INGAME_PROCESSING; i++) s.Run("wait 0.5");
			if (z._station._type == StationType.CASKET) break;
			for (int i = 0; i < 60 && z._state == ZombieStateType.INGAME_PROCESSING; i++) s.Run("wait 1");
		}
		// On the casket (a 3 s timed task) the helper asks for drags; each is made along its arrow.
		Assert.True(Shows(s, "part1", "timer_part1"));
		int prompts = 0;
		for (; prompts < 5 && Shows(s, "GraveWhackHelper(Clone)", "arrow_red"); prompts++)
		{
			int[] a = Pos(s, "button_drag ").Split(' ').Select(int.Parse).ToArray(), b = Pos(s, "target_end ").Split(' ').Select(int.Parse).ToArray();
			// Release a little past the end target.
			int x = b[0] + (b[0] - a[0]) / 10, y = b[1] + (b[1] - a[1]) / 10;
			s.Run($"down {a[0]} {a[1]}\nmove {(a[0] + b[0]) / 2} {(a[1] + b[1]) / 2}\nmove {x} {y}\nup {x} {y}");
		}
		Assert.InRange(prompts, 1, 4);
		// The last drag fast-forwards the station's timer: the customer is done and leaves long before 3 s.
		s.Run("wait 0.2");
		Assert.Equal(ZombieStateType.FINISHED, ZombieManager.GetInstance()._zombieList[0]._state);
		Assert.False(s.Show().Any(l => l.StartsWith("part1 ") || l.StartsWith("GraveWhackHelper")));
		Assert.Empty(s.Errors);
	}
}
