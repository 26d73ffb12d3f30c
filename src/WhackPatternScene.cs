using UnityEngine;

/// <summary>
/// Scene controller for the whack pattern level: as in the whack zombie level zombies climb out of
/// the graves and are dragged back into open ones, but only the next zombie of the pattern that the
/// slot machine shows counts; the night clock ends the level with the grave summary.
/// </summary>
public class WhackPatternScene : WhackScene {

	private const int _WHACK_PATTERN_TUTORIAL = 16;

	private WhackPatternHud _patternHud;

	protected override void AddHud(){
		base.AddHud();
		_patternHud = new WhackPatternHud();
		UIManager.GetInstance().AddWindow( _patternHud );
		_patternHud.SetUpSlotMachine( WhackPatternManager.GetInstance().zombieCount );
	}

	protected override void ShowHud(){
		_hud.ShowWhackPatternHud();
		_patternHud.Show();
	}

	protected override void UpdateGame(){
		_hud.Update();
		_patternHud.Update();
		ReleaseZombies( Time.deltaTime );
		ZombieManager.GetInstance().UpdateWhacPatternGame();
	}

	protected override int GetTutorial(){
		return _WHACK_PATTERN_TUTORIAL;
	}

	/// <summary>
	/// The grave closes on the zombie put back in it; it counts if it is the next of the pattern.
	/// </summary>
	protected override void ZombieBackInGrave( Zombie zombie ){
		WhackPatternManager.GetInstance().ZombieOnGrave( zombie );
	}

	protected override void OnDisable(){
		base.OnDisable();
		WhackPatternManager.GetInstance().Destroy();
	}
}
