/*
 * Clickable panel that shows the active profile's name. Clicking its background swaps it for the
 * profile selection window and brings up the black fade. Showing the panel runs the tween and
 * removes the fade. IsPresent turns true only after the tween calls Shown.
 */
using UnityEngine;

public class ProfilePanel : Window 
{
	GMSprite _bgsprite;
	
	// Use this for initialization
	public ProfilePanel()
	{
		SetupWindow("ProfilePanel");

		_bgsprite = _gameObject.GetComponent<GMSprite>();
		_bgsprite.SetHitBox();
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromAbove(0.5f);
		tween._time = 0.5f;
		tween._windowShowEvent = Shown;
		
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.PROFILE_PANEL;
		 
	}
	
	public override void AssignButtonFunctions()
    {

    }
	
	public override void Show()
	{
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;

        string profileName = PlayerDataManager.GetInstance().GetActiveProfile()._name;
        // Both the default profile name and the localized placeholder name are shown as an empty
        // name.
        if (profileName == GlobalVariables.DEFAULT_PROFILE || profileName == Language.Get("PLAYER_NAME"))
        {
            profileName = string.Empty;
        }
        _texts["text_player"].SetTextScaled(profileName);
        UIManager.GetInstance().HideBlackFade();
    }
	
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
    
    public void Shown()
    {
        _state = WindowState.NORMAL;
    }
    
    public bool IsPresent()
    {
        return _state == WindowState.NORMAL;
    }
    
    /// <summary>
    /// Hit-tests the whole background sprite set up in the constructor and returns true when the
    /// click is used.
    /// </summary>
    public bool MouseDown( float x, float y )
    {
        if( _bgsprite.HitTest(x,y) )
        {
            UIManager.GetInstance().HideThenShow(UI_Type.PROFILE_PANEL, UI_Type.SELECT_PROFILE);
            UIManager.GetInstance().ShowBlackFade();
            return true;
        }
        return false;
    }
	
	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}
