/*
 * Plays the match-three battle through the board that Show lists. Start waits for the main menu,
 * sets the active profile's mode and calls GoToMatch3 for a town. Board reads the grid back as a
 * map from (row, column) to sprite. MakesLine predicts whether a swap forms a line, and Swap picks
 * and drags such a pair, turning cells into screen points. Results are read from the health bars'
 * fields, the shown result lines, the grid state and the profile's saved match-three score. Some
 * tests write a bar's _health directly to reach the end quickly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The match-three battle, entered as the map's summary enters it (LevelManager.GoToMatch3) and played by
/// dragging pieces on the board that `show` lists. Town 3 races to the finish line, town 4 fights the maniac.
/// </summary>
public class MatchThreeTests
{
	/// <summary>
	/// The caller owns the returned session and disposes it with using. The mode is set before
	/// GoToMatch3, so the scene loads with it.
	/// </summary>
	static PlayerSession Start(int town, GameMode mode = GameMode.NORMAL)
	{
		PlayerSession s = new PlayerSession();
		Assert.True(s.WaitForScene("MainMenuScene", 20));
		PlayerDataManager.GetInstance().GetActiveProfile()._gameMode = mode;
		LevelManager.GetInstance().GoToMatch3(town);
		Assert.True(s.WaitForScene("MatchThreeScene", 2));
		s.Run("wait 2");
		return s;
	}

	/// <summary>
	/// Only lines of the form "cell_R_C (x, y) sprite=name" with one-digit R and C count. For
	/// example, "cell_2_5 (900, 450) sprite=bone" becomes key (2, 5) with value "bone".
	/// </summary>
	static Dictionary<(int, int), string> Board(PlayerSession s)
	{
		Dictionary<(int, int), string> board = new Dictionary<(int, int), string>();
		foreach (string line in s.Show())
		{
			Match m = Regex.Match(line, @"^cell_(\d)_(\d) \(\d+, \d+\) sprite=(\S+)");
			if (m.Success) board[(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))] = m.Groups[3].Value;
		}
		return board;
	}

	static bool MakesLine(Dictionary<(int, int), string> board, (int, int) a, (int, int) b)
	{
		// The swap is made on a copy, so the caller's board is unchanged.
		Dictionary<(int, int), string> t = new Dictionary<(int, int), string>(board) { [a] = board[b], [b] = board[a] };
		// Assumes a full 6 by 6 board: j stops at 4 so that j + 2 reaches 6. The first test checks
		// row i across and the second checks column i down. Three equal cells such as (3,2), (3,3)
		// and (3,4) return true. A missing cell throws KeyNotFoundException.
		for (int i = 1; i <= 6; i++)
			for (int j = 1; j <= 4; j++)
				if (t[(i, j)] == t[(i, j + 1)] && t[(i, j)] == t[(i, j + 2)] || t[(j, i)] == t[(j + 1, i)] && t[(j, i)] == t[(j + 2, i)])
					return true;
		return false;
	}

	/// <summary>Drags the first pair of neighbours whose swap does (or does not) make a line; returns the board before.</summary>
	static Dictionary<(int, int), string> Swap(PlayerSession s, bool makesLine, string then = "wait 2")
	{
		Dictionary<(int, int), string> board = Board(s);
		// Pairs each cell with the cell one row on and one column on. ContainsKey drops neighbours
		// off the board, and First throws if no pair gives the wanted result.
		var pair = board.Keys.SelectMany(a => new[] { (a, b: (a.Item1 + 1, a.Item2)), (a, b: (a.Item1, a.Item2 + 1)) })
			.First(p => board.ContainsKey(p.b) && MakesLine(board, p.a, p.b) == makesLine);
		// Column 1 sits at x 600 and each further column adds 75. Row 1 sits at y 525 and each
		// further row takes 75 off, so (6, 6) lands at (975, 150).
		int X((int, int) c) => 600 + (c.Item2 - 1) * 75;
		int Y((int, int) c) => 525 - (c.Item1 - 1) * 75;
		// A move, down, move and up drag, followed by then. The default wait lets the swap settle,
		// and an empty string adds nothing.
		s.Run($"move {X(pair.a)} {Y(pair.a)}\ndown {X(pair.a)} {Y(pair.a)}\nmove {X(pair.b)} {Y(pair.b)}\nup {X(pair.b)} {Y(pair.b)}\n{then}");
		return board;
	}

	static MatchThreeHealthBar Bar(PlayerSession s, string name) => s.FindAll<MatchThreeHealthBar>().First(b => b.name == name);

	static (int, int) Position(PlayerSession s, string name)
	{
		Match m = Regex.Match(s.Show().First(l => l.StartsWith(name + " ")), @"\((\d+), (\d+)\)");
		return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
	}

	[Fact]
	public void SwapThatMakesALineClearsRefillsAndHitsTheManiac()
	{
		using PlayerSession s = Start(4);
		Dictionary<(int, int), string> before = Swap(s, true);
		Dictionary<(int, int), string> after = Board(s);
		// A line clears at least three cells, so at least three must differ after the refill.
		Assert.True(before.Count(c => after[c.Key] != c.Value) >= 3);
		Assert.True(Bar(s, "ManiacHP")._health < Bar(s, "ManiacHP")._totalHealth);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void SwapWithoutALineSwapsBack()
	{
		using PlayerSession s = Start(4);
		Dictionary<(int, int), string> before = Swap(s, false);
		// Equal dictionaries mean every piece went back to its cell.
		Assert.Equal(before, Board(s));
		Assert.Equal(Bar(s, "ManiacHP")._totalHealth, Bar(s, "ManiacHP")._health);
	}

	[Fact]
	public void BoardTakesInputAgainOnlyWithEveryPieceBackInItsCell()
	{
		using PlayerSession s = Start(4);
		MatchThreeGrid grid = s.Find<MatchThreeGrid>();
		// Passing an empty then lets the loop below watch the swap back frame by frame.
		Swap(s, false, "");
		for (int frame = 0; frame < 60; frame++)
		{
			s.Run("wait 0.0167");
			// Positions are only required on frames where the grid reports IDLE. There every cell
			// must sit exactly where the formula in Swap puts it.
			if (grid.GetState() != MatchThreeState.IDLE) continue;
			foreach (Match m in s.Show().Select(l => Regex.Match(l, @"^cell_(\d)_(\d) \((\d+), (\d+)\)")).Where(m => m.Success))
				Assert.Equal((600 + (int.Parse(m.Groups[2].Value) - 1) * 75, 525 - (int.Parse(m.Groups[1].Value) - 1) * 75),
					(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value)));
		}
	}

	[Fact]
	public void ManiacReachingTheHeroesLowersTheirHealth()
	{
		using PlayerSession s = Start(3);
		// Long enough for the racing maniac to reach the heroes.
		s.Run("wait 32");
		Assert.True(Bar(s, "HeroesHP")._health < Bar(s, "HeroesHP")._totalHealth);
	}

	/// <summary>In LOCA mode mini zombies come one at a time (spawn time 8 s) and block hits on the maniac.</summary>
	[Fact]
	public void MiniZombieKnockedBackByAHitWaitsItsTurnToComeBack()
	{
		using PlayerSession s = Start(4, GameMode.LOCA);
		int Zombies() => s.Show().Count(l => l.Contains("sprite=minizombie"));
		// Polls for up to 15 seconds until the first mini zombie shows.
		for (int i = 0; i < 30 && Zombies() == 0; i++) s.Run("wait 0.5");
		Swap(s, true);
		Assert.Equal(Bar(s, "ManiacHP")._totalHealth, Bar(s, "ManiacHP")._health);
		// 6.5 to 7 s after the first came: before the second one's spawn time, yet past the first one's attack time.
		s.Run("wait 4.5");
		Assert.Equal(0, Zombies());
	}

	[Fact]
	public void BeatingTheManiacShowsTheSummaryAndSavesTheTownScore()
	{
		using PlayerSession s = Start(4);
		// Up to 30 line-making swaps, each followed by 2 seconds, until a result_success line
		// appears.
		for (int i = 0; i < 30 && !s.Show().Any(l => l.StartsWith("result_success")); i++) Swap(s, true);
		Assert.Contains(s.Show(), l => l.Contains("You beat the maniac!"));
		(int x, int y) = Position(s, "button_continue");
		s.Run($"click {x} {y}\nwait 2");
		Assert.True(s.WaitForScene("MapScene", 5));
		Assert.True(PlayerDataManager.GetInstance().GetActiveProfile().GetMatchThreeScore(4) > 0);
	}

	[Fact]
	public void LosingShowsTheLossAndSavesNothing()
	{
		using PlayerSession s = Start(3);
		// With 1 health left, the maniac's first arrival ends the battle.
		Bar(s, "HeroesHP")._health = 1;
		s.Run("wait 32");
		Assert.Contains(s.Show(), l => l.StartsWith("result_failed"));
		Assert.DoesNotContain(s.Show(), l => l.StartsWith("result_success"));
		(int x, int y) = Position(s, "button_continue");
		s.Run($"click {x} {y}\nwait 2");
		Assert.True(s.WaitForScene("MapScene", 5));
		Assert.Equal(0, PlayerDataManager.GetInstance().GetActiveProfile().GetMatchThreeScore(3));
	}

	[Fact]
	public void PausedAndResumedBattleStillEndsWithItsSummary()
	{
		using PlayerSession s = Start(3);
		s.Run("key Escape\nwait 1");
		(int x, int y) = Position(s, "button_resume");
		s.Run($"click {x} {y}\nwait 1");
		// Lowered after the resume, so the losing hit comes after the pause.
		Bar(s, "HeroesHP")._health = 1;
		s.Run("wait 32");
		Assert.Contains(s.Show(), l => l.StartsWith("result_failed"));
	}

	[Fact]
	public void PauseStopsTheRaceAndQuitAsksBeforeReturningToTheMap()
	{
		using PlayerSession s = Start(3);
		s.Run("key Escape\nwait 1");
		(int, int) maniac = Position(s, "mininemesis");
		s.Run("wait 2");
		Assert.Equal(maniac, Position(s, "mininemesis"));
		(int x, int y) = Position(s, "button_map");
		s.Run($"click {x} {y}\nwait 1");
		// The first click only asks, so the scene stays until OK is clicked.
		Assert.Equal("MatchThreeScene", s.Scene);
		(x, y) = Position(s, "button_ok");
		s.Run($"click {x} {y}\nwait 2");
		Assert.True(s.WaitForScene("MapScene", 5));
	}
}
