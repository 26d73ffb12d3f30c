using UnityEngine;
using System.Collections.Generic;

public class GMTween : MonoBehaviour
{
	public iTweenEvent 	_tweenEvent = null;
	public Vector3 		_startPosition;
	public float 		_time = 0.5f;
	public float		_showStartY = 0f;
	public float 		_origY = 0f;
	
	// Callbacks needed because of iTween
	public WindowShowEvent _windowShowEvent = null; //Specific to windows with proper show/hide. Usually dialog boxes.
	public WindowHideEvent _windowHideEvent = null;
	
	public delegate void WindowShowEvent();
	public delegate void WindowHideEvent();
	
	private bool 		_showFlag = false;
	private bool 		_shown = false;
	
	private UI_Type _nextUiType = UI_Type.NULL_UI;
	public UI_Type nextUiType
	{
		get{return _nextUiType;}
		set{_nextUiType = value;}
	}
	
	// Objects that are kept hidden when shown
	private List<GameObject> _keptHiddenList = new List<GameObject>();
	
	void Awake()
	{
		if(_tweenEvent == null)
		{
			_tweenEvent = this.gameObject.GetComponent<iTweenEvent>();
		}
		_startPosition = this.gameObject.transform.localPosition;
		// The resting y is kept as the show target, since SetupFromAbove and SetupFromBelow move
		// _startPosition.
		_origY = _startPosition.y;
	}
	
	// Use this for initialization
	void Start()
	{
		if(_tweenEvent == null)
		{
			_tweenEvent = this.gameObject.GetComponent<iTweenEvent>();
		}
	}
	
	// Modding the start positions for different starts
	public void SetupFromAbove(float offset = 1f)
	{
		// The shown object drops in from the offset and returns there when hidden.
		_showStartY = _startPosition.y+offset;
		_startPosition.y = _showStartY;
		this.gameObject.transform.localPosition = _startPosition;
	}
	
	public void SetupFromBelow(float offset = 1f)
	{
		_showStartY = _startPosition.y-offset;
		_startPosition.y = _showStartY;
		this.gameObject.transform.localPosition = _startPosition;
	}
	
	public void SetLayer(float z)
	{
		// z is negated to match the positive layer values in GlobalVariables.
		Debug.Log(this.gameObject.name + "  SetLayer: " + z);
		Vector3 pos = this.gameObject.transform.localPosition;
		_startPosition.z = -1f*z;
		pos.z = _startPosition.z;
		this.gameObject.transform.localPosition = pos;
	}
	
	public void Show()
	{
		_tweenEvent.delay = 0f;
		_tweenEvent.type = iTweenEvent.TweenType.MoveTo;
		// Hide does not set "time", so it uses whatever value Show last set.
		_tweenEvent.Values["time"] = _time;
		_tweenEvent.Values["y"] = _origY;
		// iTween calls OnShow on this object by name, so the method name must match.
		_tweenEvent.Values["oncomplete"] = "OnShow";
		_tweenEvent.Values["oncompletetarget"] = this.gameObject;
		
		// Activating the object turns on every child, so the kept hidden objects are switched off
		// again just after.
		this.gameObject.SetActiveRecursively(true);
		
		foreach(GameObject go in _keptHiddenList)
		{
			go.SetActiveRecursively (false);
		}
		
		_tweenEvent.Play();
		// The flag marks a show in progress until OnShow or Hide, which OnHide checks before
		// deactivating.
		_showFlag = true;
	}
	
	public void OnShow()
	{
		if(_windowShowEvent != null)
		{
			_windowShowEvent();
		}
		_showFlag = false;
		_shown = true;
	}
	
	public void Hide()
	{
		_tweenEvent.delay = 0f;
		_tweenEvent.type = iTweenEvent.TweenType.MoveTo;
		
		_tweenEvent.Values["y"] = _showStartY;
		_tweenEvent.Values["oncomplete"] = "OnHide";
		_tweenEvent.Values["oncompletetarget"] = this.gameObject;
		
		_tweenEvent.Play();
		
		// A show still running is replaced by this hide, so its OnShow never comes.
		_showFlag = false;
		_shown = false;
	}
	
	public void OnHide()
	{
		// Check for the next ui layer
		if(_nextUiType != UI_Type.NULL_UI)
		{
			// The next window is shown before the hide event, and is cleared so it opens only
			// once.
			UIManager.GetInstance().Show(_nextUiType);
		}
		_nextUiType = UI_Type.NULL_UI;
		
		if(_windowHideEvent != null)
		{
			_windowHideEvent();
		}
		
		// Only deactivate when no Show has started in the meantime
		// (eg. from _windowHideEvent), to avoid a race between OnHide and OnShow
		if(!_showFlag)
		{
			this.gameObject.SetActiveRecursively(false);
		}
		else
		{
			Debug.Log("Race condition caught!");	
		}
	}
	
	public void KeepHidden(GMSpriteObject spriteObj)
	{
		KeepHidden(spriteObj.gameObject);
	}
	
	public void KeepHidden(GMSprite sprite)
	{
		KeepHidden(sprite.gameObject);
	}
	
	public void KeepHidden(GMText text)
	{
		KeepHidden(text.gameObject);
	}
	
	public void KeepHidden(GameObject obj)
	{
		// Duplicates are ignored.
		if(!_keptHiddenList.Contains(obj))
		{
			_keptHiddenList.Add (obj);
		}
	}
	
	public bool IsShown()
	{
		return _shown;
	}
	
	public void ClearHideList()
	{
		_keptHiddenList.Clear();
	}
}
