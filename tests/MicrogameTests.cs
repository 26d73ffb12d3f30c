using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The microgames: one reached from its station in the first level, the others opened as the station opens them
/// (window shown, then set up) in their test mode, played by typed mouse input; then the rules they rest on
/// (timer, relaxed mode, a wrong move, the drag guides).
/// </summary>
public class MicrogameTests
{
	/// <summary>Screen pixel of a point given in world units from the window's centre (test mode opens it there).</summary>
	static string At(double x, double y) => Math.Round(512 + x * 384) + " " + Math.Round(384 + y * 384);

	static T Open<T>(PlayerSession s, int level, GameMode mode = GameMode.NORMAL) where T : MicrogamesWindow, new()
	{
		s.Run("load BaseScene");
		PlayerDataManager.GetInstance().AddPlayer("tester", true);
		PlayerDataManager.GetInstance().GetActiveProfile()._gameMode = mode;
		T window = new T();
		window.Initialize();
		UIManager.GetInstance().AddWindow(window);
		window.Show();
		window.SetupMicrogame_Test(level);
		s.Run("wait 1");
		return window;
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

	/// <summary>The end animation ran and the window went away.</summary>
	static void AssertGone(PlayerSession s, MicrogamesWindow w)
	{
		s.Run("wait 1");
		Assert.False(w._gameObject.active);
		Assert.Empty(s.Errors);
	}

	static void AssertWon(PlayerSession s, MicrogamesWindow w) { WaitEnd(s, w, MicrogameFeedbackState.HAPPY); AssertGone(s, w); }
	static void AssertLost(PlayerSession s, MicrogamesWindow w) { WaitEnd(s, w, MicrogameFeedbackState.ANGRY); AssertGone(s, w); }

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
		AssertWon(s, window);
	}

	[Fact]
	public void FeedingFillsTheAskedDishesAndAWrongDishGoesBack()
	{
		using PlayerSession s = new PlayerSession();
		FeedingGame w = Open<FeedingGame>(s, 1);
		s.Run("click " + At(0.45, 0.1) + "\nwait 1.5");
		Assert.False(w._endFlag);
		Assert.True(Shows(s, "item", "fishc"));
		s.Run("click " + At(0.45, 0.3) + "\nwait 1\nclick " + At(0.45, -0.1));
		WaitEnd(s, w, MicrogameFeedbackState.HAPPY);
		Assert.True(Shows(s, "food", "cake") && Shows(s, "food", "brains"));
		Assert.True(AchievementManager.GetInstance().IsUnlocked("ACH_FEED"));
		AssertGone(s, w);
	}

	[Fact]
	public void MakeupPutsTheAskedItemOnTheFaceAfterAWrongTry()
	{
		using PlayerSession s = new PlayerSession();
		MakeupGame w = Open<MakeupGame>(s, 1);
		s.Run("click " + At(0.45, 0.25) + "\nwait 1.5");
		Assert.False(w._endFlag);
		s.Run("click " + At(0.45, 0));
		WaitEnd(s, w, MicrogameFeedbackState.HAPPY);
		Assert.True(Shows(s, "face_shades", "item06") && Shows(s, "zombie_expression", "z01_happy"));
		Assert.False(s.Show().Any(l => l.StartsWith("face_gas_mask ")));
		AssertGone(s, w);
	}

	[Fact]
	public void MakeupLosesOnAWrongItemWhenTheLevelFailsOnError()
	{
		using PlayerSession s = new PlayerSession();
		MakeupGame w = Open<MakeupGame>(s, 2);
		s.Run("click " + At(0.45, 0));
		AssertLost(s, w);
	}

	[Fact]
	public void ToothbrushFollowsEachArrowAndTheLastStrokeWins()
	{
		using PlayerSession s = new PlayerSession();
		ToothbrushGame w = Open<ToothbrushGame>(s, 1);
		// Zigzag through its four targets.
		s.Run("down 397 384\nmove 474 442\nmove 551 365\nmove 628 442\nup 628 442");
		Assert.False(Shows(s, "stain_1", "stain_1"));
		Assert.True(Shows(s, "arrow_arc", "arc-default"));
		// Arc over the top, clockwise from 150 to 30 degrees around (512, 346).
		s.Run("down 429 394\nmove 464 429\nmove 512 442\nmove 560 429\nmove 595 394\nup 595 394");
		AssertWon(s, w);
	}

	[Fact]
	public void ToothbrushArcFailsWhenTheDragLeavesItsBounds()
	{
		using PlayerSession s = new PlayerSession();
		ToothbrushGame w = Open<ToothbrushGame>(s, 1);
		s.Run("down 397 384\nmove 474 442\nmove 551 365\nmove 628 442\nup 628 442");
		// Out of the arc's rectangle (above y 461) half way: the stroke starts over.
		s.Run("down 429 394\nmove 464 429\nmove 512 500\nmove 560 429\nmove 595 394\nup 595 394\nwait 0.1");
		Assert.False(w._endFlag);
		Assert.True(Shows(s, "button_drag", "button") && s.Show().Any(l => l.StartsWith("button_drag (429, 394)")));
	}

