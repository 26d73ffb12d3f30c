/*
 * Confirms the purchase of a station upgrade, an assistant upgrade or a main character upgrade,
 * and applies it after the window closes. One of Setup, SetupAssistant or SetupBonnie fills the
 * texts and sprites and records which kind is shown in _asstID and _showingBonnie. Show slides the
 * window in and pushes the confirmation layer. Buy sets _clickedBuy and hides the window, and the
 * tween's Hidden callback pops the layer and performs the upgrade; Cancel hides without setting
 * the flag.
 */
using UnityEngine;

public class UpgradeConfirmWindow : Window 
{
	/// <summary>
	/// Set by Buy and read in Hidden, which runs after the hide tween ends; it decides whether
	/// closing applies an upgrade.
	/// </summary>
	private bool _clickedBuy;
	private bool _hideSecondSprite;
	/// <summary>
	/// The assistant to upgrade, or -1 when the window shows a station or the main character.
	/// </summary>
	private int _asstID = -1;
	private bool _showingBonnie;
	
	public UpgradeConfirmWindow():base()
	{
		SetupWindow( "UpgradeConfirmWindow" );
		GMTween _gmTween = _gameObject.GetComponent<GMTween>();
		_gmTween.SetupFromAbove( 1.76f );
		_gmTween._windowShowEvent = new GMTween.WindowShowEvent( Shown );
		_gmTween._windowHideEvent = new GMTween.WindowHideEvent( Hidden );
		
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.UPGRADE_CONFIRMATION;
		
		AssignButtonFunctions();
		
		_gameObject.SetActiveRecursively( false );
		
		_hideSecondSprite = false;
		_showingBonnie = false;
		_asstID = -1;
	}
	
	public override void AssignButtonFunctions ()
	{
		_buttons[ "button_buy" ]._buttonPressedEvent = new Button.ButtonPressEvent( ClickedBuy );
		_buttons[ "button_cancel" ]._buttonPressedEvent = new Button.ButtonPressEvent( ClickedCancel );
		
	}
	
	public void ClickedBuy()
	{
		_clickedBuy = true;
		Hide();
		AppManager.GetInstance().PlaySFX( "buy" , false );
	}
	
	public void ClickedCancel()
	{
		Hide(); 
		AppManager.GetInstance().PlaySFX( "button_cancel" , false );
		// Hidden then only pops the layer, since _clickedBuy is still false.
		StationManager.GetInstance().ResetUpgradeStationTexture();
	}
	
	
	public override void Show()
	{
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;
		InputManager.GetInstance().PushLayer( eInputLayers.CONFIRMATION_LAYER, 
			this, LayerControl.PROCESS_THIS_LAYER_ONLY );
		// Reapplies Setup's choice for stations without a second sprite; SetupAssistant and
		// SetupBonnie hide that sprite by alpha instead.
		if( _hideSecondSprite)
		{
			_sprites["station2"].SetVisible(false);
		}
		AppManager.GetInstance().PlaySFX( "windowopen" , false );
	}
	
	public void Shown()
	{
		// Cleared here and after a purchase in Hidden, so a Buy flag cannot carry over into the next
		// opening.
		_clickedBuy = false;
		foreach( string key in _buttons.Keys )
		{
			_buttons[key].SetState( ButtonState.NORMAL );
		}
		RefreshButtonHitboxes();
		
		// The assistant window, when present, is hidden once this window is in place.
		Window window = UIManager.GetInstance().GetWindow( UI_Type.ASSISTANT_WINDOW );
		if( window != null )
		{
			AssistantCollectionWindow a = (AssistantCollectionWindow) window;
			a.Hide();
		}
	}
	
