/*
 * Builds one assistant's slot in an upgrade panel from its child objects, then drives the slot
 * from pointer events. Awake must run before SetAssistantId. SetAssistantId reads the active
 * profile and picks one of two states: an incomplete state that shows body-part buttons, or a
 * complete state where the assistant can be dragged onto a station or upgraded. MouseDown,
 * MouseMove and MouseUp form one drag: MouseDown sets _holdSprite and shows AssistantManager's
 * shared held sprite, MouseMove moves it, and MouseUp hands it back and rereads station
 * assignment. _isComplete, _hasStation, _isUpgradeable and _cost together decide which buttons
 * UpdateButtonVisibility shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssistantUpgradeGroup : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
		_isUpgradeable = false;

		Transform buttonTransform = gameObject.transform.FindChild("button_asst");
		Assertion.AssertNotNull(buttonTransform, "button_asst");
		_button = buttonTransform.gameObject.GetComponent<Button>();
		_button.InitializeFromPrefab();
		_button.SetToDefault();
		_button.SetText(string.Empty);
		
		Transform upgradeTransform = gameObject.transform.FindChild("button_upgrade");
		Assertion.AssertNotNull(upgradeTransform, "button_upgrade");
		_upgradeButton = upgradeTransform.gameObject.GetComponent<Button>();
		_upgradeButton.InitializeFromPrefab();
		_upgradeButton.SetToDefault();
		_upgradeButton.SetVisible(false);
		// Pressing the upgrade button calls UpgradeAssistant, which opens the upgrade confirmation
		// window.
		_upgradeButton._buttonPressedEvent = new Button.ButtonPressEvent(UpgradeAssistant);
		
		Transform outlineTransform = gameObject.transform.FindChild("outline");
		Assertion.AssertNotNull(outlineTransform, "outline");
		_outline = outlineTransform.gameObject.GetComponent<
			GMSprite>();
		
		_bodyParts = new List<Button>();
		// Six part buttons, indexed 0 to 5; SetAssistantId and MouseMove treat index 5 as a second
		// button for part 4.
		int partLimit = 6;
		
		for ( int i = 0; i < partLimit; ++i )
		{
			string tag = "button_part_" + i;
			Transform childTransform = gameObject.transform.FindChild(tag);
			Button b = childTransform.gameObject.GetComponent<Button>();
			b.InitializeFromPrefab();
			b.SetVisible(false);
			_bodyParts.Add(b);
		}

    }

    void Start()
    {
    }
	
	void Update()
	{

	}
	
	/// <summary>
	/// Part hit boxes are refreshed only while the assistant is incomplete, because Show hides the
	/// parts once it is complete.
	/// </summary>
	public void UpdateHitBox()
	{
		_button.UpdateHitBox();
		_upgradeButton.UpdateHitBox();
		if ( _isComplete == false )
		{
			for ( int i = 0; i < _bodyParts.Count; ++i )
			{
				_bodyParts[i].UpdateHitBox();
			}
		}
	}

	public void SetAssistantId(int id)
	{
		_ID = id;
		_data = GMDataManager.GetInstance()._assistantDatabase[_ID];

		// Either branch below ends by refreshing _hasStation through UpdateHasStation.
		_isComplete = (PlayerDataManager.GetInstance().GetActiveProfile().IsAssistantComplete(_ID));

		if ( _isComplete == false )
		{
			// Only parts 0 to 4 are checked. A part counted at zero or less gets an incomplete
			// look named from the last underscore-separated word of its current data ID, so an ID
			// such as a_b_c becomes INC_c.
			for ( int i = 0; i < 5; ++i )
			{
				if ( (PlayerDataManager.GetInstance().GetActiveProfile().GetAssistantBodyPart( _ID, i )) <= 0 )
				{
					string incompleteID = _bodyParts[i]._data._ID;
					string[] words = incompleteID.Split('_');
					string word = "INC_" + words[words.Length - 1];
					_bodyParts[i].SetButtonData( word );

					// Part 4 is drawn by two buttons, so index 5 takes the same incomplete data.
					if ( i == 4 )
					{
						_bodyParts[i + 1].SetButtonData( word );
					}
				}
			}

		}
		else
		{
			int spriteID = _outline.GetSpriteIdByName("butler_outline1");
			_outline.SwitchCollectionAndSprite(_outline.collection, spriteID);

			Assistant assistant = AssistantManager.GetInstance().GetAssistantById(_ID);
			if ( assistant != null )
            {
				// With no live Assistant, _isUpgradeable keeps the false value set in Awake, and
				// the upgrade button stays hidden.
				_isUpgradeable = assistant.IsUpgradeable();
			}

			AssistantUpgradeData upData = UpgradeManager.GetInstance().GetAssistantData(_ID);
			_cost = upData._cost;

			SetButtonToUpgraded();
		}
		
		UpdateHasStation();
	}

	public void SetButtonToUpgraded()
	{
		Assistant assistant = AssistantManager.GetInstance().GetAssistantById(_ID);
		// With no live Assistant for this ID the button keeps its plain look.
		if (assistant != null && assistant._level > 1)
		{
			_button.SetButtonData("ASSTBODYUPGRADE");
		}
	}

	public int GetAssistantId()
	{
		return _ID;
	}

	public void Show()
	{
		for ( int i = 0; i < _bodyParts.Count; ++i )
		{
			_bodyParts[i].SetVisible(!_isComplete);
		}
		UpdateButtonVisibility();

	}

	public bool MouseDown(float x, float y)
	{
		// Holding starts only if the main button was hit, the assistant is complete and it has no
		// station. The hit test is the first operand, so it runs on every press. When no hold
		// starts, the press goes to the upgrade button instead.
		_holdSprite = _button.MouseDown(x, y) && _isComplete && !_hasStation;
		if ( _holdSprite )
		{
			HoldAssistant( x, y );
		}
		if(_holdSprite == false)
		{
			_upgradeButton.MouseDown(x, y);
		}
		return _holdSprite;
	}

	public bool MouseMove(float x, float y)
	{
		// Reset on every move so the result reflects only the current pointer position.
		_hoveredPart = -1;
		_button.MouseMove(x, y);
		_upgradeButton.MouseMove(x, y);
		if ( _isComplete == false )
		{
			for ( int i = 0; i < _bodyParts.Count; ++i )
			{
				// Where parts overlap, a later part overrides an earlier one, and disabled parts
				// still count as hovered through DisabledHitTest.
				if ( _bodyParts[i].MouseMove(x, y) )
				{
					_hoveredPart = i;
				}
				else if ( _bodyParts[i].DisabledHitTest(x, y) )
				{
					_hoveredPart = i;
				}
			}

			// Folds the second part-4 button back to 4, so callers see one index per part.
			if ( _hoveredPart == 5 )
			{
				_hoveredPart = 4;
			}
		}

		if ( _holdSprite )
		{
			AssistantManager.GetInstance()._heldSprite.SetPosition( x, y );
		}
		return (_hoveredPart != -1);
	}

	public bool MouseUp(float x, float y)
	{
		if ( _isComplete )
		{
			_button.SetVisible(true);
			// A released assistant is handed to AssistantManager at the drop point. Station
			// assignment is then reread, because UpdateButtonVisibility below depends on it.
			if ( _holdSprite == true )
			{
				AssistantManager.GetInstance().ReleaseAssistantFromUI( _ID, x, y );
				UpdateHasStation();
			}

			if(_upgradeButton.IsVisible())
			{
				_upgradeButton.MouseUp(x, y);
			}
		}


		_holdSprite = false;

		UpdateButtonVisibility();
		// Returns the main button's own MouseUp result, whatever happened to the hold.
		return _button.MouseUp(x, y);
	}

	/// <summary>
	/// Hides the slot's button and shows the shared held sprite at the pointer, using the upgraded
	/// art when the assistant's level is above 1. It then lights the platforms and registers this
	/// ID as held. If the pointer starts over a platform, the sprite is hidden again.
	/// </summary>
	public void HoldAssistant( float x, float y )
	{
		_button.SetVisible( false );
		Assistant assistant = AssistantManager.GetInstance().GetAssistantById( _ID );

        if (assistant != null && assistant._level > 1)
        {
            AssistantManager.GetInstance()._heldSprite.SwitchSprite("butler_whole_upgrade");
        }
        else
        {
            AssistantManager.GetInstance()._heldSprite.SwitchSprite("butler_whole");
        }
		AssistantManager.GetInstance()._heldSprite.SetVisible( true );
		AssistantManager.GetInstance()._heldSprite.SetPosition( x, y );
		StationManager.GetInstance().SetPlatformGlow( true );
		AssistantManager.GetInstance().SetHeldAssistant( _ID );

		AssistantPlatform platform = StationManager.GetInstance().GetHitPlatform( x, y );
		if ( platform != null )
		{
			AssistantManager.GetInstance()._heldSprite.SetVisible( false );
		}
	}
	
	public void SetToHoldAssistant()
	{
		if ( _isComplete )
		{
			_holdSprite = true;
			UpdateButtonVisibility();
		}
	}
	
	public void Shown()
	{
		UpdateHasStation();
		UpdateButtonVisibility();
		// After the panel reopens, a hold survives only if AssistantManager still holds an
		// assistant with this ID.
		if ( _isComplete && _holdSprite )
		{
			Assistant heldAssistant = AssistantManager.GetInstance()._heldAssistant;
			bool stillHoldingIt = false;
			if ( heldAssistant != null && heldAssistant._data._ID == _ID )
			{
				stillHoldingIt = true;
			}
			if ( stillHoldingIt == false )
			{
				_holdSprite = false;
			}
		}
	}

	public void Hide()
	{
		if ( _holdSprite )
		{
			AssistantManager.GetInstance()._heldSprite.SetVisible( false );
		}
		_holdSprite = false;
	}
	
	/// <summary>
	/// The main button shows only for a complete assistant that is not on a station. The upgrade
	/// button shows only when the main button is hidden, the assistant is upgradeable and the
	/// profile can pay; for example, a cost of 200 with 150 money keeps it hidden.
	/// </summary>
	public void UpdateButtonVisibility()
	{
		bool show = false;
		if ( _isComplete == false )
		{
			show = false;
		}
		else
		{
			show = !IsAssignedToStation();
		}
		_button.SetVisible( show );
		_upgradeButton.SetVisible(_isUpgradeable && !show && (_cost <= PlayerDataManager.GetInstance().GetActiveProfile()._money));
		
	}
	
	public void SetHeldVisible( bool visible )
	{
		AssistantManager.GetInstance()._heldSprite.SetVisible( visible );
	}
	
	public bool IsAssignedToStation()
	{
		return _hasStation;
	}
	
	public bool IsComplete()
	{
		return _isComplete;
	}

	public GameObject GetHoveredButton()
	{
		if ( _hoveredPart <= -1 )
		{
			return null;
		}
		return _bodyParts[_hoveredPart].GetGameObject();
	}

	public GameObject GetPartButton(int part)
	{
		if ( part < 0 || part >= _bodyParts.Count )
		{
			return null;
		}

		return _bodyParts[part].GetGameObject();
	}
	
	public void UpdateHasStation()
	{
		Assistant assistant = AssistantManager.GetInstance().GetAssistantById( _ID );
		if ( assistant == null )
		{
			_hasStation = false;
		}
		else
		{
			_hasStation = assistant.IsAssignedToStation();
		}
	}

	/// <summary>
	/// Does nothing unless the assistant is upgradeable. Otherwise it opens the confirmation window
	/// for the live assistant, then rereads upgradeability and the next cost so the visibility
	/// check uses current values.
	/// </summary>
	public void UpgradeAssistant()
	{
		if(!_isUpgradeable)
        {
			return;
        }

		Assistant asst = AssistantManager.GetInstance().GetAssistantById(_ID);

		UpgradeConfirmWindow window = (UpgradeConfirmWindow)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_CONFIRMATION);
		window.SetupAssistant(asst);
		window.Show();

		_isUpgradeable = asst.IsUpgradeable();
		if (_isUpgradeable)
		{
			AssistantUpgradeData upData = UpgradeManager.GetInstance().GetAssistantData(_ID);
			_cost = upData._cost;
		}
		UpdateButtonVisibility();
	}
	
	public AssistantData _data;
	public int _ID = 1;
	public int _hoveredPart = -1;
	
	private Button _button;
	private GMSprite _outline;
	private bool _isComplete;
	private bool _holdSprite;
	private Vector3 _localOriginalPos;
	private bool _hasStation;
	private Button _upgradeButton;
	public bool _isUpgradeable;
	private int _cost;
	
	private List<Button> _bodyParts;
	
	
}
