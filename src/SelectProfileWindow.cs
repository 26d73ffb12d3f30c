/*
 * Shows up to five profile slots and lets the player pick, create or delete a profile, then moves
 * on to the next window. The constructor binds the five NamePanel children and the tween
 * callbacks. Show slides the window in and SyncNames fills the slots from PlayerDataManager; the
 * tween's Shown callback then pushes the profile input layer. Mouse input goes to the buttons
 * first and then to the slots. _selectedPanel holds the key of the highlighted slot, which Select
 * and Delete act on, and each way out pops the profile layer before HideThenShow swaps windows.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectProfileWindow : Window 
{
	/// <summary>
	/// Slots are keyed by child name, NamePanel_1 to NamePanel_5, so the lookups and loops below
	/// build the key from the slot number.
	/// </summary>
	public Dictionary<string, NamePanel> _panels;
	public string _selectedPanel;
	/// <summary>
	/// Profile name captured when Delete is clicked and read later by DeleteActiveProfile, after
	/// the confirmation window answers.
	/// </summary>
	private string _deleteName;
	
	public SelectProfileWindow():base()
	{
		SetupWindow("SelectProfileWindow");
		_panels = new Dictionary<string, NamePanel>();
		for(int i = 1; i <= 5; i++)
		{
			string panelname = "NamePanel_" + i.ToString();
			// Each of the five children must exist and carry a NamePanel component; if one is
			// missing, child is null and reading child.gameObject on the next line throws.
			Transform child = _gameObject.transform.FindChild (panelname);
			NamePanel namePanel = child.gameObject.GetComponent<NamePanel>();
			namePanel._index = i;
			namePanel.Initialize ();
			_panels.Add(panelname, namePanel);
		}
		// Slot 1 starts highlighted, so _selectedPanel names a valid key even before any profile
		// is loaded.
		_selectedPanel = "NamePanel_1";
		_panels[_selectedPanel].SetSelected(true);

		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromAbove( 1.76f );
		tween._windowShowEvent = new GMTween.WindowShowEvent( Shown );
		tween._windowHideEvent = new GMTween.WindowHideEvent( Hidden );
		
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.SELECT_PROFILE;
		
		AssignButtonFunctions();
		
		// The window starts inactive with state HIDDEN; from here _state moves to ENTERING in Show
		// and back to HIDDEN in the Hidden callback.
		_gameObject.SetActiveRecursively( false );
	}
	
	public override void AssignButtonFunctions ()
	{
		_buttons[ "button_back" ]._buttonPressedEvent = new Button.ButtonPressEvent( ClickedBack );
		_buttons[ "button_delete" ]._buttonPressedEvent = new Button.ButtonPressEvent( ClickedDelete );
		_buttons[ "button_select" ]._buttonPressedEvent = new Button.ButtonPressEvent( ClickedSelect );
	}
	
	public void SyncNames()
	{
		_selectedPanel = "NamePanel_1";
		// The active profile's name is compared with each listed name to find which slot to
		// highlight.
		string name = PlayerDataManager.GetInstance().GetActiveProfile()._name;
		List<string> profileNames = PlayerDataManager.GetInstance().GetAllPlayers();
		// Slots fill in list order: with profiles alpha and beta and beta active, slot 1 shows
		// alpha unselected, slot 2 shows beta selected, and slots 3 to 5 show the placeholder with
		// _withData false. Names past the fifth get no slot.
		for(int i = 1; i <= 5; i++)
		{
			string panelname = "NamePanel_" + i.ToString();
			if( (i - 1) < profileNames.Count )
			{
				_panels[panelname].SetName( profileNames[ i - 1] );
				_panels[panelname]._withData = true;
				if( name == profileNames[ i - 1] )
				{
					_selectedPanel = panelname;
					_panels[panelname].SetSelected(true);
				}
				else
				{
					_panels[panelname].SetSelected(false);
				}
			}
			else
			{
				_panels[panelname].SetName(Language.Get("PLAYER_NAME"));
				_panels[panelname]._withData = false;
				_panels[panelname].SetSelected(false);
			}
		}
		// Slot 1 is drawn selected too when the active profile is in no slot.
		_panels[_selectedPanel].SetSelected(true);
	}
	
	public override void Show ()
	{
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;
		// The slots are refilled on each Show, so a deletion or creation shows up when the window
		// comes back.
		SyncNames();
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	public override bool MouseUp( float x , float y )
	{
		bool collided = false;
		
		// The || short-circuits, so once one button reports a hit, the remaining buttons are not
		// called for this release.
		foreach( string key in _buttons.Keys )
		{
			collided = collided || _buttons[key].MouseUp( x , y );
		}
		
		if( collided == false )
		{
			foreach( string key in _panels.Keys )
			{
				// Here the hit is taken before the ||, so every slot is tested, through its
				// MouseDown.
				bool hit = _panels[key].MouseDown( x , y );
			
				collided = collided || hit;
				// Clicking the slot that is already selected does nothing; clicking another slot
				// moves the highlight there and makes it the target of Select and Delete.
				if( hit && key != _selectedPanel)
				{
					_panels[_selectedPanel].SetSelected(false);
					_panels[key].SetSelected(true);
					_selectedPanel = key;
					// An empty slot leads straight to profile creation, with the create window's
					// _hideCancel cleared before the swap.
					if(! _panels[key]._withData )
					{
						InputManager.GetInstance().PopLayer( eInputLayers.PROFILE_LAYER );
						((CreateProfileWindow)UIManager.GetInstance().GetWindow(UI_Type.CREATE_PROFILE))._hideCancel = false;
						UIManager.GetInstance().HideThenShow( UI_Type.SELECT_PROFILE , 
							UI_Type.CREATE_PROFILE );	
					}
				}
			}
		}
		return collided;
	}
	
	public override bool MouseDown( float x , float y )
	{
		bool collided = false;
		
		foreach( string key in _buttons.Keys )
		{
			// Same order as MouseUp: buttons first, and the slots are tested only when no button
			// was hit.
			collided = collided || _buttons[key].MouseDown( x , y );
		}
		
		if( collided == false )
		{
			foreach( string key in _panels.Keys )
			{
				
				collided = collided || _panels[key].MouseDown( x , y );
				
			}
		}
		return collided;
	}
	
	public override void MouseMove( float x , float y )
	{
		foreach( string key in _buttons.Keys )
		{
			_buttons[key].MouseMove( x , y );
		}
		foreach( string key in _panels.Keys )
		{
			_panels[key].MouseMove( x , y );
		}
		
	}
	
	public void ClickedBack()
	{
		
		// Leaves without changing the active profile; player data is synced to the level manager
		// after the swap is started.
		InputManager.GetInstance().PopLayer( eInputLayers.PROFILE_LAYER );
		UIManager.GetInstance().HideThenShow( UI_Type.SELECT_PROFILE , 
			UI_Type.PROFILE_PANEL );	
		LevelManager.GetInstance().SyncPlayerData();
	}
	
	public void ClickedSelect()
	{
		// An empty slot holds placeholder text, so only a slot with data sets the active profile;
		// otherwise the current profile stays and the window just closes.
		if( _panels[ _selectedPanel ]._withData )
		{
			
			// The slot's label is taken as the profile name.
			string name = _panels[ _selectedPanel ]._text.text;
			PlayerDataManager.GetInstance().SetActiveProfile(name);
		}
		LevelManager.GetInstance().SyncPlayerData();
		InputManager.GetInstance().PopLayer( eInputLayers.PROFILE_LAYER );
		UIManager.GetInstance().HideThenShow( UI_Type.SELECT_PROFILE , 
							UI_Type.PROFILE_PANEL );
	}
	
	/// <summary>
	/// The slot's profile is kept for DeleteActiveProfile, which removes it when confirmed; the
	/// active profile stays as it is, so a cancel changes nothing.
	/// </summary>
	public void ClickedDelete()
	{
		_deleteName = _panels[ _selectedPanel ]._text.text;
		ConfirmationWindow conf = ((ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION));
		// The confirmation window holds one handler, which is replaced here so that a confirm
		// calls back into DeleteActiveProfile.
		conf._confirmedEvent = new ConfirmationWindow.ConfirmedEvent( DeleteActiveProfile );
		conf._confirmType = ConfirmType.DELETE_PROFILE;
		conf.SetTexts( "CONFIRM_DELETE" , "DELETE_PROMPT" );
		InputManager.GetInstance().PopLayer( eInputLayers.PROFILE_LAYER );
		UIManager.GetInstance().HideThenShow( UI_Type.SELECT_PROFILE , 
							UI_Type.CONFIRMATION );
		LevelManager.GetInstance().SyncPlayerData();
	}
	
	
	public void DeleteActiveProfile()
	{
		string name = _deleteName;
		// When RemoveProfile returns true, the window is shown again and SyncNames refills the
		// slots; when it returns false, the create window opens with its cancel hidden.
		bool result = PlayerDataManager.GetInstance().RemoveProfile( name );
		if(result)
		{
			Show();
		}
		else
		{
			((CreateProfileWindow)UIManager.GetInstance().GetWindow(UI_Type.CREATE_PROFILE))._hideCancel = true;
			UIManager.GetInstance().Show(UI_Type.CREATE_PROFILE);
		}
	}
	
	public void Shown()
	{
		// Pushed in the tween's show callback, after the slide-in. The buttons are reset to NORMAL
		// and their hitboxes refreshed for the window's new position.
		InputManager.GetInstance().PushLayer( eInputLayers.PROFILE_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY);
		foreach( string key in _buttons.Keys )
		{
			_buttons[key].SetState( ButtonState.NORMAL );
		}
		RefreshButtonHitboxes();
	}
	
	public void Hidden()
	{
		_state = WindowState.HIDDEN;
	}
	
	public override void Destroy ()
	{
		// Only the dictionary is cleared here; the panel components are children of the GameObject
		// that is destroyed next.
		_panels.Clear();
		GameObject.Destroy( _gameObject );
	}
}
