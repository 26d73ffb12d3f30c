/*
 * Drives one brushing gesture in which the player presses an arrow-shaped button and drags it
 * along a path. ARC and CIRCLE types use a circular drag helper, and any other type uses a guided
 * drag through targets. Initialize creates the button and the helper once; StartDrag then shows
 * the stage and resets the helper and targets, after which MouseDown, MouseMove and MouseUp move
 * it through IDLE, DOWN and DONE. Each state sets the arrow frame and the looping brush sound.
 * DONE also fires the bubbles callback and marks the targets done, and the owner learns of
 * completion through _OnEndReached on release.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToothbrushDirection : MonoBehaviour
{
	public delegate void ToothbrushDirectionEvent();
	private const string SPRITECOLLECTION_PATH = "SpriteCollections/microgames/toothbrush";
	private const string DEFAULT_SUFFIX = "-default";
	/// <summary>
	/// Frame names join the type name with a suffix, e.g. CIRCLE gives "circular-default",
	/// "circular-hover" and, once done, "circular".
	/// </summary>
	private const string DOWN_SUFFIX = "-hover";
	private const string DONE_SUFFIX = "";
	/// <summary>
	/// Shared across instances and filled once, by the first instance constructed.
	/// </summary>
	private static Dictionary<ToothbrushDirectionType, string> DIRECTIONTYPE_NAME;
	
	public ToothbrushDirectionType _type;
	public GMDragTarget[] _targets;
	public GMSprite[] _failAreas;
	public GMSprite[] _exeedAreas;
	public GMSprite[] _backtrackAreas;
	public GMDragTarget _circularCenter;
	public GMDragTarget _circularStart;
	public GMDragTarget _circularEnd;
	public ToothbrushDirectionEvent _OnEndReached;
	public ToothbrushDirectionEvent _PlayBubblesParticle;
	public GameObject _bottomLeftBounds;
	public GameObject _bottomRightBounds;
	public GameObject _upperLeftBounds;
	public GameObject _upperRightBounds;
	
	private GMSprite _arrowSprite;
	private Button _buttonNode;
	private GuidedDrag _dragGuide;
	private CircularDrag _dragCircular;
	/// <summary>
	/// Every drag target under this object, including inactive ones, gathered once so that all of
	/// them can be reset or marked done together.
	/// </summary>
	private List<GMDragTarget> _targetMasterList;

	private ToothbrushDirectionState _state;
	
	// Constructor
	public ToothbrushDirection()
	{
		if(DIRECTIONTYPE_NAME == null)
		{
			DIRECTIONTYPE_NAME = new Dictionary<ToothbrushDirectionType, string>();
			DIRECTIONTYPE_NAME.Add(ToothbrushDirectionType.ARC,"arc");
			DIRECTIONTYPE_NAME.Add(ToothbrushDirectionType.CIRCLE,"circular");
			DIRECTIONTYPE_NAME.Add(ToothbrushDirectionType.ZIGZAG,"ragged");
		}			
	}
	
	// Initialize
	public void Initialize()
	{
		// If we don't have an arrow reference, initialize stuff
		if (_arrowSprite == null)
		{
			// Each reference is looked up or created only while it is null, so Initialize can run
			// again without rebuilding the button or the drag helpers.
			_arrowSprite = gameObject.GetComponent<GMSprite>();
		}
		Assertion.AssertNotNull(_arrowSprite, "_arrowSprite");
		
		// If we don't have the stage with the button set up, do it
		if (_buttonNode == null)
		{
			_buttonNode = gameObject.GetComponentInChildren<Button>();
			_buttonNode.InitializeFromPrefab();
			_buttonNode.SetToDefault();
			_buttonNode.SetText(string.Empty);
		}
		
		// Sanity check
		Assertion.AssertNotNull(_buttonNode, "_buttonNode");
		
		// Initialize the drag helpers, just once though!
		if ( _type == ToothbrushDirectionType.ARC )
		{
			if (_dragCircular == null)
			{
				// ARC builds the helper from four bound corners, which StartDrag later orients
				// with the flip flags; CIRCLE uses the fail, exceed and backtrack areas instead.
				_dragCircular = new CircularDrag(_buttonNode, _circularCenter, _circularStart, _circularEnd,
								 _upperLeftBounds, _bottomLeftBounds, _bottomRightBounds, _upperRightBounds);
				// The helper callbacks route success to DONE and failure back to IDLE with a
				// reset.
				_dragCircular._OnFinalPointReached = OnEndPoint;
				_dragCircular._OnDragFailed = OnFailed;
			}
			
			Assertion.AssertNotNull(_dragCircular, "_dragGuide");
		}
		else if(_type == ToothbrushDirectionType.CIRCLE)
		{
			if(_dragCircular == null)
			{
				_dragCircular = new CircularDrag(_buttonNode, _failAreas, _exeedAreas, _backtrackAreas, 
					_circularCenter, _circularStart, _circularEnd);
				_dragCircular._OnFinalPointReached = OnEndPoint;
				_dragCircular._OnDragFailed = OnFailed;
			}
			
			Assertion.AssertNotNull(_dragCircular, "_dragGuide");
		}
		else
		{
			if (_dragGuide == null)
			{
				_dragGuide = new GuidedDrag(_buttonNode, _targets);
				_dragGuide._OnFinalPointReached = OnEndPoint;
				_dragGuide._OnDragFailed = OnFailed;
			}
			
			Assertion.AssertNotNull(_dragGuide, "_dragGuide");
		}
		
		if (_targetMasterList == null)
		{
			_targetMasterList = new List<GMDragTarget>();
			foreach ( GMDragTarget target in gameObject.GetComponentsInChildren<GMDragTarget>(true) )
			{
				_targetMasterList.Add(target);
			}
		}
	}
	
	public void StartDrag(bool xFlip, bool yFlip)
	{
		SetVisible(true);
		
		// Set directly rather than through SetState, because SetState refuses to leave DONE; this
		// is how a finished stage becomes usable again.
		_state = ToothbrushDirectionState.IDLE;
		
		// Set the graphics
		_arrowSprite.SetSpriteDetails(SPRITECOLLECTION_PATH, DIRECTIONTYPE_NAME[_type]+DEFAULT_SUFFIX);
		
		// Flip the arrow
		gameObject.transform.localScale = new Vector3((xFlip ? -1f : 1f), (yFlip ? -1f : 1f), 1f);
		
		// Initialize following points from the root node
		if ( _type == ToothbrushDirectionType.ARC )
		{
			_dragCircular.InitializePoints();
			
			// Initial direction determined by the flip flags
			_dragCircular.SetBoundValues(xFlip, yFlip);
			
			_dragCircular.Start();
		}
		else if ( _type == ToothbrushDirectionType.CIRCLE )
		{
			_dragCircular.InitializePoints();
			
			_dragCircular.Start();
		}
		else
		{
			_dragGuide.InitializePoints();
			
			_dragGuide.Start();
		}
		
		// Reset targets!!
		foreach (GMDragTarget t in _targetMasterList)
		{
			// Targets are reset after the helper starts, which clears any done marks left from the
			// previous drag.
			t.Reset();
		}
	}
	
	// Set the visibility of this stage
	public void SetVisible(bool show)
	{
		gameObject.SetActiveRecursively(show);
	}
	
	// Change what stage we are at
	public void SetState(ToothbrushDirectionState state)
	{
		// A repeat of the current state is ignored, and once DONE nothing changes until StartDrag
		// resets _state, so the done sound and bubbles fire once per drag.
		if ( (state == _state) || (_state == ToothbrushDirectionState.DONE) )
			return;
		
		_state = state;
		
		// Set the graphics appropriately
		switch(_state)
		{
		case ToothbrushDirectionState.IDLE:
			
			_arrowSprite.SetSpriteDetails(SPRITECOLLECTION_PATH, DIRECTIONTYPE_NAME[_type]+DEFAULT_SUFFIX);
			
			// Stops the loop started on DOWN when the player lets go or the drag fails.
			AppManager.GetInstance().StopSFX("microgames/station_tooth_brush");
			
			break;
			
		case ToothbrushDirectionState.DOWN:
			
			_arrowSprite.SetSpriteDetails(SPRITECOLLECTION_PATH, DIRECTIONTYPE_NAME[_type]+DOWN_SUFFIX);
			
			AppManager.GetInstance().PlaySFX("microgames/station_tooth_brush", true);
			
			break;
			
		case ToothbrushDirectionState.DONE:
			
			_arrowSprite.SetSpriteDetails(SPRITECOLLECTION_PATH, DIRECTIONTYPE_NAME[_type]+DONE_SUFFIX);
			
			AppManager.GetInstance().StopSFX("microgames/station_tooth_brush");
			
			_PlayBubblesParticle();

			// Every collected target is marked done, hidden ones included.
			foreach (GMDragTarget t in _targetMasterList)
			{
				t.SetDone();
			}
			
			break;
		}
	}
	
	// Movement reaches end
	public void OnEndPoint()
	{
		SetState(ToothbrushDirectionState.DONE);
	}
	
	// If somewhere along the way the drags fail
	public void OnFailed()
	{
		// If the stage is already DONE, this state change is ignored, but the drag helper is still
		// reset.
		SetState(ToothbrushDirectionState.IDLE);
		
		if(_type == ToothbrushDirectionType.ARC || _type == ToothbrushDirectionType.CIRCLE)
		{
			_dragCircular.Reset();
		}
		else
		{
			_dragGuide.Reset();
		}
	}
	
	// Check if mouse down
	public bool MouseDown(float x, float y)
	{
		// The button always receives the press because it is the left operand; the drag only
		// begins if the stage is IDLE.
		if ((_buttonNode.MouseDown(x, y) == true) && (_state == ToothbrushDirectionState.IDLE))
		{
			SetState(ToothbrushDirectionState.DOWN);
			return true;
		}
		return false;
	}
	
	// Check if mouse up
	public bool MouseUp(float x, float y)
	{
		// The button is given the release in every case, before the state is checked.
		_buttonNode.MouseUp(x, y);
		
		if (_state == ToothbrushDirectionState.DONE)
		{
			// Completion is reported on release rather than when the end point is reached: the
			// stage hides, and then the owner's callback runs.
			SetVisible(false);
			
			if (_OnEndReached != null)
				_OnEndReached();
			
			return true;
		}
		else
		{
			if (_type == ToothbrushDirectionType.ARC || _type == ToothbrushDirectionType.CIRCLE)
			{
				// A circular drag released exactly on its final point counts as finished, and is
				// marked done, even if OnEndPoint never fired.
				if (_dragCircular.CheckNodeFinalPos() == true)
				{
					SetState(ToothbrushDirectionState.DONE);
					SetVisible(false);
					
					if (_OnEndReached != null)
						_OnEndReached();
					
					return true;
				}
			}
		}
		
		// Any other release returns the stage to IDLE and stops the sound; if the stage is already
		// IDLE, SetState does nothing.
		SetState(ToothbrushDirectionState.IDLE);
		return false;
	}
	
	// Check if mouse move
	public void MouseMove(float x, float y)
	{
		// Only a pressed stage forwards moves to the drag helper; otherwise just the button
		// receives the move.
		if (_state == ToothbrushDirectionState.DOWN)
		{
			if ( _type == ToothbrushDirectionType.ARC || _type == ToothbrushDirectionType.CIRCLE)
			{
				_dragCircular.MouseMove(x, y);
			}
			else
			{
				_dragGuide.MouseMove(x, y);
			}
		}
		else
		{
			_buttonNode.MouseMove(x, y);
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		// When the object is selected in the editor, draws the bounds rectangle corner to corner,
		// but only if all four corners are assigned.
		if (_bottomLeftBounds == null ||
		    _bottomRightBounds == null ||
			_upperLeftBounds == null ||
			_upperRightBounds == null) return;
		
		Gizmos.DrawLine(_bottomLeftBounds.transform.position, _bottomRightBounds.transform.position);
		Gizmos.DrawLine(_bottomRightBounds.transform.position, _upperRightBounds.transform.position);
		Gizmos.DrawLine(_upperRightBounds.transform.position, _upperLeftBounds.transform.position);
		Gizmos.DrawLine(_upperLeftBounds.transform.position, _bottomLeftBounds.transform.position);
	}
}
