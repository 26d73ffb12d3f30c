/*
 * Integration tests that drive the game through a PlayerSession, which runs scripted input (wait,
 * key, click, move, down, up) and reports drawn objects as show lines holding a name, a screen
 * point in parentheses and attributes. Each test writes a fresh save with SaveWithProfile and
 * walks the menus into the interior scene's upgrade state with EnterUpgradeStage. It then clicks
 * stations, the hero or window buttons, finding their points through the game's singletons. Money,
 * WindowButton and the asserts read that live state, so they describe whichever session is
 * running. Restart tests open a second session on the same save folder to check what was kept.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The upgrade stage before a funeral-home level: stations and the hero bought with the saved money
/// after a confirmation, assistants dragged onto station platforms, and Play.
/// </summary>
public class UpgradeTests
{
	/// <summary>A save folder holding one profile with money from a played level, the upgrade tutorial seen, and a complete butler.</summary>
	static string SaveWithProfile(int money)
	{
		// Each call gets its own folder. The "N" format gives 32 hex digits without dashes, so
		// tests cannot read each other's saves.
		string dir = Path.Combine(Path.GetTempPath(), "upgrade-test-" + System.Guid.NewGuid().ToString("N"));
		// AppDataLocation is appended verbatim by string concatenation, not Path.Combine, so the
		// save folder is the temp folder followed by that text.
		string folder = dir + GlobalVariables.AppDataLocation;
		Directory.CreateDirectory(folder);
		// players.xml names Ann as the active player, which makes profile_Ann.xml the profile the
		// game loads.
		File.WriteAllText(Path.Combine(folder, "players.xml"), "<Players active=\"Ann\"><Player name=\"Ann\" /></Players>");
		// The money argument is written straight into the money attribute. An int has no group
		// separators, so 5000 is stored as "5000".
		File.WriteAllText(Path.Combine(folder, "profile_Ann.xml"),
			"<Profile name=\"Ann\" mode=\"NORMAL\" town=\"1\" level=\"1\" money=\"" + money + "\" lastAssistant=\"-1\" lastPart=\"-1\" newPart=\"False\">" +
			"<Score key=\"1_0\" value=\"900\" /><Tutorial id=\"5\" value=\"1\" /><Assistant id=\"1\" parts=\"1,1,1,1,1\" /></Profile>");
		// The root folder is returned, not the app data folder, because PlayerSession takes the
		// root and the restart tests delete it whole.
		return dir;
	}

	/// <summary>The screen point of the first drawn object whose show line starts with the name and holds the text.</summary>
	static string At(PlayerSession s, string name, string text = "")
	{
		// Matching on "name (" keeps "bonnie_0" from matching a longer name such as "bonnie_01 (".
		// First throws when nothing matches, which fails the test at this point.
		string line = s.Show().First(l => l.StartsWith(name + " (") && l.Contains(text));
		// The text between the parentheses loses its comma, so "button_play (512, 300) sprite=x"
		// becomes "512 300", ready to follow "click ".
		return line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 1).Replace(",", "");
	}

	/// <summary>As a player: past the intro, Play in the main menu, town 1 on the map, its second level twice.</summary>
	static void EnterUpgradeStage(PlayerSession s)
	{
		s.Run("wait 3\nkey Escape\nwait 2\nclick 512 384");
		Assert.True(s.WaitForScene("MainMenuScene", 60));
		s.Run("click " + At(s, "button_play"));
		Assert.True(s.WaitForScene("MapScene", 10));
		// The level point is read only after the town click and its three-second wait.
		s.Run("click " + At(s, "icon", "town1_") + "\nwait 3");
		string level = At(s, "level_2");
		s.Run("click " + level + "\nwait 1\nclick " + level);
		Assert.True(s.WaitForScene("InteriorScene", 10));
		s.Run("wait 3");
		// Entering a level stops first in the UPGRADE state, which every test below relies on.
		Assert.Equal(GameStateType.UPGRADE, s.Find<InteriorScene>()._gameStateType);
	}

	/// <summary>
	/// The invariant culture keeps '.' as the decimal point on any machine, so (512.5, 300) gives
	/// "click 512.5 300". Callers take Substring(6) to drop "click " and reuse "x y" after move,
	/// down or up.
	/// </summary>
	static string Click(Vector2 p)
	{
		return "click " + p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// GetWindow returns null for a window that is not open (PlayStartsTheLevel asserts this), so
	/// this helper only works while the window exists.
	/// </summary>
	static Button WindowButton(UI_Type window, string name)
	{
		return UIManager.GetInstance().GetWindow(window)._buttons[name];
	}

	static int Money()
	{
		// This reads the profile in memory, not the save file, so it shows a purchase as soon as
		// it is made.
		return PlayerDataManager.GetInstance().GetActiveProfile()._money;
	}

	static string Line(PlayerSession s, string start)
	{
		// FirstOrDefault gives null when nothing matches, which the tests use to assert that
		// something is not shown.
		return s.Show().FirstOrDefault(l => l.StartsWith(start));
	}

	[Fact]
	public void UpgradeScreenShowsMoneyAndAffordableStations()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(5000));
		EnterUpgradeStage(s);
		// Cash is shown with a thousands separator, so 5000 reads "$5,000".
		Assert.Contains("text=\"$5,000\"", Line(s, "text_cash "));
		Assert.Contains(s.Show(), l => l.StartsWith("upgrade_arrow "));
		Assert.NotNull(Line(s, "button_continue "));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void BuyingStationUpgradeAsksFirstThenTakesPriceAndShowsNewLevel()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(5000));
		EnterUpgradeStage(s);
		Station st = StationManager.GetInstance().GetStation(4, 0);
		int cost = st.GetStationUpgradeData()._cost;

		s.Run(Click(st.GetScreenPosition()) + "\nwait 2");
		// The custom format "$#,0" puts a literal dollar sign before grouped digits, so a cost of
		// 1500 gives "$1,500". Opening the window takes no money; only Buy does.
		Assert.Contains("text=\"" + cost.ToString("$#,0") + "\"", Line(s, "text_cost "));
		Assert.Equal(5000, Money());

		Button buy = WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_buy");
		s.Run(Click(buy.GetAbsolutePosition()) + "\nwait 2");
		Assert.Equal(5000 - cost, Money());
		// The station starts at level 1, and the bought level also changes its sprite to
		// station4_2.
		Assert.Equal(2, st._dataSaved._upgradeLevel);
		Assert.Contains(s.Show(), l => l.Contains("sprite=station4_2"));
		Assert.Contains("text=\"" + (5000 - cost).ToString("$#,0") + "\"", Line(s, "text_cash "));
	}

	[Fact]
	public void ConfirmationReopenedAfterAPurchaseAndCancelledWhileItSlidesInBuysNothing()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(5000));
		EnterUpgradeStage(s);
		s.Run(Click(StationManager.GetInstance().GetStation(4, 0).GetScreenPosition()) + "\nwait 2");
		// The cancel point is read from the first window and used again for the second window,
		// which assumes both windows settle in the same place.
		Vector2 cancel = WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_cancel").GetAbsolutePosition();
		s.Run(Click(WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_buy").GetAbsolutePosition()) + "\nwait 2");
		int money = Money();
		Assert.True(money < 5000);

		// Another station's window, cancelled just before it has fully slid in: nothing is bought.
		Station st = StationManager.GetInstance().GetStation(5, 0);
		// Clicking cancel 0.4 seconds after opening reaches the window while it is still sliding
		// in.
		s.Run(Click(st.GetScreenPosition()) + "\nwait 0.4\n" + Click(cancel) + "\nwait 2");
		Assert.Equal(1, st._dataSaved._upgradeLevel);
		Assert.Equal(money, Money());
	}

	[Fact]
	public void StationUpgradeIsRefusedWithTooLittleMoney()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(100));
		EnterUpgradeStage(s);
		Station st = StationManager.GetInstance().GetStation(4, 0);
		Assert.False(st.IsUpgradeAffordable());

		// Substring(6) turns "click x y" into "x y", so the pointer hovers over the station
		// without clicking, and the insufficient hint appears.
		s.Run("move " + Click(st.GetScreenPosition()).Substring(6));
		Assert.NotNull(Line(s, "insufficient "));
		// The confirmation still opens with too little money, but pressing Buy changes neither the
		// money nor the level.
		s.Run(Click(st.GetScreenPosition()) + "\nwait 2");
		Button buy = WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_buy");
		s.Run(Click(buy.GetAbsolutePosition()) + "\nwait 2");
		Assert.Equal(100, Money());
		Assert.Equal(1, st._dataSaved._upgradeLevel);
	}

	[Fact]
	public void HeroUpgradeIsBoughtAfterConfirmingAndKeptAfterRestart()
	{
		string dir = SaveWithProfile(5000);
		using (PlayerSession s = new PlayerSession(dir))
		{
			EnterUpgradeStage(s);
			string hero = At(s, "bonnie_0");
			s.Run("move " + hero + "\nwait 1");
			// Hovering the hero shows its price, and moving to an empty point hides it again. That
			// price is why 5000 becomes 3500 below.
			Assert.Contains("$1,500", Line(s, "text_cost "));
			s.Run("move 300 650\nwait 1");
			Assert.Null(Line(s, "text_cost "));

			s.Run("click " + hero + "\nwait 2");
			Assert.Equal(5000, Money());
			s.Run(Click(WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_buy").GetAbsolutePosition()) + "\nwait 2");
			Assert.Equal(3500, Money());
			Assert.Equal(2, Singleton.GetInstance()._mainCharacter._currentLevel);
			// Play is pressed before this session ends, and the second session then reads the
			// hero's level from the same folder.
			s.Run(Click(WindowButton(UI_Type.UPGRADE_HUD, "button_continue").GetAbsolutePosition()) + "\nwait 3");
		}
		using (PlayerSession s = new PlayerSession(dir))
		{
			EnterUpgradeStage(s);
			Assert.Equal(2, Singleton.GetInstance()._mainCharacter._currentLevel);
		}
		// The folder is deleted only after both sessions have been disposed, since each session
		// uses it.
		Directory.Delete(dir, true);
	}

	[Fact]
	public void HeroUpgradeIsRefusedWithTooLittleMoney()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(100));
		EnterUpgradeStage(s);
		s.Run("click " + At(s, "bonnie_0") + "\nwait 2");
		s.Run(Click(WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_buy").GetAbsolutePosition()) + "\nwait 2");
		Assert.Equal(100, Money());
		Assert.Equal(1, Singleton.GetInstance()._mainCharacter._currentLevel);
	}

	[Fact]
	public void AssistantDraggedOntoStationStaysAssignedInTheLevelAndAfterRestart()
	{
		string dir = SaveWithProfile(5000);
		Vector3 platform;
		using (PlayerSession s = new PlayerSession(dir))
		{
			EnterUpgradeStage(s);
			Button open = WindowButton(UI_Type.UPGRADE_HUD, "button_assistants");
			s.Run(Click(open.GetAbsolutePosition()) + "\nwait 2");
			// Only the active button_asst is the butler's card; other objects with that name are
			// inactive.
			Vector2 butler = s.FindAll<Button>().First(b => b.name == "button_asst" && b.gameObject.active).GetAbsolutePosition();
			Station st = StationManager.GetInstance().GetStation(4, 0);
			AssistantPlatform onStation = AssistantManager.GetInstance().GetPlatform(st);
			platform = onStation.transform.position;
			// The drop point is the platform sprite's screen position, while the platform's world
			// position is kept to compare after the restart.
			Vector2 target = onStation.GetComponentInChildren<GMSprite>().GetAbsolutePosition();
			string at = target.x.ToString(CultureInfo.InvariantCulture) + " " + target.y.ToString(CultureInfo.InvariantCulture);
			// A drag is a press, a move and a release, each at a point given as "x y".
			s.Run("down " + Click(butler).Substring(6) + "\nmove " + at + "\nup " + at + "\nwait 1");
			Assert.Equal(4, AssistantManager.GetInstance().GetAssistantById(1)._stationID);

			// Play: the level loads with the butler still on its station.
			Button play = WindowButton(UI_Type.UPGRADE_HUD, "button_continue");
			s.Run(Click(play.GetAbsolutePosition()) + "\nwait 3");
			Assert.NotEqual(GameStateType.UPGRADE, s.Find<InteriorScene>()._gameStateType);
			// Assert.Same checks that the assistant on the station is the same object, not just an
			// equal one.
			Assert.Same(AssistantManager.GetInstance().GetAssistantById(1), AssistantManager.GetInstance().GetAssistantOnStation(4, 0));
		}
		using (PlayerSession s = new PlayerSession(dir))
		{
			EnterUpgradeStage(s);
			Assistant butler = AssistantManager.GetInstance().GetAssistantOnStation(4, 0);
			Assert.NotNull(butler);
			Vector3 at = butler._gameObject.transform.position;
			// The precision argument compares to three decimal places, so tiny float drift still
			// passes.
			Assert.Equal(platform.x, at.x, 3);
			Assert.Equal(platform.y, at.y, 3);
		}
		Directory.Delete(dir, true);
	}

	[Fact]
	public void StretcherBoughtToLevelTwoSlowsItsCustomersPatienceByTheDataRate()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(5000));
		EnterUpgradeStage(s);
		// Tutorials and customers seen: their cards stop the patience.
		for (int i = 1; i < 60; i++) PlayerDataManager.GetInstance().GetActiveProfile().SaveTutorial(i, 1);
		PlayerDataManager.GetInstance().GetActiveProfile().SetNewZombieAsSeen(1);
		PlayerDataManager.GetInstance().GetActiveProfile().SetNewZombieAsSeen(2);
		Station st = StationManager.GetInstance().GetStation(1, 0);
		s.Run(Click(st.GetScreenPosition()) + "\nwait 2");
		s.Run(Click(WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_buy").GetAbsolutePosition()) + "\nwait 2");
		// Fourteen seconds lets a customer reach the upgraded stretcher before patience is
		// sampled.
		s.Run(Click(WindowButton(UI_Type.UPGRADE_HUD, "button_continue").GetAbsolutePosition()) + "\nwait 14");
		Zombie waiting = st._zombie;
		float before = waiting._patienceHalo._patience;
		s.Run("wait 10");
		float rate = UpgradeManager.GetInstance().GetStationData(1, 2)._upgradeEffects[0];
		Assert.True(rate > 1f);
		// Over 10 seconds patience falls by PATIENCE_SPEED times 10, divided by the rate. For
		// example, a speed of 1 and a rate of 2 give a drop of 5, checked to two decimal places.
		Assert.Equal(GlobalVariables.PATIENCE_SPEED * 10f / rate, before - waiting._patienceHalo._patience, 2);
	}

	[Fact]
	public void HeroBoughtAfterACancelledAssistantUpgradeUpgradesTheHeroOnly()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(5000));
		EnterUpgradeStage(s);
		s.Run(Click(WindowButton(UI_Type.UPGRADE_HUD, "button_assistants").GetAbsolutePosition()) + "\nwait 2");
		Vector2 butler = s.FindAll<Button>().First(b => b.name == "button_asst" && b.gameObject.active).GetAbsolutePosition();
		Station st = StationManager.GetInstance().GetStation(4, 0);
		string at = Click(AssistantManager.GetInstance().GetPlatform(st).GetComponentInChildren<GMSprite>().GetAbsolutePosition()).Substring(6);
		s.Run("down " + Click(butler).Substring(6) + "\nmove " + at + "\nup " + at + "\nwait 1");
		// Assigning the butler makes an active button_upgrade appear, which opens the assistant's
		// confirmation.
		Button upgrade = s.FindAll<Button>().First(b => b.name == "button_upgrade" && b.gameObject.active);
		s.Run(Click(upgrade.GetAbsolutePosition()) + "\nwait 2");
		Assert.Contains("Assistant upgrade", Line(s, "text_window_title "));
		s.Run(Click(WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_cancel").GetAbsolutePosition()) + "\nwait 2");

		s.Run("click " + At(s, "bonnie_0") + "\nwait 2");
		s.Run(Click(WindowButton(UI_Type.UPGRADE_CONFIRMATION, "button_buy").GetAbsolutePosition()) + "\nwait 2");
		Assert.Equal(2, Singleton.GetInstance()._mainCharacter._currentLevel);
		Assert.Equal(1, AssistantManager.GetInstance().GetAssistantById(1)._level);
		// Only the hero's 1500 is taken from 5000, because the cancelled assistant upgrade charged
		// nothing.
		Assert.Equal(3500, Money());
	}

	[Fact]
	public void PlayStartsTheLevel()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(5000));
		EnterUpgradeStage(s);
		Button play = WindowButton(UI_Type.UPGRADE_HUD, "button_continue");
		s.Run(Click(play.GetAbsolutePosition()) + "\nwait 5\nclick 512 173\nwait 3");
		Assert.Equal(GameStateType.PLAY, s.Find<InteriorScene>()._gameStateType);
		// Once the level is playing, the assistant window no longer exists.
		Assert.Null(UIManager.GetInstance().GetWindow(UI_Type.ASSISTANT_WINDOW));
	}

	[Fact]
	public void AssistantUpgradeTakesItsPriceOnceAndStopsAtTheLastLevel()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(2500));
		EnterUpgradeStage(s);
		Assistant butler = AssistantManager.GetInstance().GetAssistantById(1);
		int cost = UpgradeManager.GetInstance().GetAssistantData(1)._cost;
		// UpgradeAssistant is called directly, without the UI. Level 2 is the butler's last level,
		// so IsUpgradeable turns false.
		butler.UpgradeAssistant();
		Assert.Equal(2, butler._level);
		Assert.Equal(2500 - cost, Money());
		Assert.False(butler.IsUpgradeable());
		// At the last level the price shown stays the last one and nothing more is taken.
		Assert.Equal(cost, UpgradeManager.GetInstance().GetAssistantData(1)._cost);
		// A second call at the last level leaves the money at 2500 minus the one cost.
		butler.UpgradeAssistant();
		Assert.Equal(2500 - cost, Money());
	}

	[Fact]
	public void AssistantUpgradeIsRefusedWithTooLittleMoney()
	{
		using PlayerSession s = new PlayerSession(SaveWithProfile(100));
		EnterUpgradeStage(s);
		Assistant butler = AssistantManager.GetInstance().GetAssistantById(1);
		// With only 100 the call is refused: the level and the money stay as they were.
		butler.UpgradeAssistant();
		Assert.Equal(1, butler._level);
		Assert.Equal(100, Money());
	}
}