	[Fact]
	public void PhotoShutterOnTheAskedPoseWins()
	{
		using PlayerSession s = new PlayerSession();
		PhotoGame w = Open<PhotoGame>(s, 1);
		// Level 1 holds SHY then HAPPY (the target) for 1.5 s each.
		s.Run("wait 1.2");
		Assert.True(Shows(s, "zombie_poseset_2", "z1b-1"));
		s.Run("click " + At(0.5, -0.3));
		AssertWon(s, w);
	}

	[Fact]
	public void PhotoShutterOnAnotherPoseLoses()
	{
		using PlayerSession s = new PlayerSession();
		PhotoGame w = Open<PhotoGame>(s, 1);
		Assert.True(Shows(s, "zombie_poseset_2", "z1b-2"));
		s.Run("click " + At(0.5, -0.3));
		AssertLost(s, w);
	}

	[Fact]
	public void FlowerStaysOnlyOnTheGlowingSpotOfItsKindAndAFullBouquetWins()
	{
		using PlayerSession s = new PlayerSession();
		FlowerArrangement w = Open<FlowerArrangement>(s, 1);
		string rose = At(0.25, 0.3), daisy = At(0.25, 0.1);
		// The first rose spot glows: a daisy flies there and back.
		s.Run("click " + daisy + "\nwait 1");
		Assert.True(Shows(s, "DAISY", "pieces-daisy_outline"));
		s.Run("click " + rose + "\nwait 0.7\nclick " + rose + "\nwait 0.7\nclick " + daisy);
		WaitEnd(s, w, MicrogameFeedbackState.HAPPY);
		Assert.Equal(3, s.Show().Count(l => l.StartsWith("ROSE ") && l.Contains("sprite=pieces-roses alpha") || l.StartsWith("DAISY ") && l.Contains("sprite=pieces-daisy alpha")));
		Assert.True(AchievementManager.GetInstance().IsUnlocked("ACH_FLOWER"));
		AssertGone(s, w);
	}

	[Fact]
	public void CleansingRemovesEachDirtAndACleanCorpseWins()
	{
		using PlayerSession s = new PlayerSession();
		CleansingGame w = Open<CleansingGame>(s, 1);
		// Level 1 dirt on corpse cz1: bug, cobweb and blood (Data/MicrogameData/cleaning_dirtpos_cz1).
		s.Run("click 351 411\nwait 0.2");
		Assert.False(s.Show().Any(l => l.StartsWith("dirt_bug ")));
		Assert.False(w._endFlag);
		s.Run("click 566 411\nclick 554 300");
		WaitEnd(s, w, MicrogameFeedbackState.HAPPY);
		Assert.False(s.Show().Any(l => l.StartsWith("dirt_")));
		AssertGone(s, w);
	}

	[Fact]
	public void BonesCentreAfterTheirClicksPageByPage()
	{
		using PlayerSession s = new PlayerSession();
		FixBones w = Open<FixBones>(s, 1);
		// Level 1: the skull takes one click, then the arms page shows the left arm needing two.
		string skull = At(0, -0.05), leftArm = At(-0.25, -0.05);
		s.Run("click " + skull + "\nwait 0.2");
		Assert.True(Shows(s, "part_l_arm", "left_arm_right"));
		s.Run("click " + leftArm + "\nwait 0.2");
		Assert.True(Shows(s, "part_l_arm", "left_arm_left_hover"));
		Assert.False(w._endFlag);
		s.Run("click " + leftArm);
		AssertWon(s, w);
	}

	[Fact]
	public void MicrogameLosesWhenItsTimerRunsOut()
	{
		using PlayerSession s = new PlayerSession();
		FeedingGame w = Open<FeedingGame>(s, 1);
		s.Run("wait 11");
		Assert.True(Shows(s, "timer_progress", "timer_low"));
		Assert.False(w._endFlag);
		s.Run("wait 3.5");
		AssertLost(s, w);
	}

	[Fact]
	public void RelaxedModeHasNoTimer()
	{
		using PlayerSession s = new PlayerSession();
		FeedingGame w = Open<FeedingGame>(s, 1, GameMode.RELAXED);
		s.Run("wait 20");
		Assert.False(w._endFlag);
		Assert.False(s.Show().Any(l => l.StartsWith("timer_progress ")));
	}

	[Fact]
	public void GraveHelperPromptIsConfirmedByDraggingAlongItsArrow()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("load BaseScene\nwait 0.2");
		GraveWhackDirection arrow = s.Find<GraveWhackDirection>();
		bool confirmed = false;
		arrow._OnEndReached = () => confirmed = true;
		// Pointing up from (512, 384): the end target is 115 px above.
		arrow.Setup(90.0f);
		arrow.MouseMove(512, 384);
		Assert.True(arrow.MouseDown(512, 384));
		arrow.MouseMove(514, 450);
		arrow.MouseMove(512, 500);
		Assert.True(arrow.MouseUp(512, 500));
		Assert.True(confirmed);
		Assert.False(arrow.gameObject.active);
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
