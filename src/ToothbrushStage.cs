using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs one toothbrush round: shows a stain per stroke and one brushing arrow at a time; each
/// finished stroke cleans a stain and the last one wins.
/// </summary>
public class ToothbrushStage : MonoBehaviour
{
	private const string STAIN_PREFIX = "stain";
	private const string BUBBLES_PARTICLES = "micro_toothbrush";

	private MicrogamesWindow _mainWindow;
	private ToothbrushGameData _toothbrushData;
	private Dictionary<ToothbrushDirectionType, ToothbrushDirection> _directions;
	private List<GMSprite> _stains;
	private GMParticles _bubblesParticles;
	private ToothbrushDirection _activeDirection;
	private int _currentStroke;

	public void SetMainWindow(MicrogamesWindow window)
	{
		_mainWindow = window;
	}

	public float GetGameTime()
	{
		return _toothbrushData.gameTime;
	}

	/// <summary>
	/// Finds the arrows (one per type) and the stains once; the window has every child active
	/// while this runs.
	/// </summary>
	public void Initialize()
	{
		if (_directions != null)
		{
			return;
		}

		_directions = new Dictionary<ToothbrushDirectionType, ToothbrushDirection>();
		foreach (ToothbrushDirection direction in gameObject.GetComponentsInChildren<ToothbrushDirection>(true))
		{
			direction.Initialize();
			direction._OnEndReached = StrokeDone;
			direction._PlayBubblesParticle = PlayBubbles;
			_directions.Add(direction._type, direction);
		}

		_stains = new List<GMSprite>();
		foreach (GMSprite spr in gameObject.GetComponentsInChildren<GMSprite>(true))
		{
			if (spr.name.StartsWith(STAIN_PREFIX))
			{
				_stains.Add(spr);
			}
		}

		_bubblesParticles = new GMParticles(BUBBLES_PARTICLES);
		_bubblesParticles._gameObject.transform.parent = gameObject.transform;
		_bubblesParticles._gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
	}

	public void Setup_Test(int testLevel)
	{
		_toothbrushData = MicrogameManager.GetInstance().GetToothbrushData(testLevel);
		SetupStage();
	}

	public void Setup(Zombie zombie)
	{
		_toothbrushData = MicrogameManager.GetInstance().GetToothbrushData(zombie.GetCurrentActivity()._activityVariable);
		SetupStage();
	}

	/// <summary>
	/// Arrows stay hidden through the show tween; SetDragArrow brings up the first one.
	/// </summary>
	private void SetupStage()
	{
		_currentStroke = 0;
		_activeDirection = null;
		foreach (ToothbrushDirection direction in _directions.Values)
		{
			direction.SetVisible(false);
			_mainWindow.KeepHidden(direction.gameObject);
		}
	}

	/// <summary>
	/// One stain per stroke is shown; stains past the stroke count stay hidden.
	/// </summary>
	public void SetStains()
	{
		for (int i = 0; i < _stains.Count; ++i)
		{
			_stains[i].gameObject.SetActiveRecursively(i < _toothbrushData.strokes.Count);
		}
	}

	public void SetDragArrow()
	{
		if (_activeDirection != null)
		{
			_activeDirection.SetVisible(false);
		}
		_activeDirection = _directions[_toothbrushData.strokes[_currentStroke]];
		_activeDirection.StartDrag(_toothbrushData.xFlips[_currentStroke], _toothbrushData.yFlips[_currentStroke]);
	}

	public void PlayBubbles()
	{
		_bubblesParticles.Play();
	}

	/// <summary>
	/// Called when a finished arrow is released: its stain goes and the next stroke starts, or the
	/// round is won after the last.
	/// </summary>
	public void StrokeDone()
	{
		if (_currentStroke < _stains.Count)
		{
			_stains[_currentStroke].gameObject.SetActiveRecursively(false);
		}
		_currentStroke++;

		if (_currentStroke >= _toothbrushData.strokes.Count)
		{
			_activeDirection = null;
			_mainWindow.MicrogameWon();
			_mainWindow.PlayDefaultUltraLoca();
			return;
		}
		SetDragArrow();
	}

	public bool MouseDown(float x, float y)
	{
		if (_mainWindow._endFlag || _activeDirection == null)
		{
			return false;
		}
		return _activeDirection.MouseDown(x, y);
	}

	public void MouseMove(float x, float y)
	{
		if (_mainWindow._endFlag || _activeDirection == null)
		{
			return;
		}
		_activeDirection.MouseMove(x, y);
	}

	public bool MouseUp(float x, float y)
	{
		if (_mainWindow._endFlag || _activeDirection == null)
		{
			return false;
		}
		return _activeDirection.MouseUp(x, y);
	}
}
