/*
 * Runs one round of a makeup matching game on a zombie face. It caches its child sprites, menu
 * slots and face items once. Each round, only the answer's face item is shown, as an outline, and
 * each menu slot is labelled from the round data. Shown wires every slot so that a click slides
 * its item sprite to the answer's position. When the slide stops, a correct item reveals the face
 * item and reports a win to the owning window, and a wrong one slides back. The expected call
 * order is Initialize, then Setup or Setup_Test, then Shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class MakeupFace : MonoBehaviour 
{
	private const string COLLECTION_NAME 	= "SpriteCollections/microgames/makeup";
	private const string EXPRESSION_ANGRY	= "_angry";
	private const string EXPRESSION_HAPPY	= "_happy";
	
	private const float	 TRANSLATE_SPEED	= 800.0f;
	
	/// <summary>
	/// Owning window, set through SetMainWindow before any round. The win, loss and end-flag checks
	/// all go through it.
	/// </summary>
	private MicrogamesWindow 				_mainWindow;
	private MakeupGameData 					_makeupData;
	/// <summary>
	/// One menu slot per position. When two children share a position, the later one in hierarchy
	/// order replaces the earlier.
	/// </summary>
	private Dictionary<MakeupMenuPos, MakeupMenuItem> 	_choices;
	private Dictionary<MakeupItemType, MakeupFaceItem> 	_makeupItems;
	
	private GMSpriteObject _zombieSprite;
	private GMSpriteObject _zombieExpression;
	
	private string _zombieName;
	
	/// <summary>
	/// True while a chosen item is moving or being resolved. While it is set, MoveToTarget ignores
	/// further clicks.
	/// </summary>
	private bool _selectionLock;
	
	public void SetMainWindow(MicrogamesWindow window)
	{
		_mainWindow = window;
	}
	
	public float GetGameTime()
	{
		return _makeupData._gameTime;
	}
	
	public void Initialize()
	{
		InitializeSprites();
		InitializeMenu();
		InitializeItems();
	}
	
	private void InitializeSprites()
	{
		// Each Initialize step returns early once its cache is filled, so calling Initialize again
		// does not rescan the children.
		if (_zombieSprite != null)
		{
			return;
		}
		
		// Passing true includes inactive children, so sprites that are hidden at this point are
		// still found.
		GMSpriteObject[] arraySpriteObjects = gameObject.GetComponentsInChildren<GMSpriteObject>(true);
		
		for (int i = 0; i < arraySpriteObjects.Length; ++i)
		{
			if (arraySpriteObjects[i].name == "zombie")
			{
				_zombieSprite = arraySpriteObjects[i];
			}
			else if (arraySpriteObjects[i].name == "zombie_expression")
			{
				_zombieExpression = arraySpriteObjects[i];
			}
		}
		
		Assertion.AssertNotNull(_zombieSprite, "_zombieSprite");
		Assertion.AssertNotNull(_zombieExpression, "_zombieExpression");
	}
	
	private void InitializeMenu()
	{
		if (_choices != null)
		{
			return;
		}
		
		_choices = new Dictionary<MakeupMenuPos,MakeupMenuItem>();
		
		MakeupMenuItem[] menuItems = gameObject.GetComponentsInChildren<MakeupMenuItem>(true);
		
		for (int i = 0; i < menuItems.Length; ++i)
		{	
			menuItems[i].Initialize();
			
			if (_choices.ContainsKey(menuItems[i]._position))
			{
				_choices[menuItems[i]._position] = menuItems[i];
			}
			else
			{
				_choices.Add(menuItems[i]._position,menuItems[i]);
			}
		}
	}
	
	private void InitializeItems()
	{
		if (_makeupItems != null)
		{
			return;
		}
		
		_makeupItems = new Dictionary<MakeupItemType,MakeupFaceItem>();
		MakeupFaceItem[] makeupArray = gameObject.GetComponentsInChildren<MakeupFaceItem>(true);
		
		for (int i = 0; i < makeupArray.Length; ++i)
		{
			if (_makeupItems.ContainsKey(makeupArray[i]._type))
			{
				_makeupItems[makeupArray[i]._type] = makeupArray[i];
			}
			else
			{
				_makeupItems.Add(makeupArray[i]._type,makeupArray[i]);
			}
		}
	}
	
	public void Setup_Test(int testLevel)
	{
		_makeupData = MicrogameManager.GetInstance().GetMakeupData(testLevel);
		SetupMakeupGame();
		SetupZombieSprite(null);
	}
	
	public void Setup(Zombie zombie)
	{
		_makeupData = MicrogameManager.GetInstance().GetMakeupData(zombie.GetCurrentActivity()._activityVariable);
		SetupMakeupGame();
		SetupZombieSprite(zombie);
	}
	
	private void SetupMakeupGame()
	{
		// The dictionary indexer throws KeyNotFoundException if the round's answer type has no
		// matching face item among the children.
		_makeupItems[_makeupData._answer].SetState(MakeupFaceItem.DisplayState.OUTLINE);
				
		// Only positions present in the round data are relabelled. A slot missing from the data
		// keeps its previous type, and a data position with no slot throws.
		foreach (MakeupMenuPos key in _makeupData._choices.Keys)
		{
			_choices[key].SetType(_makeupData._choices[key]);
		}
		
		foreach (MakeupItemType itemType in _makeupItems.Keys)
		{
			// Only the answer's face item stays active, so face items from earlier rounds are
			// hidden again.
			_makeupItems[itemType].gameObject.SetActiveRecursively(itemType == _makeupData._answer);
		}
	}
	
	private void SetupZombieSprite(Zombie zombie)
	{
		// Example: a _spriter of "3" gives "z03", and "10" gives "z10". With no zombie, as in
		// Setup_Test, "z01" is used.
		if(zombie == null)
		{
			_zombieName = "z01";
		}
		else if(zombie._spriter == "10")
		{
			_zombieName = "z" + zombie._spriter;
		}
		else
		{
			_zombieName = "z0" + zombie._spriter;
		}
		
		_zombieSprite.SetSpriteDetails(COLLECTION_NAME,_zombieName);
		// Each round starts with the angry expression; OnIdleCorrect swaps it to the happy one.
		_zombieExpression.SetSpriteDetails(COLLECTION_NAME,_zombieName+EXPRESSION_ANGRY);
	}
	
	public void Shown()
	{
		// Unlocking here lets a new round accept clicks, even if the previous round ended with the
		// lock still set.
		_selectionLock = false;
		
		foreach(MakeupMenuItem choiceItem in _choices.Values)
		{
			choiceItem.UpdateHitBox();
			
			// Both branches install the same click handler. Only the idle callback decides between
			// correct and wrong, once the slide ends.
			if (choiceItem._type == _makeupData._answer)
			{
				choiceItem._onClick 			 	=	MoveToTarget;
				choiceItem._itemSprite._onIdle	 	=	OnIdleCorrect;
			}
			else
			{
				choiceItem._onClick 			 	= 	MoveToTarget;
				choiceItem._itemSprite._onIdle	 	=	OnIdleWrong;
			}
			
			choiceItem._itemSprite.translationSpeed	=	TRANSLATE_SPEED;
		}
	}
	
	public void MoveToTarget(GMSpriteObject obj)
	{
		if (_selectionLock)
		{
			return;
		}
		
		_selectionLock = true;
		
		// The cast holds because Shown assigns this handler only to menu items. The item's child
		// sprite is what moves, not the slot itself.
		MakeupMenuItem item = (MakeupMenuItem)obj;
		item._itemSprite.TranslateFromAbsolute(_makeupItems[_makeupData._answer].GetAbsolutePosition());
	}
	
	public void OnIdleCorrect(GMSpriteObject obj)
	{
		// Hiding the sprite and restoring its original position resets the slot for a later round.
		obj.gameObject.SetActiveRecursively(false);
		obj.SetPosition(obj.GetOriginalPosition());
		
		_makeupItems[_makeupData._answer].SetState(MakeupFaceItem.DisplayState.SHOWN);
		_zombieExpression.SetSpriteDetails(COLLECTION_NAME,_zombieName+EXPRESSION_HAPPY);
	
		// MicrogameWon sets the feedback state to HAPPY first, which is the condition
		// PlayDefaultUltraLoca needs to play its sound.
		_mainWindow.MicrogameWon();
		_mainWindow.PlayDefaultUltraLoca();
		
		AchievementManager.GetInstance().Trigger(AchievementTriggerType.MIC_MAKEUP);
	}
	
	public void OnIdleWrong(GMSpriteObject obj)
	{
		// Sends the sprite back to its original position and switches its idle callback to
		// OnReturn. This way, arriving home is not treated as another wrong drop.
		obj.TranslateFromAbsolute(obj.GetOriginalPosition());
		obj._onIdle = OnReturn;
	}
	
	public void OnReturn(GMSpriteObject obj)
	{
		// With _failOnError, the first wrong pick hides the answer outline and loses the round.
		// Otherwise the callback is restored and the lock is released, so the player can try
		// again.
		if (_makeupData._failOnError)
		{
			_makeupItems[_makeupData._answer].gameObject.SetActiveRecursively(false);
			_mainWindow.MicrogameLost();
		}
		else
		{
			obj._onIdle = OnIdleWrong;
			_selectionLock = false;
		}
	}
	
	public bool MouseDown(float x, float y)
	{
		// Once the window's end flag is set by a win or a loss, no choice receives input. The
		// method returns false in every case.
		if (_mainWindow._endFlag)
		{
			return false;
		}
		
		foreach(MakeupMenuItem choiceItem in _choices.Values)
		{
			choiceItem.MouseDown(x,y);
		}
		
		return false;
	}
	
	public void MouseMove(float x, float y)
	{
		if (_mainWindow._endFlag)
		{
			return;
		}
		
		foreach(MakeupMenuItem choiceItem in _choices.Values)
		{
			choiceItem.MouseMove(x,y,false);
		}
	}
	
	public bool MouseUp(float x, float y)
	{
		if (_mainWindow._endFlag)
		{
			return false;
		}
		
		foreach (MakeupMenuItem choiceItem in _choices.Values)
		{
			choiceItem.MouseUp(x,y);
		}
		
		return false;
	}
}
