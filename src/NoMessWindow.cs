/*
 * Pops up a no-mess bonus notice from below. Show fills in the amount and starts the tween. Only
 * when the tween reports it is shown does Shown play the cash particles and sound and add that
 * same constant to the score.
 */
using UnityEngine;

public class NoMessWindow : Window 
{
	GMParticles _money;

    // Use this for initialization
    public NoMessWindow()
    {
        SetupWindow("NoMessWindow");

        GMTween tween = _gameObject.GetComponent<GMTween>();
        tween.SetupFromBelow(0.5f);
        tween._windowShowEvent = Shown;

        _state = WindowState.HIDDEN;
        _uiType = UI_Type.TOWN_NAME;

        _gameObject.SetActiveRecursively(false);
    }

    public override void AssignButtonFunctions()
    {
    }

    public override void Show()
    {
        // A repeat call while entering or already up is ignored, so the tween is not restarted.
        if (_state == WindowState.ENTERING || _state == WindowState.NORMAL)
        {
            return;
        }
        if (_gameObject == null)
        {
            return;
        }

        _gameObject.GetComponent<GMTween>().Show();
        _state = WindowState.ENTERING;

		// The particle effect is created once and parented to the window so it moves with it.
		if( _money == null )
		{
			_money = new GMParticles("station2");
			_money._gameObject.transform.parent = _gameObject.transform;	
		}

        // With a constant of 1500 and a comma group separator this gives "$1,500", which replaces
        // "(x)" in the localized message.
        string bonusInc = GMDataManager.GetInstance().GetGameConstant("no_mess_bonus").ToString("$#,0");
        string message = Language.Get("NO_MESS");
        message = message.Replace("(x)", bonusInc);

        _texts["text"].SetText(message);
    }

    public void Shown()
    {
		Vector3 pos = _texts["text"].gameObject.transform.position;
		// Places the particles 100 units nearer on z than the text's world position.
		pos.z -= 100;
		_money._gameObject.transform.position = pos;
		_money.Play();

		AppManager.GetInstance().PlaySFX("collectcash", false);
        LevelManager.GetInstance().AddScore(GMDataManager.GetInstance().GetGameConstant("no_mess_bonus"), true);
    }
	
	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}
