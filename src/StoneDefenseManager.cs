using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rules of the stone defense: zombies from the level's queue come down on parachutes toward the
/// house; a click fires the slingshot along the line to the click, a stone that meets a zombie's
/// parachute takes off its life, and a shot-down zombie crashes, pays and leaves a crate of power
/// stones. Each throw uses one shot of the counter; a zombie reaching the house costs a life.
/// </summary>
public class StoneDefenseManager
{
	private const float _SLINGSHOT_X = 512f;
	private const float _SLINGSHOT_Y = 60f;
	private const float _DROP_Y = 700f;
	private const float _HOUSE_Y = 150f;
	private const float _DROP_SPEED = 60f;
	private const float _SCATTER_ANGLE = 0.2f;
	private const float _VOLLEY_DELAY = 0.15f;
	private const int _BULLET_COUNT = 6;

	private GameObject _gameObject;
	private List<Bullet> _bullets;
	private SlingShotUI _slingShotUI;
	private PowerBulletType _powerBulletType;
	private int _shots;
	private int _nextZombie;
	private float _time;

	private static StoneDefenseManager SINGLE_INSTANCE = null;

	public static StoneDefenseManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new StoneDefenseManager();
		}
		return SINGLE_INSTANCE;
	}

	public void Load()
	{
		_gameObject = new GameObject();
		_gameObject.name = "Stone Defense Manager";

		_bullets = new List<Bullet>();
		for (int i = 0; i < _BULLET_COUNT; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/stone"));
			go.transform.parent = _gameObject.transform;
			Bullet bullet = go.GetComponent<Bullet>();
			bullet.SetHidden();
			_bullets.Add(bullet);
		}

		_shots = GMDataManager.GetInstance().GetGraveyardConstant("stonedef_shots");
		_powerBulletType = PowerBulletType.NORMAL;
		_nextZombie = 0;
		_time = 0;

		_slingShotUI = new SlingShotUI();
		UIManager.GetInstance().AddWindow(_slingShotUI);
		_slingShotUI.UpdateShots(_shots);
	}

	/// <summary>
	/// The crate a shot-down zombie leaves: opening it gives power stones of a random kind for the
	/// throws that follow.
	/// </summary>
	public bool OpenCrate(float x, float y)
	{
		if (!ZombieManager.GetInstance()._powerUpCrate.MouseDown(x, y))
		{
			return false;
		}
		_powerBulletType = (PowerBulletType)Random.Range((int)PowerBulletType.DUAL, (int)PowerBulletType.SCATTER + 1);
		_slingShotUI.UpdateUIAsset(_powerBulletType);
		return true;
	}

	/// <summary>
	/// Throws along the line from the slingshot to the click: one stone, or the crate's volley.
	/// Returns false once the shots are used up.
	/// </summary>
	public bool Fire(float x, float y)
	{
		if (_shots <= 0)
		{
			return false;
		}

		Vector2 start = new Vector2(_SLINGSHOT_X, _SLINGSHOT_Y);
		float angle = Mathf.Atan2(y - start.y, x - start.x);
		List<Bullet> free = _bullets.FindAll(b => b._state == BulletState.HIDDEN);

		switch (_powerBulletType)
		{
		case PowerBulletType.DUAL:
			Throw(free, 0, start, angle, 0);
			Throw(free, 1, start, angle, _VOLLEY_DELAY);
			break;
		case PowerBulletType.TRIPLE:
			Throw(free, 0, start, angle, 0);
			Throw(free, 1, start, angle, _VOLLEY_DELAY);
			Throw(free, 2, start, angle, _VOLLEY_DELAY * 2);
			break;
		case PowerBulletType.SCATTER:
			Throw(free, 0, start, angle - _SCATTER_ANGLE, 0);
			Throw(free, 1, start, angle, 0);
			Throw(free, 2, start, angle + _SCATTER_ANGLE, 0);
			break;
		default:
			Throw(free, 0, start, angle, 0);
			break;
		}

		_shots--;
		_slingShotUI.UpdateShots(_shots);
		AppManager.GetInstance().PlaySFX("slingshot", false);
		return true;
	}

	private void Throw(List<Bullet> free, int index, Vector2 start, float angle, float delay)
	{
		if (index < free.Count)
		{
			free[index].SetTarget(start, angle, delay);
		}
	}

	public void Update(float dt)
	{
		_time += dt;
		ReleaseZombies();

		List<Zombie> zombies = ZombieManager.GetInstance()._zombieList;
		for (int i = 0; i < zombies.Count; i++)
		{
			Zombie zombie = zombies[i];
			if (zombie._state == ZombieStateType.INGAME_IDLE && zombie._parachute._state == ParachuteState.FLYING && zombie._moveEntity._position.y <= _HOUSE_Y)
			{
				zombie.SetState(ZombieStateType.ESCAPED);
				zombie.Hide();
				ZombieManager.GetInstance().ZombieEscapedStoneDef();
			}
		}

		for (int i = 0; i < _bullets.Count; i++)
		{
			Bullet bullet = _bullets[i];
			bullet.UpdateBullet();

			if (bullet.IsThrown())
			{
				Vector2 pos = bullet.GetPosition();
				Zombie zombie = ZombieManager.GetInstance().GetHitZombie(pos.x, pos.y);
				if (zombie != null && zombie._state == ZombieStateType.INGAME_IDLE && zombie._parachute._state == ParachuteState.FLYING)
				{
					bullet.SetExplosion();
					HitZombie(zombie);
				}
			}
		}
	}

	/// <summary>
	/// Zombies come down in queue order, each once its arrival time is reached.
	/// </summary>
	private void ReleaseZombies()
	{
		List<Zombie> zombies = ZombieManager.GetInstance()._zombieList;
		while (_nextZombie < zombies.Count && zombies[_nextZombie]._queueData._arrivalTime <= _time)
		{
			Zombie zombie = zombies[_nextZombie];
			float x = Random.Range(150f, GlobalVariables.SCREENWIDTH - 150f);
			zombie._parachute._state = ParachuteState.FLYING;
			zombie._moveEntity.SetPosition(x, _DROP_Y);
			zombie._moveEntity._speed = _DROP_SPEED;
			zombie.SetState(ZombieStateType.INGAME_IDLE);
			zombie.SetVisible(true);
			zombie.GoToPoint(x, _HOUSE_Y);
			_nextZombie++;
		}
	}

	/// <summary>
	/// A stone on a parachute: the last life brings the zombie down, as the crash of all zombies
	/// does for one, and pays its fee.
	/// </summary>
	private void HitZombie(Zombie zombie)
	{
		if (!zombie._parachute.Hit())
		{
			return;
		}

		zombie.PlayAnimation("dazed", null, true);
		zombie._moveEntity.Stop();
		zombie._moveEntity._path.Clear();
		zombie._moveEntity._speed = 600f;
		zombie.GoToPoint(zombie._moveEntity._position.x, -350f);
		zombie.EmptyHealthBar();
		zombie.SetState(ZombieStateType.FINISHED);
		LevelManager.GetInstance().AddScore(zombie._data._pay, true);
		ZombieManager.GetInstance().ShowMysteryCrate(zombie);
	}

	public void Destroy()
	{
		if (_bullets != null)
		{
			for (int i = 0; i < _bullets.Count; i++)
			{
				_bullets[i].Destroy();
			}
		}
		_bullets = null;
		_slingShotUI = null;
		if (_gameObject != null)
		{
			GameObject.Destroy(_gameObject);
		}
		_gameObject = null;
		SINGLE_INSTANCE = null;
	}
}
