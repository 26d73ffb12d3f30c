/*
 * Builds and drives the how-to-play screen as a lazily created singleton. Construction makes an
 * empty parent object, instantiates the help prefab under it, and wires the left, right and back
 * buttons plus one toggle button per help entry. It then shows the first page of entry 1. The
 * caller forwards mouse events: panel buttons select an entry, and the arrows step through its
 * pages. DisplayHelp renders a page and records which entry and page the arrows start from.
 * Destroy clears the singleton, so the next GetInstance rebuilds the screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpManager
{
	private GameObject _parentObject = null;
	private Button _leftButton = null;
	private Button _rightButton = null;
	private Button _backButton = null;
	/// <summary>
	/// Panel toggle buttons keyed by help entry id, starting at 1, matching the ids HelpDataManager
	/// serves.
	/// </summary>
	private Dictionary<int, Button> _helpButtons;
	private GMSprite _image;
	private GMText _text;
	private GMText _page;
	
	private HelpData _focusedData = null;
	/// <summary>
	/// One-based page within _focusedData; DisplayHelp keeps it between 1 and the entry's node
	/// count.
	/// </summary>
	private int _focusedNode = 1;
	
	public HelpManager()
	{
		Initialize();
		LoadParts();
		
		ClickedPanel(1);
	}
	
	// SINGLE INSTANCE
	private static HelpManager SINGLE_INSTANCE = null;
    public static HelpManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new HelpManager();      
        }
        return SINGLE_INSTANCE;
    }
	
	private void Initialize()
	{
		// Guarded so a repeated call keeps the existing parent instead of creating a second one.
		if(_parentObject == null)
		{
			_parentObject = new GameObject("HelpManager");
		}
	}
	
	private void LoadParts()
	{
		GameObject help = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Help/HelpObject"));
		Assertion.AssertNotNull(help, "HelpObject");
		
		help.transform.parent = _parentObject.transform;
		
		_leftButton   = GetButton(help, "button_left");
		_rightButton  = GetButton(help, "button_right");
		_backButton   = GetButton(help, "button_back");
		
		_leftButton.InitializeFromPrefab();
		_rightButton.InitializeFromPrefab();
		_backButton.InitializeFromPrefab();
		
		_leftButton._buttonPressedEvent  = ClickedLeft;
		_rightButton._buttonPressedEvent = ClickedRight;
		_backButton._buttonPressedEvent  = ClickedBack;
		
		_helpButtons = new Dictionary<int, Button>();
		// Entry ids are taken as contiguous from 1 to the count. Each needs a prefab child named
		// button_panel_ plus its id, for example button_panel_3 for entry 3.
		for(int i = 1; i <= HelpDataManager.GetInstance().CountHelpData(); i++)
		{
			Button button = GetButton(help, "button_panel_" + i);
			button.InitializeFromPrefab();
			button.SetButtonAsToggle(true);
			
			HelpData data = HelpDataManager.GetInstance().GetHelpData(i);
			button.SetText(Language.Get(data._titleID));
			
			_helpButtons.Add(i, button);
		}
		
		_image    = GetSprite(help, "image");
		_text     = GetText(help, "text_help");
		_page     = GetText(help, "text_page");
		
		GMText header = GetText(help, "text_header");
		header.SetText(Language.Get("HOWTOPLAY_BUTTON"));
	}
	
	/// <summary>
	/// Returns null when the named child is absent, and the callers use the result immediately, so
	/// the prefab must contain every child name requested.
	/// </summary>
	private Button GetButton(GameObject obj, string childName)
	{
		Transform child = obj.transform.FindChild(childName);
	    if(child != null)
		{
			return child.gameObject.GetComponent<Button>();
		}
		
		return null;
	}
	
	private GMSprite GetSprite(GameObject obj, string childName)
	{
		Transform child = obj.transform.FindChild(childName);
	    if(child != null)
		{
			return child.gameObject.GetComponent<GMSprite>();
		}
		
		return null;
	}
	
	private GMText GetText(GameObject obj, string childName)
	{
		Transform child = obj.transform.FindChild(childName);
	    if(child != null)
		{
			return child.gameObject.GetComponent<GMText>();
		}
		
		return null;
	}
	
	public void ClickedBack()
	{
		LevelManager.GetInstance().GoToMainMenu();
	}
	
	public void ClickedLeft()
	{
		if(_focusedData != null)
		{
			DisplayHelp(_focusedData._ID, _focusedNode - 1);
		}
	}
	
	public void ClickedRight()
	{
		if(_focusedData != null)
		{
			DisplayHelp(_focusedData._ID, _focusedNode + 1);
		}
	}
	
	public void ClickedPanel(int panelID)
	{
		foreach(int key in _helpButtons.Keys)
		{
			Button button = _helpButtons[key];
			button.SetToggleValue(key == panelID);
		}
		
		DisplayHelp(panelID, 1);
	}
	
	public bool MouseDown(float x, float y)
	{
		bool hit = false;
		
		// Because of the short-circuit, once one button reports a hit the remaining buttons do not
		// receive the press.
		hit = hit || _leftButton.MouseDown(x,y);
		hit = hit || _rightButton.MouseDown(x,y);
		hit = hit || _backButton.MouseDown(x,y);
		
		
		// Panel buttons are tried only when no navigation button was hit. A panel hit selects that
		// entry but leaves hit false, so the return value reports only the three navigation
		// buttons.
		if(hit == false)
		{
			foreach(int key in _helpButtons.Keys)
			{
				Button button = _helpButtons[key];
				if(button.MouseDown(x,y))
				{
					ClickedPanel(key);
					break;
				}
			}
			
		}
		
		return hit;
		
	}
	
	public void MouseMove(float x, float y)
	{
		_leftButton.MouseMove(x, y);
		_rightButton.MouseMove(x, y);
 		_backButton.MouseMove(x, y);
		
		foreach(int key in _helpButtons.Keys)
		{
			Button button = _helpButtons[key];
			button.MouseMove(x,y);
		}
		
	}
	
	public bool MouseUp(float x, float y)
	{
		bool hit = false;
		
		// Panel toggles receive no release event; only the three navigation buttons are checked
		// here.
		hit = hit || _leftButton.MouseUp(x,y);
		hit = hit || _rightButton.MouseUp(x,y);
		hit = hit || _backButton.MouseUp(x,y);
		
		return hit;
	}
	
	public void DisplayHelp(int id, int node)
	{
		HelpData data = HelpDataManager.GetInstance().GetHelpData(id);
		if(data == null)
		{
			Debug.LogError("No data id: " + id);
			return;	
		}
		
		// Out-of-range pages reset to the first: for an entry with 3 nodes, a request for page 4
		// or page 0 shows page 1.
		if(node > data._nodeCount || node <= 0)
		{
			node = 1;
		}
		
		// Nodes are stored zero-based, so page 1 reads node 0.
		HelpNode helpNode = data.GetHelpNode(node-1);
		if(helpNode == null)
		{
			Debug.LogError("No node data: " + node);
			return;
		}
		
		_image.SetSpriteDetails("SpriteCollections/Help/" + helpNode._collection, helpNode._image);
		_text.WrapText(Language.Get(helpNode._textID), 550);
		// The page label reads, for example, "2 / 3" for the second of three nodes.
		_page.SetText(node + " / " + data._nodeCount);
		
		_focusedData = data;
		_focusedNode = node;
		
		// Arrows hide at the ends: on page 1 of 3 only the right arrow shows, and on page 3 only
		// the left arrow shows.
		_leftButton.SetVisible(_focusedNode != 1);
		_rightButton.SetVisible(_focusedNode < _focusedData._nodeCount);
	}
	
	public void Destroy()
	{
		_helpButtons.Clear();
		_helpButtons = null;
		_leftButton = null;
		_rightButton = null;
		_image = null;
		_text = null;
		
		// Clearing the singleton before destroying the parent lets GetInstance build a fresh
		// screen on the next visit.
		SINGLE_INSTANCE = null;
		
		MonoBehaviour.Destroy(_parentObject);
	}
	
}