	public void Hidden()
	{
		InputManager.GetInstance().PopLayer( eInputLayers.CONFIRMATION_LAYER );
		
		if( _clickedBuy )
		{
			// Priority: a set assistant id wins, then the main character flag, and otherwise the
			// pending station upgrade; no station is passed to UpgradeStation here.
			if( _asstID != -1 )
			{
				Assistant assistant = AssistantManager.GetInstance().GetAssistantById( _asstID );
				if( assistant != null )
				{
					assistant.UpgradeAssistant();
				}
			}else if( _showingBonnie )
			{
				_showingBonnie = false;
				Singleton.GetInstance()._mainCharacter.Upgrade();
			}else
			{
				StationManager.GetInstance().UpgradeStation();
			}
			// The assistant id and the buy flag are reset after any purchase.
			_asstID = -1;
			_clickedBuy = false;
		}
	}
	
	public void Setup( Station st )
	{
		// Station mode: clears the assistant id and the main character flag so that Hidden takes
		// the station branch.
		_asstID = -1;
		_showingBonnie = false;
		string title = string.Empty;
		// A level of 0 or less means the station is not owned yet, so the title asks for a
		// purchase.
		if( st._dataSaved._upgradeLevel <= 0 )
		{
			title = Language.Get( "PURCHASE_STATION" );
		}else
		{
			title = Language.Get( "STATION_UPGRADE" );
		}
		_texts[ "text_window_title" ].SetText( title );
		// Keys use the next level: station ID 3 at level 0 reads STATION3_1_HOVER, and the prefab
		// loaded below is station3_1.
		_texts[ "text_title" ].SetText( Language.Get("STATION" + st._ID  + "_" + ( st._dataSaved._upgradeLevel + 1 )+ "_HOVER" ));
		_texts[ "text_description" ].WrapText( Language.Get("STATION" + st._ID  + "_" + ( st._dataSaved._upgradeLevel + 1 )+ "_CONFIRM" ), 300.0f );
		StationUpgradeData upgradeData = st.GetStationUpgradeData();
		Assertion.AssertNotNull( upgradeData , Language.Get("STATION" + st._ID) + " upgrade data" );
		_texts[ "text_cost" ].SetText( upgradeData._cost.ToString( "$#,0" ) );
		//reset alpha
		_sprites["station1"].SetAlpha( 1.0f );
		_sprites["station2"].SetAlpha( 1.0f );
		_sprites["patiencerate"].SetAlpha( 1.0f );
		_sprites["addpatience"].SetAlpha( 1.0f );
		_sprites["taskrate"].SetAlpha( 1.0f );
		GameObject gunit = PrefabManager.GetInstance().GetPrefab( "GMPrefabs/Stations/station" + 
			st._ID + "_" + ( st._dataSaved._upgradeLevel + 1 ) );
		Transform childS1 = gunit.transform.FindChild("sprite1");
		Transform childS2 = gunit.transform.FindChild("sprite2");
		GMSprite gs = childS1.gameObject.GetComponent<GMSprite>();
		_sprites["station1"].SwitchCollectionAndSprite( gs.collection, gs.spriteId );
		// Caskets use only the first sprite, even when the prefab has a second one.
		if( childS2 != null && ( !st.IsCasket() ) )
		{
			GMSprite gs2 = childS2.gameObject.GetComponent < GMSprite>();
			_sprites["station2"].SwitchCollectionAndSprite( gs.collection, gs2.spriteId );
			_sprites["station2"].SetVisible (true );
			_hideSecondSprite = false;
		}else
		{
			// station without second sprite ( freezer , casket )
			// hide it
			_hideSecondSprite = true;
			_sprites["station2"].SetVisible (false );
		}
		
		_sprites["bonnie"].SetAlpha( 0.0f );
		
		// Freezers and caskets hide the three effect icons and their box.
		if( st.IsFreezer() || st.IsCasket() )
		{
			_sprites["patiencerate"].SetAlpha( 0.0f );
			_sprites["taskrate"].SetAlpha( 0.0f );
			_sprites["addpatience"].SetAlpha( 0.0f );
			_sprites["upgrade_box"].SetAlpha( 0.0f );
		}else
		{
			Color color1 = new Color( 0.05f , 0.05f , 0.05f );
			Color color2 = new Color( 1.0f , 1.0f , 1.0f );
			_sprites["upgrade_box"].SetAlpha( 1.0f );
			// Index 0 drives patiencerate, 2 drives taskrate and 1 drives addpatience; an effect
			// of 1 or more shows its icon white, otherwise near black.
			if( upgradeData._upgradeEffects[0] >= 1)
			{
				_sprites["patiencerate"].SetColor( color2 );
			}else
			{
				_sprites["patiencerate"].SetColor( color1 );
			}
			
			if( upgradeData._upgradeEffects[2] >= 1 )
			{
				_sprites["taskrate"].SetColor( color2 );
			}else
			{
				_sprites["taskrate"].SetColor( color1 );
			}
			
			if( upgradeData._upgradeEffects[1] >= 1 )
			{
				_sprites["addpatience"].SetColor( color2 );
			}else
			{
				_sprites["addpatience"].SetColor( color1 );
			}
		}
		
		
	}
	
