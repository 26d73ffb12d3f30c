using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The matching puzzle of a graveyard level: pairs of pieces lie face down in a grid; a click turns
/// one over, a matching second piece keeps both up and scores, a wrong one turns both back after a
/// moment. When every pair is found _allMatchEvent fires.
/// </summary>
public class PuzzleManager
{
	public delegate void AllMatchEvent();

	private const int _COLUMNS = 4;
	private const int _ROWS = 3;
	private const float _SPACING = 160f;
	private const float _TURN_BACK_TIME = 1f;
	private const int _MATCH_SCORE = 100;
	private const string _BACK_SPRITE = "piece_back";

	public AllMatchEvent _allMatchEvent;

	private GameObject _gameObject;
	private List<GMSprite> _pieces;
	private List<int> _pieceIds;
	private List<bool> _faceUp;
	private int _firstPiece;
	private int _secondPiece;
	private float _turnBackTime;
	private int _matchCount;

	private static PuzzleManager SINGLE_INSTANCE = null;

	public static PuzzleManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new PuzzleManager();
		}
		return SINGLE_INSTANCE;
	}

	/// <summary>
	/// Deals the pieces face down: each id twice, shuffled, in a grid centred on the screen.
	/// </summary>
	public void Load()
	{
		_gameObject = new GameObject();
		_gameObject.name = "Puzzle Manager";

		_pieces = new List<GMSprite>();
		_pieceIds = new List<int>();
		_faceUp = new List<bool>();
		_firstPiece = -1;
		_secondPiece = -1;
		_turnBackTime = 0;
		_matchCount = 0;

		int count = _COLUMNS * _ROWS;
		for (int i = 0; i < count; i++)
		{
			_pieceIds.Add(i / 2 + 1);
		}
		for (int i = count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int id = _pieceIds[i];
			_pieceIds[i] = _pieceIds[j];
			_pieceIds[j] = id;
		}

		float left = GlobalVariables.SCREENWIDTH / 2f - (_COLUMNS - 1) * _SPACING / 2f;
		float top = GlobalVariables.SCREENHEIGHT / 2f + (_ROWS - 1) * _SPACING / 2f;
		for (int i = 0; i < count; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/PuzzlePiece"));
			go.name = "piece" + (i + 1);
			go.transform.parent = _gameObject.transform;
			GMSprite piece = go.GetComponent<GMSprite>();
			Assertion.AssertNotNull(piece, "puzzle piece");
			piece.SwitchSprite(_BACK_SPRITE);
			piece.UpdateHitBox();
			piece.SetPosition(left + (i % _COLUMNS) * _SPACING, top - (i / _COLUMNS) * _SPACING);
			_pieces.Add(piece);
			_faceUp.Add(false);
		}
	}

	private int GetPairCount()
	{
		return _pieces.Count / 2;
	}

	/// <summary>
	/// Turns over the face-down piece under the click. Clicks are ignored while a wrong pair is
	/// still showing.
	/// </summary>
	public bool MouseDown(float x, float y)
	{
		if (_secondPiece != -1)
		{
			return false;
		}

		for (int i = 0; i < _pieces.Count; i++)
		{
			if (!_faceUp[i] && _pieces[i].HitTest(x, y))
			{
				TurnPiece(i, true);

				if (_firstPiece == -1)
				{
					_firstPiece = i;
				}
				else
				{
					CheckPair(i);
				}
				return true;
			}
		}

		return false;
	}

	private void CheckPair(int piece)
	{
		if (_pieceIds[_firstPiece] == _pieceIds[piece])
		{
			_firstPiece = -1;
			_matchCount++;
			AppManager.GetInstance().PlaySFX("match3_hint1", false);
			LevelManager.GetInstance().AddScore(_MATCH_SCORE, true);

			if (_matchCount == GetPairCount() && _allMatchEvent != null)
			{
				_allMatchEvent();
			}
		}
		else
		{
			_secondPiece = piece;
			_turnBackTime = _TURN_BACK_TIME;
		}
	}

	private void TurnPiece(int piece, bool faceUp)
	{
		_faceUp[piece] = faceUp;
		_pieces[piece].SwitchSprite(faceUp ? "piece_" + _pieceIds[piece] : _BACK_SPRITE);
	}

	public void Update(float dt)
	{
		if (_secondPiece == -1)
		{
			return;
		}

		_turnBackTime -= dt;
		if (_turnBackTime <= 0)
		{
			TurnPiece(_firstPiece, false);
			TurnPiece(_secondPiece, false);
			_firstPiece = -1;
			_secondPiece = -1;
		}
	}

	public void Destroy()
	{
		_allMatchEvent = null;
		_pieces = null;
		if (_gameObject != null)
		{
			GameObject.Destroy(_gameObject);
		}
		_gameObject = null;
		SINGLE_INSTANCE = null;
	}
}
