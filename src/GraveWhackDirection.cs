/*
 * Drives one drag prompt. Initialize caches the arrow sprite, the child Button, a StraightDrag
 * over _targets and every child GMDragTarget. Setup must follow to rotate the arrow, restart the
 * drag and arm input. A press on the button in IDLE moves to DOWN, moves while DOWN feed the drag
 * guide, and the guide's end and fail callbacks switch to DONE or back to IDLE. A release while
 * DONE hides the prompt and raises _OnEndReached; any other release returns to IDLE.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <para>A visual helper that emits an interaction box and arrow sprite that guides
/// the user in dragging. On finish, trigger an event to notify the main microgame 
/// that the proper dragging has been made</para>
/// </summary>
public class GraveWhackDirection : MonoBehaviour
{
	public delegate void GraveWhackDirectionEvent();

	public GraveWhackDirectionEvent _OnEndReached;

	private const string DEFAULT_NAME = "arrow_red";
	private const string DOWN_NAME = "arrow_active";
	private const string DONE_NAME = "arrow";

	public GMDragTarget[] _targets;

	private bool _active;

	private GMSprite _arrowSprite;
	private Button _buttonNode;

	private StraightDrag _dragGuide;
	private List<GMDragTarget> _targetMasterList;

	private GraveWhackDirectionState _state;

	public void Initialize()
	{
		if(_arrowSprite == null)
		{
			_arrowSprite = gameObject.GetComponent<GMSprite>();
		}
		Assertion.AssertNotNull(_arrowSprite, "_arrowSprite");

		if(_buttonNode == null)
		{
			_buttonNode = gameObject.GetComponentInChildren<Button>();
			_buttonNode.InitializeFromPrefab();
			_buttonNode.SetToDefault();
			_buttonNode.SetText(string.Empty);
		}
		Assertion.AssertNotNull(_buttonNode, "_buttonNode");

		if(_dragGuide == null)
		{
			_dragGuide = new StraightDrag(_buttonNode, _targets);
			_dragGuide._OnFinalPointReached = OnEndPoint;
			_dragGuide._OnDragFailed = OnFailed;
		}
		Assertion.AssertNotNull(_dragGuide, "_dragGuide");

		if(_targetMasterList == null)
		{
			_targetMasterList = new List<GMDragTarget>();
			// Inactive children are included, so Setup can reset every target.
			GMDragTarget[] children = gameObject.GetComponentsInChildren<GMDragTarget>(true);
			foreach(GMDragTarget child in children)
			{
				_targetMasterList.Add(child);
			}
		}

		_active = false;
	}

	public void Setup(float rotation)
	{
		SetVisible(true);

		_state = GraveWhackDirectionState.IDLE;
		_arrowSprite.SwitchSprite(DEFAULT_NAME);
		// Rotates about z; 0 keeps the prefab's arrow orientation.
		gameObject.transform.localRotation = Quaternion.AngleAxis(rotation, new Vector3(0,0,1));

		_dragGuide.InitializePoints();
		_dragGuide.Start();
		_buttonNode.UpdateHitBox();
		_active = true;

		//local setup
		foreach(GMDragTarget target in _targetMasterList)
		{
			target.Reset();
		}
	}

	public void SetVisible(bool show)
	{
		gameObject.SetActiveRecursively(show);
	}

	public void SetState(GraveWhackDirectionState state)
	{
		// DONE is final here; only Setup, which assigns _state directly, leaves it.
		if(state == _state || _state == GraveWhackDirectionState.DONE)
		{
			return;
		}

		_state = state;
		switch(_state)
		{
			case GraveWhackDirectionState.IDLE:
				{
					_arrowSprite.SwitchSprite(DEFAULT_NAME);
				} break;

			case GraveWhackDirectionState.DOWN:
				{
					_arrowSprite.SwitchSprite(DOWN_NAME);
				} break;

			case GraveWhackDirectionState.DONE:
				{
					_arrowSprite.SwitchSprite(DONE_NAME);
				} break;
		}
	}
	
	public void OnEndPoint()
	{
		SetState(GraveWhackDirectionState.DONE);
	}

	public void OnFailed()
	{
		SetState(GraveWhackDirectionState.IDLE);
		_dragGuide.Reset();
	}

	public void Close()
	{
		_active = false;
		SetVisible(false);
		_dragGuide.Close();
	}

	public void SetZLayer(float z)
	{
		Vector3 temp = gameObject.transform.localPosition;
		temp.z = z;
		gameObject.transform.localPosition = temp;
	}

	public void SetPosition( Vector3 stationPosition )
	{
		// Keeps the current world depth, so the z layer set earlier survives.
		stationPosition.z = gameObject.transform.position.z;
		gameObject.transform.position = stationPosition;
	}

	public bool MouseDown(float x, float y)
	{
		if(_buttonNode.MouseDown(x, y))
		{
			// A press is taken only from IDLE; otherwise false is returned even if the button was
			// hit.
			if(_state == GraveWhackDirectionState.IDLE)
			{
				SetState(GraveWhackDirectionState.DOWN);
				return true;
			}
		}
		return false;
	}

	public bool MouseUp(float x, float y)
	{
		if(!_active)
		{
			return false;
		}

		_buttonNode.MouseUp(x, y);

		if(_state == GraveWhackDirectionState.DONE)
		{
			// Confirmed once: later releases are ignored until the next Setup.
			_active = false;
			SetVisible(false);
			if(_OnEndReached != null)
			{
				_OnEndReached.Invoke();
			}
			return true;
		}
		
		// A release before the end point drops back to IDLE.
		SetState(GraveWhackDirectionState.IDLE);
		return false;
	}

	public void MouseMove(float x, float y)
	{
		// While held, moves feed the drag guide; otherwise they go to the button, and only while
		// the prompt is active.
		if(_state == GraveWhackDirectionState.DOWN)
		{
			_dragGuide.MouseMove(x, y);
		}
		else if(_active)
		{
			_buttonNode.MouseMove(x, y);
		}
	}
}
