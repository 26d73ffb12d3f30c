using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The play of the first funeral-home level: customers arriving, dragged onto stations, served or
/// gone, and the hero. Level 1's queue: zombie 0 needs station 4 (chemicals), 5 (bones) then the casket (2),
/// zombie 1 station 5 then the casket, zombie 2 station 4 then the casket. Stretchers stand at (150, 330)
/// and (150, 170).
/// </summary>
public class ZombieStationTests
{
	/// <summary>
	/// Opens level 1 in normal mode (microgames on a clock) with the tutorials already seen, and
	/// lets both customers come in.
	/// </summary>
	static PlayerSession StartLevel()
	{
		PlayerSession s = new PlayerSession();
		s.Run("wait 2");
		PlayerProfile profile = PlayerDataManager.GetInstance().GetActiveProfile();
		profile._gameMode = GameMode.NORMAL;
		for (int i = 0; i < 60; i++) profile.SaveTutorial(i, 1);
		LevelManager lm = LevelManager.GetInstance();
		lm.SetTown(1); lm._townID = 1; lm.SetLevel(1);
		lm.PlayLevel(false);
		s.Run("wait 8");
		Assert.Equal("InteriorScene", s.Scene);
		return s;
	}

	static string Line(PlayerSession s, string name) => s.Show().FirstOrDefault(l => l.StartsWith(name + " "));
	static Zombie Customer(int i) => ZombieManager.GetInstance()._zombieList[i];
	const string DragFirstToChemicals = "down 150 380\nmove 300 380\nmove 420 400\nup 420 400";
	// The second customer's bones microgame runs out on its clock and the customer waits for the casket.
	const string ServeSecond = "wait 2\ndown 150 230\nmove 400 300\nmove 650 400\nup 650 400\nwait 50\ndown 650 440\nmove 760 300\nmove 870 240\nup 870 240\nwait 10";

	[Fact]
	public void ShowListsTheStationsAndTheCustomersComingIn()
	{
		using PlayerSession s = StartLevel();
		List<string> shown = s.Show();
		foreach (string st in new[] { "station1_1", "station4_1", "station5_1", "station2_1" })
			Assert.Contains(shown, l => l.Contains("sprite=" + st));
		Assert.StartsWith("zombie1_0 (150, 394) sprite=idle", Line(s, "zombie1_0"));
		Assert.NotNull(Line(s, "zombie2_0"));
		Assert.Contains(shown, l => l.StartsWith("queue ") && l.Contains("sprite=queue_4"));
		Assert.Equal(ZombieStateType.INGAME_IDLE, Customer(0)._state);
	}

	[Fact]
	public void DroppedOnItsFreeStationItWaitsForTheHeroWhoseWorkStartsTheTask()
	{
		using PlayerSession s = StartLevel();
		s.Run(DragFirstToChemicals + "\nwait 0.2");
		Assert.StartsWith("zombie1_0 (420, 444)", Line(s, "zombie1_0"));
		Assert.Equal(ZombieStateType.INGAME_IDLE, Customer(0)._state);
		Assert.Null(Line(s, "common_bg"));
		Assert.Equal(MainCharState.WALKING, Singleton.GetInstance()._mainCharacter._state);
		s.Run("wait 2");
		Assert.Equal(ZombieStateType.INGAME_PROCESSING, Customer(0)._state);
		// The station's microgame window is open.
		Assert.NotNull(Line(s, "common_bg"));
		Assert.Equal(StationType.CHEMICALZ, Customer(0)._station._type);
	}

	[Fact]
	public void DroppedOnNothingWhileACustomerArrivesGoesBackToItsStretcher()
	{
		using PlayerSession s = StartLevel();
		// Held while the third customer may come in: its stretcher is not free, so the newcomer waits outside.
		s.Run("down 150 380\nmove 400 250\nwait 6\nup 400 250\nwait 1");
		Assert.StartsWith("zombie1_0 (150, 394)", Line(s, "zombie1_0"));
		Assert.Same(Customer(0), StationManager.GetInstance().GetStation(1, 0)._zombie);
		Assert.Equal(ZombieStateType.INGAME_IDLE, Customer(0)._state);
		Assert.Equal(ZombieStateType.WAITING, Customer(2)._state);
		// Served on, the first frees its stretcher for the newcomer, who walks onto it (held still while the round is open).
		s.Run(DragFirstToChemicals + "\nwait 28");
		Assert.Same(Customer(2), StationManager.GetInstance().GetStation(1, 0)._zombie);
		Assert.StartsWith("zombie1_0 (150, 394) sprite=idle", s.Show().Last(l => l.StartsWith("zombie1_0 ")));
	}

