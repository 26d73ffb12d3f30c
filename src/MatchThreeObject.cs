/*
 * Represents one board cell's sprite: it holds the cell's type, its fixed grid slot and a virtual
 * slot used when testing swaps. Swaps, drops and refills play as translations toward its own
 * original position or a neighbour's, advanced each frame in Update. The grid library moves types
 * between cells that never change slot, using SetType, Replace, Refill and Empty.
 * InitializeSplatterEffect must run before SetType, SetAsSolved or UpdateSplatEffect, because all
 * three use the splat effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class MatchThreeObject : GMSpriteObject {
	
	/// <summary>
	/// Cell pitch in screen units; it also sets how high a full refill starts.
	/// </summary>
	public const float GRID_SIZE = 75.0f;
	private const float FALL_SPEED = 1000;
	private const float REFILL_SPEED = 400;	
	private const float SWAP_SPEED = 270;
	private const float SWAPBACK_SPEED = 400;
	private const float REPLACE_SPEED = 400;
	private const float HIDDEN_ZPOS = 5f;
	
	public const string SPRITE_COLLECTIONPATH = "SpriteCollections/MatchThree/match_three_hud";
	private const string SPRITE_SOLVED = "explode";
	
	public delegate void MatchThreeObjectEvent(MatchThreeObject obj);
	public MatchThreeObjectEvent _onMouseDown;
	public MatchThreeObjectEvent _onMouseUp;
	public MatchThreeObjectEvent _onMouseMove;
	
	/// <summary>
	/// Original row and column, public so they can be set on the object. The virtual ones follow
	/// them except during a test swap.
	/// </summary>
	public int _row;
	public int _col;
	private int _virtualRow;
	private int _virtualCol;
	
	private MatchThreeObjType _type;
	private Vector2 _originalPosition;
	private bool _refilling;
	private bool _waitingToFall;
	/// <summary>
	/// Screen y above which a refilling sprite is parked hidden: the slot's own y plus row times
	/// pitch. If rows sit GRID_SIZE*SCALE_Y apart with row 1 at the top, every cell in a column
	/// gets the same height, one pitch above row 1.
	/// </summary>
	private float _topYPos;
	private SpriterAnimatedSprite _splatEffect;
	private static Dictionary<MatchThreeObjType, string> SPRITE_ASSETNAMES;
	
	/// <summary>
	/// Fills the shared type-to-sprite map on the first instance; NONE maps to an empty name.
	/// </summary>
	public MatchThreeObject() { 
		if( SPRITE_ASSETNAMES == null ) {
			SPRITE_ASSETNAMES = new Dictionary<MatchThreeObjType, string>();
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.NONE, String.Empty);
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.BOMB, "obj-cannonball");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.CHAIR, "obj-chair");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.COFFIN, "obj-coffin");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.FREEZER, "obj-freezer");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.PIANO, "obj-grandpiano");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.HAMMER, "obj-hammer");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.TABLE, "obj-table");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.TV, "obj-tv");
			SPRITE_ASSETNAMES.Add(MatchThreeObjType.ZOMBIE, "obj-zombiehead");
		}
	}
	
	public MatchThreeObjType Type {
		get {
			return _type;
		}
	}
	
	public Vector2 OriginalPosition {
		get {
			return _originalPosition;
		}
	}
	
	public int OriginalRow {
		get {
			return _row;
		}
	}
	
	public int OriginalColumn {
		get {
			return _col;
		}
	}
	
	public int VirtualRow {
		get {
			return _virtualRow;
		}
	}
	
	public int VirtualColumn {
		get {
			return _virtualCol;
		}
	}
	
	public void Awake() {
 
		_originalPosition = ScreenUtils.WorldToScreen(gameObject.transform.position);
		_virtualRow = _row;
		_virtualCol = _col;
		base.Awake();
		_topYPos = _originalPosition.y + (_row * GRID_SIZE * GlobalVariables.SCALE_Y);
	}
	
	public void InitializeSplatterEffect() {
 
		_splatEffect = new SpriterAnimatedSprite("match3");
		_splatEffect._gameObject.transform.parent = gameObject.transform;
		_splatEffect._gameObject.transform.localPosition = Vector3.zero;
	}
	
	public void UpdateSplatEffect() {
		_splatEffect.Update();
	}
	
	/// <summary>
	/// A press held longer than 0.5 s fires _onPress once.
	/// </summary>
	private void Update() {
		
		if(_pressed && !_pressCalled)
		{
			pressTime += Time.deltaTime;
			if(_onPress != null && pressTime > 0.5f)
			{
				_onPress(this);
				_pressCalled = true;
			}	
		}
		
		switch(_state) {
			case SpriteObjectState.TRANSLATING:
				Vector2 difference = _targetPosition - _sourcePosition;
				// Duration is distance divided by speed, and progress advances by frame time
				// divided by that duration; for example, 150 units at 300 per second takes 0.5 s.
				float transDuration = difference.magnitude / translationSpeed;
				
				_interp += Time.deltaTime / transDuration;
				
				if( _interp < 1.0f ) { 
					float yPos = _sourcePosition.y + (difference.y * _interp);
					// While refilling above _topYPos, the sprite is parked once at that height on
					// the hidden layer. It is restored to layer 0 when the tween comes below that
					// height.
					if( _refilling && yPos > _topYPos ) {
						if( !_waitingToFall ) {
    
							_sprite.SetPosition(_sourcePosition.x + (difference.x * _interp), _topYPos);
							_sprite.SetZLayer(HIDDEN_ZPOS);
							_waitingToFall = true;
						}
					} else {
						if( _waitingToFall ) {
							_sprite.SetZLayer(0f);
							_waitingToFall = false;
						} 
						_sprite.SetPosition(_sourcePosition.x + (difference.x * _interp), yPos);
					}
				} else {
					// On arrival the sprite snaps exactly to the target, its hit box is refreshed
					// and _onIdle fires.
					_refilling = false;
    
					_sprite.SetZLayer(0f);
					_sprite.SetPosition(_targetPosition);
					_sprite.UpdateHitBox();
					_state = SpriteObjectState.IDLE;
					if( _onIdle != null ) {
						_onIdle(this);
					}
				}

			break;
		}
	}
	
	/// <summary>
	/// NONE is logged but still applied.
	/// </summary>
	public void SetType(MatchThreeObjType type) {  
		if( type == MatchThreeObjType.NONE ) {
			Debug.LogError("Set to none");
		}
		_type = type; 
		_sprite.SwitchSprite(SPRITE_ASSETNAMES[type]); 
		_sprite.SetVisible(true);
		_sprite.SetHitBox();
		_splatEffect.SetVisible(false);
	}
	
	public int GetOtherRowOrColumn(MatchThreeAlignment alignment) {
		switch(alignment) {
			case MatchThreeAlignment.VERTICAL:
				return VirtualRow;
			case MatchThreeAlignment.HORIZONTAL:
				return VirtualColumn;
		}
		return -1;
	}
	
	public int GetRootRowOrColumn(MatchThreeAlignment alignment) {
		switch(alignment) {
			case MatchThreeAlignment.VERTICAL:
				return VirtualColumn;
			case MatchThreeAlignment.HORIZONTAL:
				return VirtualRow;
		}
		return -1;
	}
	
	/// <summary>
	/// True only for orthogonal neighbours: (2,3)-(2,4) is valid, (2,3)-(3,4) fails the last test
	/// and (2,3)-(2,5) fails the distance test.
	/// </summary>
	public bool SwapValid(MatchThreeObject obj) {
 
		if( OriginalRow == obj.OriginalRow && OriginalColumn == obj.OriginalColumn ) {
			return false;
		}
		if( Mathf.Abs(OriginalRow - obj.OriginalRow) > 1 || Mathf.Abs(OriginalColumn - obj.OriginalColumn) > 1 ) {
			return false;
		}
		if( OriginalRow == obj.OriginalRow || OriginalColumn == obj.OriginalColumn ) {
			return true;
		}
		return false;
	}
	
	public void SnapBack() {
		ResetVirtualCoordinates();		
		_state = SpriteObjectState.IDLE;
		SetPosition(_originalPosition.x, _originalPosition.y);
	}
	
	public void ResetVirtualCoordinates() {
		_virtualRow = _row;
		_virtualCol = _col;
	}
	
	/// <summary>
	/// Only points this object at obj's slot; both objects must be swapped for a full virtual swap.
	/// </summary>
	public void VirtualSwap(MatchThreeObject obj) { 
		_virtualRow = obj.OriginalRow;
		_virtualCol = obj.OriginalColumn;
	}
	
	/// <summary>
	/// Returns false when the type is already NONE, so callers count each cleared cell once.
	/// </summary>
	public bool SetAsSolved() {
		if( _type == MatchThreeObjType.NONE ) {
			Debug.Log("Setting as solved but Type is null " + _row + ", " + _col);
			return false;
		} else {
			_type = MatchThreeObjType.NONE;
			_sprite.SetVisible(false);
			_splatEffect.SetVisible(true);		
			_splatEffect.ForcePlay("match", false);
			return true;
		}
	}
	
	public void Refill(MatchThreeObjType newType) {
 
		ResetVirtualCoordinates();		
		SetType(newType);
		StartFallAnimation(false);
	}
	
	/// <summary>
	/// Takes m3Object's type, jumps to its screen position and tweens back to this slot, showing
	/// the block falling.
	/// </summary>
	public void Replace(MatchThreeObject m3Object ) {
		ResetVirtualCoordinates();
		SetType(m3Object.Type);
		_state = SpriteObjectState.IDLE;
		SetPosition(m3Object.OriginalPosition.x, m3Object.OriginalPosition.y);
		translationSpeed = REPLACE_SPEED;
		TweenToOriginalPos();
	}
	
	/// <summary>
	/// Clears only the type and leaves the sprite untouched.
	/// </summary>
	public void Empty() {
		_type = MatchThreeObjType.NONE;
	}
	
	public void StartFallAnimation(bool fullRefill) {
		translationSpeed = fullRefill ? FALL_SPEED : REFILL_SPEED;
		SetPositionAbove(fullRefill);
		TweenToOriginalPos();		
		ResetVirtualCoordinates();
		_refilling = true;
	}
	
	public void SwapTo(MatchThreeObject item) {
 
		translationSpeed = SWAP_SPEED;
		Translate(item.OriginalPosition);
	}
	
	public void SwapBack() {
 
		translationSpeed = SWAPBACK_SPEED;
		TweenToOriginalPos();
		ResetVirtualCoordinates();
	}
	
	/// <summary>
	/// A full refill starts 450 plus column times pitch above the slot, so columns arrive
	/// staggered: column 2 starts 600 higher. Otherwise the start is 225 higher.
	/// </summary>
	private void SetPositionAbove(bool fullRefill) { 
		float yPos;
		if(fullRefill) {
			yPos = _originalPosition.y + 450f + (OriginalColumn * GRID_SIZE);
		} else {
			yPos = _originalPosition.y + 225f;
		}
		if( yPos > _topYPos ) {
			_sprite.SetZLayer(HIDDEN_ZPOS);
		}
		SetPosition(_originalPosition.x, yPos);
	}
	
	private void TweenToOriginalPos() {
 
		Translate(_originalPosition);
	}
}
