/*
 * Starts a level when the scene starts, first switching the graveyard type when
 * WHACK_ZOMBIE_PATTERN is selected.
 */
using UnityEngine;

public class TestJohnny : MonoBehaviour {
	public enum GraveyardGameType {
		MATCH3,
		WHACK_ZOMBIE,
		STONE_DEFENSE,
		WHACK_ZOMBIE_PATTERN
	}
	public GraveyardGameType gameType;

	private void Start(){
		LevelManager levelManager = LevelManager.GetInstance();
		if( gameType == GraveyardGameType.WHACK_ZOMBIE_PATTERN ){
			levelManager._levelData._graveyardType = GraveyardType.WHACK_ZOMBIE_PATTERN;
		}
		levelManager.PlayLevel( false );
	}
	
	private void Update(){
	}
}
