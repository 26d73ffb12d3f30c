/*
 * Shows one walking zombie over a fixed interior background and sends it toward each left click.
 */
using UnityEngine;

public class TestCharacterScene : MonoBehaviour {
	private GMSprite _background;
	private Character _zombie;
	public string _CharacterID;

	private void Awake(){
		GameObject go = new GameObject();
		go.name = "background";
		go.transform.position = new Vector3( 0, 0, .1f );
		_background = go.AddComponent< GMSprite >();
		_background.SetSpriteDetails( "SpriteCollections/Backgrounds/Interior/town8_01", 0 );
		
		_zombie = new Character();
		_zombie._spriterAnimation = new SpriterAnimatedSprite( "zombie1b", "zombie1b" );
		_zombie.CreateMoveEntity();
		_zombie._spriterAnimation.Play( "walk_side", true );
		_zombie._gameObject.transform.localPosition = Vector3.zero;
	}
	
	private void Update(){
		_zombie.Update();
		// Only a fresh left press redirects the zombie, while it updates every frame.
		if( Input.GetMouseButtonDown( 0 ) ){
			_zombie.GoToPoint( Input.mousePosition.x, Input.mousePosition.y );
		}
	}
}
