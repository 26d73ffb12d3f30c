/*
 * Shows an unlock card for a new zombie or a VIP and keeps the game paused while it is up. Setup
 * or SetupVIP fills in the title and body, starts the tween and calls GlobalPause. The tween's
 * show callback pushes an exclusive input layer. After OK hides the window, the hide callback
 * resumes the game. ClickedOk marks the id stored in _numZombieID as seen.
 */
using UnityEngine;

public class NewZombieWindow : Window 
{
    private int _numZombieID = 1;
	// Use this for initialization
	public NewZombieWindow()
	{
		SetupWindow("NewZombieWindow");
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
        tween.SetupFromAbove(1.8f);
		tween._windowShowEvent = Shown;
        tween._windowHideEvent = Hidden;
		
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.NEW_ZOMBIE;
		AssignButtonFunctions();
		
		_gameObject.SetActiveRecursively( false );
	}

    public void Setup(int zombieID)
    {
        _numZombieID = zombieID;
        // For zombieID 3 the tags are "DESCTITLE_ZOMBIE3" and "DESC_ZOMBIE3", and below the card
        // sprite name becomes "z3".
        string titleTag = "DESCTITLE_ZOMBIE" + _numZombieID;
        string descTag = "DESC_ZOMBIE" + _numZombieID;

        _texts["text_title"].SetText(Language.Get(titleTag));
        _texts["text_description"].WrapText(Language.Get(descTag), 350);

        Show();

        //if first zombie show first card
        if (_numZombieID != 1)
        {
            _sprites["zombie_2"].SetVisible(false);
            _sprites["zombie_3"].SetVisible(false);
            _sprites["zombie_4"].SetVisible(false);

            int cardID = _sprites["zombie_1"].GetSpriteIdByName("z" + _numZombieID);
            _sprites["zombie_1"].SwitchCollectionAndSprite(_sprites["zombie_1"].collection, cardID);

            //make the card render on top of the rays
            Vector3 pos = _sprites["rays"].GetGameObject().transform.localPosition;
            pos.z -= 0.2f;
            _sprites["zombie_1"].GetGameObject().transform.localPosition = pos;
        }

        // Paired with GlobalResume in Hidden, so the game stays paused until the window has
        // finished hiding.
        Singleton.GetInstance().GlobalPause();

        // trigger achievements
        AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_ZOMBIES_UNLOCKED, zombieID);
    }
    /// <summary>
    /// Uses the same single-card layout as a zombie other than the first. The title is fixed, the
    /// description comes from the vipName language key, and vipImage is the sprite name. No
    /// achievement is triggered and _numZombieID is not changed.
    /// </summary>
    public void SetupVIP(string vipName, string vipImage)
    {        
        _texts["text_title"].SetText(Language.Get("VIP_INTRO_TITLE"));
        _texts["text_description"].WrapText(Language.Get(vipName), 350);

        Show();

        _sprites["zombie_2"].SetVisible(false);
        _sprites["zombie_3"].SetVisible(false);
        _sprites["zombie_4"].SetVisible(false);

        int cardID = _sprites["zombie_1"].GetSpriteIdByName(vipImage);
        _sprites["zombie_1"].SwitchCollectionAndSprite(_sprites["zombie_1"].collection, cardID);

        //make the card render on top of the rays
        Vector3 pos = _sprites["rays"].GetGameObject().transform.localPosition;
        pos.z -= 0.2f;
        _sprites["zombie_1"].GetGameObject().transform.localPosition = pos;

        Singleton.GetInstance().GlobalPause();
    }


    public override void AssignButtonFunctions() 
    {
		_buttons["button_ok"]._buttonPressedEvent = ClickedOk;
    }
    
    public void ClickedOk()
    {
        Hide();
		// Pops the layer that Shown pushed, so input returns to the layers below.
		InputManager.GetInstance().PopLayer( eInputLayers.NEW_ZOMBIES_LAYER );
        PlayerDataManager.GetInstance().GetActiveProfile().SetNewZombieAsSeen(_numZombieID);
    }
	
	public void Shown()
	{
        InputManager.GetInstance().PushLayer( eInputLayers.NEW_ZOMBIES_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY );
        
        // Resets every button to its normal look so that none shows a pressed or hover state when
        // the window appears.
        foreach( string key in _buttons.Keys )
        {
            _buttons[key].SetState(ButtonState.NORMAL);
        }
		
		RefreshButtonHitboxes();
    }

    public void Hidden()
    {
        _state = WindowState.HIDDEN;
        Singleton.GetInstance().GlobalResume();
    }

	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}
