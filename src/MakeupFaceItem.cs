/*
 * Shows one face item from the makeup sprite collection, either fully or as an outline, by adding
 * a state suffix to a base sprite name. The static name mapping is also used by menu items to
 * build their small icons.
 */
using UnityEngine;

public class MakeupFaceItem : GMSpriteObject 
{
	public enum DisplayState
	{
		SHOWN,
		OUTLINE
	}
	
	public const string COLLECTION_NAME = "SpriteCollections/microgames/makeup";

	const string DEFAULT_SUFFIX 	= "";
	const string OUTLINE_SUFFIX 	= "_outline";
	
	public MakeupItemType 	_type;
	private DisplayState	_currentState;
	
	public void SetState(DisplayState newState)
	{
		// Example: a GAS_MASK item in OUTLINE state loads "item01_outline", and in SHOWN state it
		// loads "item01".
		_currentState = newState;
		
		string suffix = string.Empty;
		
		switch (_currentState)
		{
			case DisplayState.SHOWN:
			{
				suffix = DEFAULT_SUFFIX;
			}
			break;
			case DisplayState.OUTLINE:
			{
				suffix = OUTLINE_SUFFIX;
			}
			break;
		}
		
		SetSpriteDetails(COLLECTION_NAME, GetMakeupSpriteName(_type) + suffix);
	}
	
	public static string GetMakeupSpriteName(MakeupItemType type)
	{
		// SHADES shares the default branch, so any type not listed also maps to "item06".
		switch (type)
		{
			case MakeupItemType.CAT_MASK:
			{
				return "item02";
			}
			case MakeupItemType.EYE_BANDAGE:
			{
				return "item04";
			}
			case MakeupItemType.EYE_PATCH:
			{
				return "item05";
			}
			case MakeupItemType.FAKE_LIPS:
			{
				return "item08";
			}
			case MakeupItemType.GAS_MASK:
			{
				return "item01";
			}
			case MakeupItemType.MOUTH_COVER:
			{
				return "item07";
			}
			case MakeupItemType.OPERA_MASK:
			{
				return "item03";
			}
			case MakeupItemType.PACIFIER:
			{
				return "item09";
			}
			case MakeupItemType.SHADES:
			default:
			{
				return "item06";
			}
		}
	}
}
