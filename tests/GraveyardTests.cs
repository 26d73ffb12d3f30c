using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The graveyard games (whack zombie, whack pattern, stone defense, rail defense, matching puzzle), each
/// started from its level on the map and played through the host as a user would.
/// </summary>
public class GraveyardTests
{
	const string Profile = "Velrivex Games/Grave Mania 2";
	static readonly string[] TownIcons = { "128 154", "282 192", "435 230", "589 269", "742 307" };

	/// <summary>A save folder with profile "Tester": every level before level 6 of the town passed, and the
	/// tutorials given done.</summary>
	static string SaveBefore(int town, string tutorials)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		string folder = Path.Combine(dir, Profile);
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "players.xml"), "<Players active=\"Tester\"><Player name=\"Tester\" /></Players>");
		string lines = "";
		for (int t = 1; t <= town; t++)
			for (int l = 0; l < (t < town ? 6 : 5); l++) lines += "<Score key=\"" + t + "_" + l + "\" value=\"1000\" />";
		foreach (string id in ("1,2,3," + tutorials).Split(',', StringSplitOptions.RemoveEmptyEntries))
			lines += "<Tutorial id=\"" + id + "\" value=\"1\" />";
		File.WriteAllText(Path.Combine(folder, "profile_Tester.xml"), "<Profile name=\"Tester\" mode=\"NORMAL\" town=\"1\" level=\"0\" money=\"0\" "
			+ "lastAssistant=\"-1\" lastPart=\"-1\" newPart=\"False\">" + lines + "</Profile>");
		return dir;
	}

	/// <summary>From the main menu to the map, the town focused, and its graveyard level (the sixth) started.</summary>
	static void PlayGraveyardLevel(PlayerSession s, int town, string scene)
	{
		Assert.True(s.WaitForScene("MainMenuScene", 60));
		s.Run("wait 1\nclick 128 576");
		Assert.True(s.WaitForScene("MapScene", 10));
		// Bonnie walks to a town other than the first; the town opens when she is there.
		s.Run("wait 1\nclick " + TownIcons[town - 1]);
		for (int i = 0; i < 15 && Line(s, "level_6") == null; i++) s.Run("wait 1");
		s.Run("click 800 384\nwait 0.5\nclick 800 384");
		Assert.True(s.WaitForScene(scene, 5));
		s.Run("wait 1");
	}

	static string Line(PlayerSession s, string name) => s.Show().FirstOrDefault(l => l.StartsWith(name + " "));

	static string Text(PlayerSession s, string name)
	{
		string line = Line(s, name);
		return line == null ? null : line.Substring(line.IndexOf("text=\"") + 6).Split('"')[0];
	}

	/// <summary>Screen points of the zombies shown (their animated sprite objects).</summary>
	static List<(float x, float y, string sprite)> Zombies(PlayerSession s)
	{
		List<(float, float, string)> found = new List<(float, float, string)>();
		foreach (string l in s.Show().Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^zombie\d+_\d+ ")))
		{
			string[] xy = l.Substring(l.IndexOf('(') + 1).Split(')')[0].Split(',');
			found.Add((float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), l.Substring(l.IndexOf("sprite=") + 7).Split(' ')[0]));
		}
		return found;
	}

	static void Drag(PlayerSession s, float fromX, float fromY, float toX, float toY)
	{
		s.Run(FormattableString.Invariant($"down {fromX} {fromY - 6}\nmove {(fromX + toX) / 2} {(fromY + toY) / 2}\nmove {toX} {toY}\nup {toX} {toY}"));
	}

	static readonly (float x, float y)[] Graves = { (200, 420), (420, 420), (640, 420), (860, 420), (310, 220), (530, 220), (750, 220) };

	/// <summary>A grave other than the one under the zombie at x.</summary>
	static (float x, float y) OtherGrave(float x) => Graves.First(g => Math.Abs(g.x - x) > 50);

	static void WaitForSummary(PlayerSession s, int maxSeconds)
	{
		for (int i = 0; i < maxSeconds && Text(s, "text_totalvalue") == null; i++) s.Run("wait 1");
		s.Run("wait 2");
	}

	[Fact]
	public void WhackZombieFromMap_ZombieDraggedIntoAnOpenGraveScores_ClockEndsWithSavedSummary()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(1, ""));
		PlayGraveyardLevel(s, 1, "WhackScene");
		// A new player pages through the graveyard tutorial first.
		Assert.Equal("Zombies rise from the \\ngraves. ", Text(s, "text_instructions"));
		s.Run("click 781 442\nclick 781 442\nclick 512 211\nwait 1");

		var zombie = Assert.Single(Zombies(s));
		// Let go over nothing: it goes back to its grave and nothing is paid.
		Drag(s, zombie.x, zombie.y, 512, 600);
		Assert.Equal("$0", Text(s, "text_scorevalue"));
		Assert.Equal(zombie.x, Zombies(s).Single().x);

		var grave = OtherGrave(zombie.x);
		Drag(s, zombie.x, zombie.y, grave.x, grave.y + 10);
		Assert.Equal("$100", Text(s, "text_scorevalue"));
		Assert.Contains(Zombies(s), z => z.x == grave.x && z.sprite == "casket");
		Assert.Equal(GraveState.CLOSED, StationManager.GetInstance()._stationList.Single(st => st.GetScreenPosition().x == grave.x)._graveState);

		// The night clock ends the level; the summary adds the consolation cash and the success is saved.
		WaitForSummary(s, 70);
		Assert.Equal("$200", Text(s, "text_totalvalue"));
		s.Run("click 666 154");
		Assert.True(s.WaitForScene("MapScene", 5));
		Assert.Equal(200, PlayerDataManager.GetInstance().GetActiveProfile().GetScore(1, 5));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void WhackZombie_AGraveHoldingAZombieRefusesAnother()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(1, "14"));
		PlayGraveyardLevel(s, 1, "WhackScene");
		s.Run("wait 5");
		var out2 = Zombies(s);
		Assert.Equal(2, out2.Count);
		Drag(s, out2[0].x, out2[0].y, out2[1].x, out2[1].y - 40);
		Assert.Equal("$0", Text(s, "text_scorevalue"));
		Assert.Equal(out2.Select(z => z.x).OrderBy(x => x), Zombies(s).Select(z => z.x).OrderBy(x => x));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void WhackZombie_LeftAloneIsLostAfterThreeEscapes()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(1, "14"));
		PlayGraveyardLevel(s, 1, "WhackScene");
		// The escape meter has a slot for each escape the night allows.
		Assert.Equal(3, s.Show().Count(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^zombie\d ")));
		float start = UnityEngine.Time.time;
		WaitForSummary(s, 60);
		Assert.True(UnityEngine.Time.time - start < 50);
		Assert.Equal(3, ZombieManager.GetInstance().CountEscapedZombies());
		Assert.Equal("$100", Text(s, "text_totalvalue"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void WhackZombie_AZombieInAClosedGraveStaysThere_HiddenZombiesShowNoHealthBar()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(1, "14"));
		PlayGraveyardLevel(s, 1, "WhackScene");
		var zombie = Assert.Single(Zombies(s));
		Assert.Equal(5, s.Show().Count(l => l.StartsWith("fill_")));
		var grave = OtherGrave(zombie.x);
		Drag(s, zombie.x, zombie.y, grave.x, grave.y + 10);
		var shut = Zombies(s).Single(z => z.x == grave.x);
		var other = Graves.First(g => g.x != grave.x && g.x != zombie.x);
		Drag(s, shut.x, shut.y, other.x, other.y + 10);
		Assert.Equal("$100", Text(s, "text_scorevalue"));
		Assert.Equal(shut, Zombies(s).Single(z => z.x == grave.x));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void WhackAfterStoneDefenseInOneRun_ItsZombiesStillEscape()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(3, "14,15"));
		PlayGraveyardLevel(s, 3, "StoneDefenseScene");
		WaitForSummary(s, 40);
		s.Run("click 666 154");
		Assert.True(s.WaitForScene("MapScene", 5));
		// Town 1 from the map (a click puts town 3 away first); its played graveyard level starts from its summary.
		for (int i = 0; i < 30 && (Text(s, "text_town") != "Town 1" || Line(s, "level_6") == null); i++)
			s.Run("click " + s.Show().First(l => l.Contains("sprite=town1_")).Split('(', ')')[1].Replace(",", "") + "\nwait 1");
		s.Run("click 800 384\nwait 0.5\nclick 800 384\nwait 1.5\nclick 666 154");
		Assert.True(s.WaitForScene("WhackScene", 5));
		float start = UnityEngine.Time.time;
		WaitForSummary(s, 60);
		Assert.True(UnityEngine.Time.time - start < 50);
		Assert.Equal(3, ZombieManager.GetInstance().CountEscapedZombies());
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void WhackPatternFromMap_OnlyTheNextZombieOfThePatternCounts_APatternIsMadeFromTheQueue()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(2, "16"));
		PlayGraveyardLevel(s, 2, "WhackPatternScene");
		int[] pattern = WhackPatternManager.GetInstance().whackZombiePattern;
		Assert.Equal(3, pattern.Length);
		Assert.StartsWith("z" + pattern[0], Line(s, "zombie1").Split("sprite=")[1]);

		// Each zombie is put back in its own grave as it climbs out, while it is the next kind of the
		// pattern; the first of another kind is put back too and is not ticked, the others escape.
		int next = 0;
		bool wrongPutBack = false;
		foreach (Zombie z in ZombieManager.GetInstance()._zombieList)
		{
			for (int i = 0; i < 120 && z._state == ZombieStateType.WAITING; i++) s.Run("wait 0.5");
			bool right = z.GetId() == pattern[next];
			if (!right && wrongPutBack) continue;
			var grave = Graves.Single(g => g.x == z._station.GetScreenPosition().x);
			var point = Zombies(s).Single(p => p.x == grave.x);
			Drag(s, point.x, point.y, grave.x, grave.y + 10);
			if (right && ++next == 3) break;
			wrongPutBack |= !right;
			Assert.True(next == 0 || Line(s, "correct" + next) != null);
			Assert.Null(Line(s, "correct" + (next + 1)));
		}
		Assert.Equal(3, next);
		Assert.Equal("$100", Text(s, "text_scorevalue"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void StoneDefenseFromMap_AClickFiresAStoneThatBringsAZombieDown_HouseLosingAllLifeEndsTheLevel()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(3, "15"));
		PlayGraveyardLevel(s, 3, "StoneDefenseScene");
		Assert.Equal("x30", Text(s, "text_shots"));
		var zombie = Assert.Single(Zombies(s));
		s.Run(FormattableString.Invariant($"click {zombie.x} {zombie.y - 30}\nwait 1"));
		// Its full health bar empties, every bar of it, and says it is empty once.
		var bar = (CharacterHealthBar)s.FindAll<HealthScaler>().First(h => h._healthEmptyEvent != null)._healthEmptyEvent.Target;
		int emptied = 0;
		bar._healthEmptyEvent = () => emptied++;
		Assert.Equal("x29", Text(s, "text_shots"));
		Assert.Equal("$100", Text(s, "text_scorevalue"));
		Assert.Equal(ZombieStateType.FINISHED, ZombieManager.GetInstance()._zombieList[0]._state);
		// The zombie shot down leaves a crate; opening it loads power stones without using a shot.
		string crate = Line(s, "crate").Split('(')[1].Split(')')[0].Replace(",", "");
		s.Run("click " + crate);
		Assert.Null(Line(s, "crate"));
		Assert.DoesNotContain("sprite=slingshot ", Line(s, "slingshot"));
		Assert.Equal("x29", Text(s, "text_shots"));

		// The other five land on the house, one life each: at none left the level ends with the cash gone.
		WaitForSummary(s, 40);
		Assert.Equal(1, emptied);
		Assert.All(bar.GetGameObject().GetComponentsInChildren<HealthScaler>(true), h => Assert.Equal(0f, h.transform.localScale.x));
		Assert.Equal(5, ZombieManager.GetInstance().CountEscapedZombies());
		Assert.Equal("$100", Text(s, "text_totalvalue"));
		Assert.Contains("sprite=stamp_no_bonus", Line(s, "result"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void RailDefenseFromMap_AClickStopsAZombie_TheLevelIsLostAtTheEscapeLimit()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(4, "37"));
		PlayGraveyardLevel(s, 4, "RailDefenseScene");
		Assert.NotNull(Line(s, "cart"));
		var zombie = Assert.Single(Zombies(s));
		s.Run(FormattableString.Invariant($"click {zombie.x + 2} {zombie.y - 6}"));
		Assert.Equal("$100", Text(s, "text_scorevalue"));
		Assert.Empty(Zombies(s));

		// The next ones walk to the cart and get through: the third ends the level with the cash gone.
		WaitForSummary(s, 40);
		Assert.Equal(3, ZombieManager.GetInstance().CountEscapedZombies());
		Assert.Equal("$100", Text(s, "text_totalvalue"));
		Assert.Empty(s.Errors);
	}

	/// <summary>Plays the night, clicking each zombie at (its point + offset) once it is well on its way;
	/// returns the seconds until the summary.</summary>
	static float KeepUp(PlayerSession s, Func<(float x, float y, string sprite), bool> due, float dx, float dy)
	{
		float start = UnityEngine.Time.time;
		while (Text(s, "text_totalvalue") == null && UnityEngine.Time.time - start < 80)
		{
			// Those still coming (a zombie shot down falls away).
			foreach (var z in Zombies(s).Where(z => due(z) && ZombieManager.GetInstance()._zombieList.Any(c => c._state == ZombieStateType.INGAME_IDLE && Math.Abs(c._moveEntity._position.x - z.x) < 1)))
				s.Run(FormattableString.Invariant($"click {z.x + dx} {z.y + dy}"));
			s.Run("wait 1");
		}
		Assert.Equal(0, ZombieManager.GetInstance().CountEscapedZombies());
		Assert.Empty(s.Errors);
		return UnityEngine.Time.time - start;
	}

	[Fact]
	public void StoneDefense_KeepingUpRunsTheNightToItsClock()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(3, "15"));
		PlayGraveyardLevel(s, 3, "StoneDefenseScene");
		Assert.InRange(KeepUp(s, z => z.y < 500, 0, -30), 58, 62);
	}

	[Fact]
	public void RailDefense_KeepingUpRunsTheNightToItsClock()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(4, "37"));
		PlayGraveyardLevel(s, 4, "RailDefenseScene");
		Assert.InRange(KeepUp(s, z => z.x > 300, 2, -6), 58, 62);
	}

	[Fact]
	public void PuzzleFromMap_AWrongPairTurnsBack_FindingEveryPairEndsTheLevelEarly()
	{
		using PlayerSession s = new PlayerSession(SaveBefore(5, "36"));
		PlayGraveyardLevel(s, 5, "PuzzleScene");
		string Piece(int i) => Line(s, "piece" + i).Split("sprite=")[1].Split(' ')[0];
		string At(int i) => Line(s, "piece" + i).Split('(')[1].Split(')')[0].Replace(",", "");

		// Turn the pieces over two at a time to learn them; a pair that does not match turns back.
		Dictionary<int, string> seen = new Dictionary<int, string>();
		for (int i = 1; i <= 12; i += 2)
		{
			s.Run("click " + At(i) + "\nclick " + At(i + 1));
			seen[i] = Piece(i);
			seen[i + 1] = Piece(i + 1);
			if (seen[i] != seen[i + 1])
			{
				s.Run("wait 1.2");
				Assert.Equal("piece_back", Piece(i));
			}
		}
		Assert.Equal(6, seen.Values.Distinct().Count());
		foreach (var pair in seen.Where(p => Piece(p.Key) == "piece_back").GroupBy(p => p.Value))
			s.Run("click " + At(pair.First().Key) + "\nclick " + At(pair.Last().Key));

		WaitForSummary(s, 5);
		Assert.Equal("$700", Text(s, "text_totalvalue"));
		Assert.Empty(s.Errors);
	}
}
