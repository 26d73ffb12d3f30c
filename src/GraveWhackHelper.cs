/*
 * Offers an optional chain of drag prompts over a station while a GMTimer runs.
 * CheckAndGenerateHelper rolls a prompt count from the town's chance table and shows the first
 * GraveWhackDirection prompt. Each confirmed drag plays feedback, then either shows another prompt
 * in a new random direction or hides the prompt and runs the timer out. Initialize must run before
 * the other methods.
 */
using UnityEngine;

public class GraveWhackHelper : InputHandler
{
	private const string HELPER_SPRITE = "arrow_helper";
	private const float HELPER_OFFSET = 0.60f; //distance from center

	private GraveWhackHelperData _data;
	
	private GameObject _gameObject;
	private GraveWhackDirection _dragButton;

	private GMTimer _activeTimer;

	private int _activeHelps;
	private GraveWhackHelperDirection _activeHelpDirection;

	public GraveWhackHelper()
	{
		_activeHelps = 0;
	}

	public void Initialize(int townID)
	{
		if(_gameObject != null)
		{
			// Re-initialising replaces the earlier helper object instead of keeping two.
			Object.Destroy( _gameObject );
		}

		_data = new GraveWhackHelperData();
		_data.Load(townID);

		_gameObject = new GameObject();
		_gameObject.name = "GraveWhackHelper";

		GameObject go = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/GraveWhackHelper"));
		go.transform.parent = _gameObject.transform;

		_dragButton = go.GetComponent<GraveWhackDirection>();
		_dragButton.Initialize();
		_dragButton._OnEndReached = HelpConfirmed;
		_dragButton.SetZLayer( GlobalVariables.BUBBLE_LAYER * -1.0f );
		_dragButton.SetVisible(false);

		_activeTimer = null;
	}

	////////////////////
	
	public void HelpConfirmed()
	{
		AppManager.GetInstance().PlaySFX(HELPER_SPRITE, false);

		if(_activeTimer != null)
		{
			_activeTimer.PlayRayAnimation();
		}

		//check if it has a next
		if(_activeHelps > 0 )
		{
			GraveWhackHelperDirection prevDir = _activeHelpDirection;
			// Redraws until the direction differs from the last one. Integer Random.Range excludes
			// 3, so only enum values 0 to 2 are drawn.
			while(_activeHelpDirection == prevDir)
			{
				_activeHelpDirection = (GraveWhackHelperDirection)Random.Range(0, 3);
			}
			GenerateHelp( _activeHelpDirection );
			_activeHelps--;
			return;
		}
		
		_dragButton.SetVisible(false);
		if(_activeTimer != null)
		{
			// Advancing by the full duration runs the timer out at once.
			_activeTimer.FastForward( _activeTimer._timeDuration );
		}
	}
	
	////////////////////

	public void CheckAndGenerateHelper(Station station, GMTimer timer)
	{
		// Example: a count of 2 shows a prompt now and leaves 1; one confirmation shows the second
		// and leaves 0, and the next ends the chain. A count of 0 still shows one prompt.
		_activeHelps = GetRandomHelpCount();

		if(_activeHelps == -1) //chances of help not valid
		{
			return;
		}

		_activeHelpDirection = (GraveWhackHelperDirection)Random.Range(0, 3);
		_dragButton.SetPosition( station.GetTopSpritePosition() );
		GenerateHelp(_activeHelpDirection);
		_activeTimer = timer;
		_activeHelps--;
	}

	public void CloseHelper()
	{
		// -1 stops HelpConfirmed from generating further prompts.
		_activeHelps = -1;
		_dragButton.Close();
		_activeTimer = null;
	}
	
	////////////////////

	private int GetRandomHelpCount()
	{
		int result = -1;
		int number = Random.Range(0, 100);
		// Every key is checked, and the last one visited whose threshold is at or below the 0 to
		// 99 roll wins; -1 if none. Example: thresholds 0, 50 and 80 for counts 0, 1 and 2 with a
		// roll of 65 give 1 when visited in that order.
		foreach(int helpCount in _data.Chances.Keys)
		{
			if(_data.Chances[helpCount] <= number)
			{
				result = helpCount;
			}
		}
		return result;
	}

	private void GenerateHelp(GraveWhackHelperDirection direction)
	{
		switch(direction)
		{
			case GraveWhackHelperDirection.RIGHT:
			{
				_dragButton.Setup(0);
			} break;
			
			case GraveWhackHelperDirection.UP:
			{
				_dragButton.Setup(90.0f);
			} break;
			
			case GraveWhackHelperDirection.DOWN:
			{
				_dragButton.Setup(270.0f);
			} break;
			
			case GraveWhackHelperDirection.LEFT:
			{			
				_dragButton.Setup(180.0f);
			} break;
		}
	}

	public bool MouseDown(float x, float y)
	{
		return _dragButton.MouseDown(x, y);
	}

	public bool MouseUp(float x, float y)
	{
		_dragButton.MouseUp(x, y);
		// Releases are never reported as consumed, even when they confirm a prompt.
		return false;
	}

	public void MouseMove(float x, float y)
	{
		_dragButton.MouseMove(x, y);
	}
}