	[Fact]
	public void ServedCustomerPaysAndLeaves()
	{
		using PlayerSession s = StartLevel();
		s.Run(ServeSecond);
		Assert.Equal(ZombieStateType.FINISHED, Customer(1)._state);
		Assert.Null(Line(s, "zombie2_0"));
		// Fee 100 and 10 for each heart of patience left.
		int paid = Customer(1).GetPay() + Customer(1).GetBonus();
		Assert.True(paid > 100);
		Assert.Equal(paid, LevelManager.GetInstance()._totalScore);
		Assert.Contains("text=\"$" + paid + "\"", Line(s, "text_scorevalue"));
	}

	[Fact]
	public void CustomerLeftWaitingTooLongLeavesUnpaid()
	{
		using PlayerSession s = StartLevel();
		s.Run("wait 70");
		Assert.Equal(ZombieStateType.ESCAPED, Customer(1)._state);
		Assert.Null(Line(s, "zombie2_0"));
		Assert.Null(StationManager.GetInstance().GetStation(1, 1)._zombie);
		Assert.Equal(0, LevelManager.GetInstance()._totalScore);
	}

	[Fact]
	public void LevelEndsWhenTheQueueIsDone()
	{
		using PlayerSession s = StartLevel();
		s.Run(ServeSecond + "\nwait 45");
		Assert.Equal(1, ZombieManager.GetInstance().CountProcessedZombies());
		Assert.Equal(2, ZombieManager.GetInstance().CountEscapedZombies());
		Assert.Contains("text=\"End of the day\"", Line(s, "text_title"));
		Assert.StartsWith("zombie2 ", s.Show().First(l => l.Contains("sprite=z2")));
	}

	[Fact]
	public void HeroWalksToAClickedStation()
	{
		using PlayerSession s = StartLevel();
		s.Run("click 870 240\nwait 0.2");
		MainCharacter hero = Singleton.GetInstance()._mainCharacter;
		Assert.Equal(MainCharState.WALKING, hero._state);
		Assert.NotNull(Line(s, "number"));
		s.Run("wait 3");
		Assert.StartsWith("bonnie_0 (870, 244)", Line(s, "bonnie_0"));
	}

	[Fact]
	public void StationOtherThanTheNextStepRefusesTheDrop()
	{
		using PlayerSession s = StartLevel();
		// Zombie 0 needs chemicals first, so the bones station and the casket turn it away.
		s.Run("down 150 380\nmove 650 400\nup 650 400\nwait 1");
		Assert.StartsWith("zombie1_0 (150, 394)", Line(s, "zombie1_0"));
		Assert.Null(StationManager.GetInstance().GetStation(5, 0)._zombie);
		s.Run("down 150 380\nmove 870 240\nup 870 240\nwait 1");
		Assert.StartsWith("zombie1_0 (150, 394)", Line(s, "zombie1_0"));
		Assert.Null(StationManager.GetInstance().GetStation(2, 0)._zombie);
		Assert.Equal(ZombieStateType.INGAME_IDLE, Customer(0)._state);
	}

	[Fact]
	public void ThirdWrongDropPointsTheArrowAtTheNeededStation()
	{
		using PlayerSession s = StartLevel();
		for (int i = 0; i < 2; i++) s.Run("down 150 380\nmove 400 250\nup 400 250\nwait 0.2");
		Assert.False(Customer(0)._triggeredTutorialArrow);
		s.Run("down 150 380\nmove 400 250\nup 400 250\nwait 0.2");
		Assert.True(Customer(0)._triggeredTutorialArrow);
		Assert.Same(StationManager.GetInstance().GetStation(4, 0)._gameObject, TutorialManager.GetInstance()._tutorialArrow._target);
	}
}
