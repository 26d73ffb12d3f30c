/*
 * Builds a horizontal tooltip from a row of tile sprites with an arrow sprite on one end and an
 * edge sprite on the other. Initialize must run first: it gives each sprite a hit box and converts
 * the tile and arrow pixel sizes to world units, which every layout step uses. SetText resizes the
 * row to the text width through SetTileSize, and SetEdges then places the arrow and edge at the
 * row's ends, mirrored when _reversed is set. SetPosition offsets the object so the given point
 * lies one arrow width beyond the arrow's position.
 */
using UnityEngine;

/// <summary>
/// Dynamic size tooltip that is meant to be used for various purposes.
/// Each background element should have a dimension of 20x20 standard tiles
/// with no curves. Eg.
/// 
/// <- arrow_sprite><middle_sprite[0]><middle_sprite[1]>...<middle_sprite[size]><edge_sprite>
/// 
/// Size is limited to the number of tile sprites.
/// </summary>
public class GMTooltip : MonoBehaviour
{
	public GMSprite _arrowSprite = null;
	public GMSprite _edgeSprite = null;
	public GMSprite[] _tileSprites = null;
	
	public GMText _text = null;
	
	public bool _reversed = false;
	
	protected float _arrowWidth = 0;
	protected float _spriteHeight = 0;
	protected float _spriteWidth = 0;
	protected float _halfSpriteWidth = 0;
	protected float _startingPos = 0;
	protected int _size = 0;
	
	public void Initialize()
	{
		_arrowSprite.SetHitBox();
		_edgeSprite.SetHitBox();
		
		foreach(GMSprite spr in _tileSprites)
		{
			spr.SetHitBox();
		}
		
		_arrowWidth = ScreenUtils.ScreenDistanceToWorld(_arrowSprite._pixelSize.x);
		_spriteHeight = ScreenUtils.ScreenDistanceToWorld(_tileSprites[0]._pixelSize.y);
		// Tiles are spaced one pixel less than their pixel width.
		_spriteWidth = ScreenUtils.ScreenDistanceToWorld(_tileSprites[0]._pixelSize.x - 1f);
		_halfSpriteWidth = _spriteWidth/2f;
	}
	
	public virtual void SetText(string text)
	{
		_text.SetText(text);
		ScaleBGToTextSize();
	}
	
	public void SetReversed(bool reversed)
	{
		_reversed = reversed;
		SetEdges();
	}
	
	public void SetVisible(bool shown)
	{
		this.gameObject.SetActiveRecursively(shown);
		if(shown)
		{
			// Activating the object turns on every tile, so the ones beyond the current size are
			// hidden again.
			for(int i = _size; i < _tileSprites.Length; ++i)
			{
				_tileSprites[i].SetVisible(false);
			}
		}
	}
	
	public virtual void SetPosition(Vector3 pos)
	{
		pos.y += _spriteHeight/2f;
		if(_reversed)
		{
			// The row is centred on the origin, so shifting by half its width plus the arrow width
			// places the given point one arrow width past the arrow's position.
			pos.x += ((_spriteWidth*_size)/2f + _arrowWidth);
		}
		else
		{
			pos.x -= ((_spriteWidth*_size)/2f + _arrowWidth);
		}
		this.gameObject.transform.position = pos;
	}
	
	protected void ScaleBGToTextSize()
	{
		// Example: text 0.5 world units wide with 0.1-wide tiles needs 5 tiles; the count is
		// rounded up and capped at the number of tile sprites.
		SetTileSize((int)Mathf.Ceil(_text.GetMeshDimensionsForString(_text.text).x/_spriteWidth));
	}
	
	protected void SetTileSize(int size)
	{
		_size = size;
		if(_size > _tileSprites.Length)
		{
			_size = _tileSprites.Length;
		}
		
		// For 4 tiles of width 0.1, the start is -0.2 + 0.05 = -0.15, so the tile centres are at
		// -0.15, -0.05, 0.05 and 0.15, centred on the origin.
		_startingPos = (-_spriteWidth*_size/2f) + _halfSpriteWidth;
		int i = 0;
		for(; i < _size; ++i)
		{
			_tileSprites[i].SetLocalPosition(_startingPos + _spriteWidth*i, 0f, 0f);
			_tileSprites[i].SetVisible(true);
		}
		
		for(; i < _tileSprites.Length; ++i)
		{
			_tileSprites[i].SetVisible(false);
		}
		SetEdges();
	}
	
	protected virtual void SetEdges()
	{
		// Reversing swaps the arrow and edge ends and mirrors both sprites on x.
		if(_reversed)
		{
			_arrowSprite.SetLocalPosition(_startingPos - _halfSpriteWidth, 0f, 0f);
			_edgeSprite.SetLocalPosition(_startingPos + (_spriteWidth*_size) - _halfSpriteWidth, 0f, 0f);
			
			_arrowSprite.SetScale(-1f, 1f, 1f);
			_edgeSprite.SetScale(-1f, 1f, 1f);
		}
		else
		{
			_edgeSprite.SetLocalPosition(_startingPos - _halfSpriteWidth, 0f, 0f);
			_arrowSprite.SetLocalPosition(_startingPos + (_spriteWidth*_size) - _halfSpriteWidth, 0f, 0f);
			
			_arrowSprite.SetScale(1f, 1f, 1f);
			_edgeSprite.SetScale(1f, 1f, 1f);
		}
	}
}
