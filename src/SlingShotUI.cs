/*
 * Bottom HUD window that shows the remaining shot count and swaps the slingshot sprite to match
 * the active power bullet.
 */
using UnityEngine;

public class SlingShotUI : Window 
{
	
	const string SPRITE_COLLECTIONPATH = "SpriteCollections/UI/hud";
	
	public SlingShotUI():base()
	{
		SetupWindow( "SlingShotUI" );
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromBelow( 0.3f );
		tween._time = 0.3f;
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.SLINGSHOT;
		
		AssignButtonFunctions();
		
		_gameObject.SetActiveRecursively( false );
	}
	
	
	public override void AssignButtonFunctions ()
	{
	
	}
	
	public void UpdateShots( int shots )
	{
		// Shown as x followed by the count; for example, 3 shots reads x3.
		_texts[ "text_shots" ].SetText( "x" + shots.ToString() );
	}
	
	public void UpdateUIAsset( PowerBulletType type )
	{
		// Only DUAL, TRIPLE and SCATTER change the sprite; any other type leaves the current
		// sprite in place.
		switch( type )
		{
			case PowerBulletType.DUAL:
			_sprites["slingshot"].SetSpriteDetails( SPRITE_COLLECTIONPATH , "dual");
			break;
			case PowerBulletType.TRIPLE:
			_sprites["slingshot"].SetSpriteDetails( SPRITE_COLLECTIONPATH , "triple");
			break;
			case PowerBulletType.SCATTER:
			_sprites["slingshot"].SetSpriteDetails( SPRITE_COLLECTIONPATH , "scatter");
			break;
		}
	}
	
	public override void Destroy ()
	{
		GameObject.Destroy( _gameObject );
	}
}
