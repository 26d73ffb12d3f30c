using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rules of the rail defense: zombies from the level's queue come out from the left edge, each at
/// its arrival time, and walk to the cart on the rails. A click on a walking zombie stops it for
/// good and pays its fee; a zombie that reaches the rails escapes and counts against the escape
/// limit.
/// </summary>
public class RailDefenseManager
{
	private const float _START_X = -40f;
	private const float _RAILS_X = 900f;
	private const float _MIN_Y = 120f;
	private const float _MAX_Y = 560f;
	private const float _WALK_SPEED = 80f;

	private GameObject _gameObject;
	private GMSprite _cart;
	private int _nextZombie;
	private float _time;

	private static RailDefenseManager SINGLE_INSTANCE = null;

	public static RailDefenseManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new RailDefenseManager();
		}
		return SINGLE_INSTANCE;
	}

	public void Load()
	{
		_gameObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/cart"));
		_gameObject.name = "cart";
		_cart = _gameObject.GetComponent<GMSprite>();
		_cart.UpdateHitBox();
		_cart.SetPosition(_RAILS_X, (_MIN_Y + _MAX_Y) / 2f);
		_nextZombie = 0;
		_time = 0;
	}

	public void Update(float dt)
	{
		_time += dt;

		List<Zombie> zombies = ZombieManager.GetInstance()._zombieList;
		while (_nextZombie < zombies.Count && zombies[_nextZombie]._queueData._arrivalTime <= _time)
		{
			Zombie zombie = zombies[_nextZombie];
			float y = Random.Range(_MIN_Y, _MAX_Y);
			zombie._moveEntity.SetPosition(_START_X, y);
			zombie._moveEntity._speed = _WALK_SPEED;
			zombie.SetState(ZombieStateType.INGAME_IDLE);
			zombie.SetVisible(true);
			zombie.GoToPoint(_RAILS_X, y);
			_nextZombie++;
		}

		for (int i = 0; i < zombies.Count; i++)
		{
			Zombie zombie = zombies[i];
			if (zombie._state == ZombieStateType.INGAME_IDLE && zombie._moveEntity._position.x >= _RAILS_X)
			{
				zombie.SetState(ZombieStateType.ESCAPED);
				zombie.Hide();
				ZombieManager.GetInstance().ZombieEscapedRailDef();
			}
		}
	}

	/// <summary>
	/// Stops the walking zombie under the click. Returns whether one was hit.
	/// </summary>
	public bool MouseDown(float x, float y)
	{
		Zombie zombie = ZombieManager.GetInstance().GetHitZombie(x, y);
		if (zombie == null || zombie._state != ZombieStateType.INGAME_IDLE)
		{
			return false;
		}

		zombie._moveEntity.Stop();
		zombie.SetState(ZombieStateType.FINISHED);
		zombie.Hide();
		AppManager.GetInstance().PlaySFX("whack", false);
		LevelManager.GetInstance().AddScore(zombie._data._pay, true);
		return true;
	}

	public void Destroy()
	{
		_cart = null;
		if (_gameObject != null)
		{
			GameObject.Destroy(_gameObject);
		}
		_gameObject = null;
		SINGLE_INSTANCE = null;
	}
}