	public void SetupAssistant( Assistant asst )
	{
		// A null or non-upgradeable assistant returns before any field changes, leaving the
		// previous contents and mode in place.
		if( asst == null ) return;
		if( asst.IsUpgradeable() == false ) return;
		_showingBonnie = false;
		// An id other than -1 makes Hidden upgrade this assistant on Buy.
		_asstID = asst._data._ID;
		_texts[ "text_window_title" ].SetText( Language.Get( "ASSISTANT_UPGRADE" ) );
		_texts[ "text_title" ].SetText( Language.Get("ASSISTANT" + asst._data._ID ));
		_texts[ "text_description" ].WrapText( Language.Get("ASSISTANT_UPGRADE_DESC" ), 300.0f );
		AssistantUpgradeData upgradeData = UpgradeManager.GetInstance().GetAssistantData( _asstID );
		_texts[ "text_cost" ].SetText( upgradeData._cost.ToString( "$#,0" ) );
		
		//reset alpha
		_sprites["station1"].SetAlpha( 0.0f );
		_sprites["station2"].SetAlpha( 0.0f );
		_sprites["bonnie"].SetAlpha( 1.0f );
		_sprites["bonnie"].SwitchSprite( "shop_upgrade" );
		_sprites["patiencerate"].SetAlpha( 0.0f );
		_sprites["addpatience"].SetAlpha( 0.0f );
		_sprites["taskrate"].SetAlpha( 0.0f );
	}
	
	public void SetupBonnie()
	{
		MainCharacter main = Singleton.GetInstance()._mainCharacter;
		// Returns with nothing changed unless the character allows an upgrade and is ready. The
		// text keys and sprite use the next level; level 1, for example, gives BONNIE_HOVER_2 and
		// upbonnie2.
		if( !main.AllowUpgrade() || !main._readyForUpgrade )
		{
			return;
		}
		int next = main._currentLevel + 1;
		
		_texts[ "text_window_title" ].SetText( Language.Get( "BONNIE_UPGRADE" ) );
		_texts[ "text_title" ].SetText( Language.Get("BONNIE_HOVER_" + next.ToString() ));
		_texts[ "text_description" ].WrapText( Language.Get("BONNIE_CONFIRM_" + next.ToString()), 300.0f );
		_texts[ "text_cost" ].SetText( main._upgradeData._cost.ToString( "$#,0" ) );
		_sprites["bonnie"].SetAlpha( 1.0f );
		
		_sprites["bonnie"].SwitchSprite( "upbonnie" + next.ToString() );
		_sprites["station1"].SetAlpha( 0.0f );
		_sprites["station2"].SetAlpha( 0.0f );
		_sprites["patiencerate"].SetAlpha( 0.0f );
		_sprites["addpatience"].SetAlpha( 0.0f );
		_sprites["taskrate"].SetAlpha( 0.0f );
		// Set last, together with clearing _asstID, so that Hidden takes the main character
		// branch.
		_showingBonnie = true;
		_asstID = -1;
		
	}
	
	public override void Destroy ()
	{
		GameObject.Destroy( _gameObject );
	}
}
