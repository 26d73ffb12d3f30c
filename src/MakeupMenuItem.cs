/*
 * A menu slot at a fixed position. Its child sprite named "item" shows the small icon of the
 * assigned makeup type and is the sprite that MakeupFace slides on click.
 */
using UnityEngine;

public class MakeupMenuItem : GMSpriteObject 
{
	const string MENU_SUFFIX 	= "_tiny";
	
	public MakeupMenuPos 	_position;
	public MakeupItemType		_type;
	public GMSpriteObject	_itemSprite;
	
	
	public void SetType(MakeupItemType type)
	{
		_type = type;
		// Example: SetType(PACIFIER) loads "item09_tiny".
		_itemSprite.SetSpriteDetails("SpriteCollections/microgames/makeup", MakeupFaceItem.GetMakeupSpriteName(_type) + MENU_SUFFIX);
	}
	
	public void Initialize()
	{
		// Takes the first child named "item" in hierarchy order, inactive ones included.
		GMSpriteObject[] arraySpriteObjects = gameObject.GetComponentsInChildren<GMSpriteObject>(true);
		
		for (int i = 0; i < arraySpriteObjects.Length; ++i)
		{
			if (arraySpriteObjects[i].name == "item")
			{
				_itemSprite = arraySpriteObjects[i];
				break;
			}
		}
		
		Assertion.AssertNotNull(_itemSprite, "_panelBG");
	}
}
