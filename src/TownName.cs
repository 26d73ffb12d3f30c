/*
 * Slides down a banner with the localized town name and hides it when no town applies; SetTown
 * skips repeated calls by remembering the last id.
 */
using UnityEngine;

public class TownName : Window 
{
	private GMText _townNameText;
	private int _townID;
	
	public TownName ()
	{
		SetupWindow( "TownName" );
		_townNameText = _texts[ "text_town" ];
		GMTween _gmTween = _gameObject.GetComponent<GMTween>();
		_gmTween.SetupFromAbove( 0.3f );
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.TOWN_NAME;
		
		_townID = -1; // set invalid
	}
	
	public override void AssignButtonFunctions ()
	{
		
	}
	
	public override void Show()
	{
		// Ignored while the banner is entering or fully shown, so repeated calls do not restart
		// the tween.
		if( _state == WindowState.ENTERING || _state == WindowState.NORMAL )
			return;
		
		if( _gameObject == null )
			return;
		
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;
		
	}
	
	public void SetTown( int id )
	{
		if( _townID == id ) return; //check
		// Zero or negative ids hide the banner; id 3, for example, shows the TOWN_3 text.
		if( id <= 0 ) 
		{
			Hide(); // hide when doesn't need to display a name
		}else
		{
			_texts[ "text_town" ].SetText( Language.Get( "TOWN_" + id.ToString() ) );
			Show();
		}
		
		_townID = id; // update
	}
	
	public GMText GetText()
	{
		return _townNameText;
	}
	
	public override void Destroy ()
	{
		GameObject.Destroy( _gameObject );
	}
}
