/*
 * Runs a slot-machine HUD that shows the zombie pattern the player must match. WhackPatternManager
 * holds the pattern and count and gets a back link to this HUD. SetUpSlotMachine lays out the
 * reels and allocates the per-reel animations, and it must run before Shown, because
 * SetZombiePattern reads those animations. Update starts one reel spin per frame and stops each
 * reel when its timer runs out, showing its icon. ShowCorrectIcon ticks off matches, and after the
 * last one it draws and spins a new pattern.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WhackPatternHud : Window
{
	public delegate void EndTimeEvent();

	private GMSprite _arrow;

	private List<GMSprite> _zombieIcons;

	private List<GMSprite> _slotMachineParts;

	private List<GMSprite> _correctSprite;

	private List<ZombieData> _zombieList;

	/// <summary>
	/// Holds one spinner per reel, created lazily in AnimateSlotMachine.
	/// </summary>
	private SpriterAnimatedSprite[] slotAnim;

	private int _slotLeftPart;

	private int _slotCenter;

	private int _slotRightPart;

	/// <summary>
	/// The index of the next reel to start spinning, advanced once per frame.
	/// </summary>
	private int toPlayAnim;

	/// <summary>
	/// Seconds left before each reel stops, set in AnimateSlotMachine.
	/// </summary>
	private float[] timeToStopAnim;

	public EndTimeEvent _endTimeEvent;

	private WhackPatternManager _whackMan;

	public WhackPatternHud()
	{
		SetupWindow("WhackPatternHud");
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromAbove(0.4f);
		tween._time = 0.3f;
		tween._windowShowEvent = Shown;
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.WHACK_PATTERN;
		AssignElements();
		_whackMan = WhackPatternManager.GetInstance();
		_whackMan.patternHud = this;
	}

	private void AssignElements()
	{
		_zombieIcons = new List<GMSprite>();
		_slotMachineParts = new List<GMSprite>();
		_correctSprite = new List<GMSprite>();
		foreach (KeyValuePair<string, GMSprite> sprite in _sprites)
		{
			// Keys are sorted by substring. A key that contains "zombie" goes to the icons even if
			// it also contains "slot" or "correct".
			if (sprite.Key.Contains("zombie"))
			{
				_zombieIcons.Add(sprite.Value);
				sprite.Value.UpdateHitBox();
				sprite.Value.SetPosition(-1000f, -1000f);
			}
			else if (sprite.Key.Contains("slot"))
			{
				sprite.Value.UpdateHitBox();
				_slotMachineParts.Add(sprite.Value);
			}
			else if (sprite.Key.Contains("correct"))
			{
				_correctSprite.Add(sprite.Value);
				sprite.Value.SetVisible(false);
			}
		}
		// The reel part ids come from the first slot's collection, so at least one slot sprite is
		// needed.
		_slotLeftPart = _slotMachineParts[0].GetSpriteIdByName("machine_p1");
		_slotCenter = _slotMachineParts[0].GetSpriteIdByName("machine_p2");
		_slotRightPart = _slotMachineParts[0].GetSpriteIdByName("machine_p3");
	}

	private void SyncWithLevelData()
	{
		if (LevelManager.GetInstance()._selectedQueueData != null)
		{
		}
	}

	public override void AssignButtonFunctions()
	{
	}

	public void Shown()
	{
		InputManager.GetInstance().PushLayer(eInputLayers.INGAME_HUD, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		RefreshButtonHitboxes();
		UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER);
		UIManager.GetInstance().HideBlackFade();
		SetZombiePattern();
		toPlayAnim = 0;
	}

	public override void Show()
	{
		base.Show();
	}

	public void Update()
	{
		// Does nothing until SetUpSlotMachine has allocated the spinners.
		if (_pauseTime || slotAnim == null)
		{
			return;
		}
		for (int i = 0; i < slotAnim.Length; i++)
		{
			// Because toPlayAnim rises by one each frame, reel 0 starts on the first frame, reel 1
			// on the next, and so on.
			if (toPlayAnim == i)
			{
				slotAnim[i].Play("slot_zombie", true);
			}
			slotAnim[i].Update();
			// Reel i stops after 0.3 + 0.2·i seconds; reel 2 stops after about 0.7. Once stopped,
			// it is hidden and its icon shown again on every frame.
			if (timeToStopAnim[i] < 0f)
			{
				slotAnim[i].Stop();
				slotAnim[i].SetVisible(false);
				_zombieIcons[i].SetVisible(true);
			}
			else
			{
				timeToStopAnim[i] -= Time.deltaTime;
			}
		}
		if (toPlayAnim < slotAnim.Length)
		{
			toPlayAnim++;
		}
	}

	private void SetTime(float ratio)
	{
		float rotation = ratio * -180f;
		if (rotation < -180f)
		{
			rotation = -180f;
		}
		_arrow.SetRotation(rotation);
	}

	public void UpdateZombieList()
	{
	}

	public void SetZombiePattern()
	{
		_whackMan.GeneratePattern();
		for (int i = 0; i < _zombieIcons.Count; i++)
		{
			if (i < _whackMan.zombieCount)
			{
				// Every icon takes the sprite "z" plus its pattern value from icon 0's collection.
				int spriteId = _zombieIcons[0].GetSpriteIdByName("z" + _whackMan.whackZombiePattern[i]);
				_zombieIcons[i].SwitchCollectionAndSprite(_zombieIcons[0].collection, spriteId);
				// Sits 5 units right of its reel, at a fixed y of 693 scaled.
				_zombieIcons[i].SetPosition(_slotMachineParts[i].GetPosition().x + 5f, 693f * GlobalVariables.SCALE_Y);
				slotAnim[i]._gameObject.transform.localPosition = new Vector3(0f, -0.1f, 0.1f);
				_zombieIcons[i].SetVisible(false);
				_correctSprite[i].SetVisible(false);
			}
			else
			{
				_zombieIcons[i].SetPosition(-1000f, -1000f);
			}
		}
		// The sound depends on the count, for example "slotmachine_3".
		AppManager.GetInstance().PlaySFX("slotmachine_" + _whackMan.zombieCount, false);
	}

	public void SetUpSlotMachine(int slotCount)
	{
		Vector2 center = new Vector2(GlobalVariables.SCREENWIDTH / 2f, 843f * GlobalVariables.SCALE_Y);
		// Integer division centres the row. A count of 3 gives offsets -1, 0, 1; a count of 4
		// gives -2 to 1.
		int slotOffset = -(slotCount / 2);
		float slotWidth = _slotMachineParts[0].GetSize().x;
		for (int i = 0; i < _slotMachineParts.Count; i++)
		{
			if (i < slotCount)
			{
				// The first reel gets the left cap and the last gets the right cap. A single reel
				// gets only the left cap.
				if (i == 0)
				{
					_slotMachineParts[i].SwitchCollectionAndSprite(_slotMachineParts[i].collection, _slotLeftPart);
				}
				else if (i == slotCount - 1)
				{
					_slotMachineParts[i].SwitchCollectionAndSprite(_slotMachineParts[i].collection, _slotRightPart);
				}
				else
				{
					_slotMachineParts[i].SwitchCollectionAndSprite(_slotMachineParts[i].collection, _slotCenter);
				}
				_slotMachineParts[i].SetPosition(center.x + slotOffset * slotWidth, center.y);
				slotOffset++;
			}
			else
			{
				_slotMachineParts[i].SetPosition(-1000f, -1000f);
			}
		}
		// Sized by the manager's zombieCount, not slotCount. SetZombiePattern indexes these arrays
		// up to that count.
		slotAnim = new SpriterAnimatedSprite[_whackMan.zombieCount];
		timeToStopAnim = new float[_whackMan.zombieCount];
		AnimateSlotMachine();
	}

	public override void Destroy()
	{
		_arrow = null;
		UnityEngine.Object.Destroy(_gameObject);
	}

	public void ShowCorrectIcon(int idx)
	{
		_correctSprite[idx].SetVisible(true);
		// Only marking the last index draws a new pattern and restarts the staggered spin from
		// reel 0.
		if (idx == _whackMan.zombieCount - 1)
		{
			SetZombiePattern();
			AnimateSlotMachine();
			toPlayAnim = 0;
			AppManager.GetInstance().PlaySFX("match3_hint1", false);
		}
	}

	public void AnimateSlotMachine()
	{
		for (int i = 0; i < _whackMan.zombieCount; i++)
		{
			if (slotAnim[i] == null)
			{
				slotAnim[i] = new SpriterAnimatedSprite("slot_zombie");
				slotAnim[i]._gameObject.transform.parent = _slotMachineParts[i].gameObject.transform;
				// Each new spinner is parented to its reel and parked off-screen. Later calls
				// reuse it.
				slotAnim[i].SetPosition(-1000f, -1000f);
			}
			timeToStopAnim[i] = 0.3f + 0.2f * i;
			slotAnim[i].SetVisible(true);
		}
	}
}
