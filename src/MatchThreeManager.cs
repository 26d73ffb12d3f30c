/*
 * Runs one match-three chase level. A lazily created single instance loads the level data, then
 * the Prepare methods build the grid, track, heroes, maniac, mini zombies, health bars, background
 * and a fixed projectile pool from prefabs. Matches reported by the grid reach ItemsMatched, which
 * clears an attacking zombie, throws a pooled projectile, or queues the match until a projectile
 * returns. Update, fed a time delta each frame, moves the heroes forward, moves the maniac toward
 * them or along a knock-back, resolves projectile hits and ticks zombie timers. LoadLevel must
 * come first, PrepareHeroes before PrepareManiac and PrepareZombies, and PrepareRecap before
 * TrackEnd can run.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MatchThreeManager
{
	/// <summary>
	/// Created on the first GetInstance call and then reused; LoadLevel resets the per-level values
	/// on this same instance.
	/// </summary>
	private static MatchThreeManager SINGLE_INSTANCE = null;
	public static MatchThreeManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new MatchThreeManager();
		}
		
		return SINGLE_INSTANCE;
	}
	
	/// <summary>
	/// Raised by TrackEnd with the win flag once a level ends.
	/// </summary>
	public MatchThreeManager.GameEnd _OnEnd;
	
	private bool _paused;
	private MatchThreeBackgrounds _backgrounds;
	private MatchThreeGrid _grid;
	private MatchThreeTrack _track;
	private MatchThreeHeroes _heroes;
	private MatchThreeManiac _maniac;
	private MatchThreeHealthBar _heroHP;
	private MatchThreeHealthBar _maniacHP;
	private Match3Summary _match3Recap;
	
	private MatchThreeData _levelData;
	
	/// <summary>
	/// Each projectile sits in either _projectilePool or _activeProjectiles. The total is fixed at
	/// maxProjectilesActive by PrepareProjectiles.
	/// </summary>
	private List<MatchThreeProjectile> _projectilePool;
	private List<MatchThreeProjectile> _activeProjectiles;
	/// <summary>
	/// Parallel lists: the same index holds the type and match count of a match that arrived while
	/// the pool was empty.
	/// </summary>
	private List<MatchThreeObjType> _queuedProjectileTypes;
	private List<int> _queuedProjectileLevel;
	
	/// <summary>
	/// Every zombie built for the level, ticked each frame in LOCA mode. _idleZombies and
	/// _activeZombies split these, and _activeZombies is the defending and attacking lists
	/// together.
	/// </summary>
	private List<MatchThreeZombie> _locamodeZombies;
	
	// Current Status
	private float _currentPosition;
	private float _currentSpeed;
	
	/// <summary>
	/// Gap between maniac and heroes, from 0, where the maniac strikes, up to maniacMaxDistance.
	/// </summary>
	private float _maniacDistance;
	private float _maniacSpeed;
	private bool _maniacStunned;
	/// <summary>
	/// Knock-back state: while stunned the distance slides from the starting to the target stun
	/// distance over _maniacStunTime seconds.
	/// </summary>
	private float _maniacStunTimeLeft;
	private float _maniacStunTime;
	private float _maniacStartingStunDistance;
	private float _maniacTargetStunDistance;
	
	private bool _useMiniZombies;
	private List<MatchThreeZombie> _idleZombies;
	private List<MatchThreeZombie> _activeZombies;
	
	private List<MatchThreeZombie> _defendingZombies;
	private List<MatchThreeZombie> _attackingZombies;
	
	private int _cashEarned;
	
	// METHODS
	public void LoadLevel(int level)
	{
		// Resets speed, maniac gap, stun, pause and cash for a fresh run; the scene objects are
		// built afterwards by the Prepare methods.
		_levelData = new MatchThreeData();
		_levelData.Load(level);
		
		_currentPosition = 0;
		_currentSpeed = _levelData.startingSpeed;
		_maniacDistance = _levelData.maniacStartingDistance;
		_maniacSpeed = _levelData.maniacSpeed;
		_maniacStunTime = 0;
		_maniacStunned = false;
		
		_paused = false;
		
		_cashEarned = 0;
	}
	
	public string GetAmbientSound()
	{
		// Any unlisted type falls through to the wagon sound. TrackEnd stops the ambient loop by
		// this same name.
		switch(_levelData.vehicleType)
		{
			default:
			case MatchThreeWagonType.WAGON:
				return "ambient_carriage";
			case MatchThreeWagonType.TRAIN:
				return "ambient_train";
			case MatchThreeWagonType.PLANE:
				return "ambient_plane";
			case MatchThreeWagonType.BOAT:
				return "ambient_boat";
		}
	}
	
	public void PrepareRecap()
	{
		_match3Recap = new Match3Summary();
		_match3Recap._OnReplay = new Match3Summary.Match3ReplayEvent(Replay);
		
		UIManager.GetInstance().AddWindow(_match3Recap);
	}
	
	public void PrepareGrid()
	{
		GameObject gridGO = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/Grid"));
		gridGO.name = "MatchThreeGrid";
		
		_grid = gridGO.GetComponent<MatchThreeGrid>();
		_grid.Initialize( _levelData );
		// Routes every match the grid reports into ItemsMatched.
		_grid.OnThrow = new MatchThreeGrid.ThrowObject(ItemsMatched);
	}
	
	public void PrepareTrack()
	{
		GameObject trackGO = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/Track"));
		trackGO.name = "MatchThreeTrack";
		
		_track = trackGO.GetComponent<MatchThreeTrack>();
		_track.Initialize(_levelData);
		
		// Hero progress starts at 0, and the maniac marker at its starting fraction, e.g. 30 of a
		// 60 maximum gives 0.5.
		_track.UpdateTrackPosition(0, _levelData.maniacStartingDistance/_levelData.maniacMaxDistance);
	}
	
	public void PrepareHeroes()
	{
		string heroes = string.Empty;
		switch (_levelData.vehicleType)
		{
			case MatchThreeWagonType.WAGON:
				heroes = "Heroes_Wagon";
				break;
			case MatchThreeWagonType.TRAIN:
				heroes = "Heroes_Train";
				break;
			case MatchThreeWagonType.PLANE:
				heroes = "Heroes_Plane";
				break;
			case MatchThreeWagonType.BOAT:
				heroes = "Heroes_Boat";
				break;
		}
		
		GameObject gameObj = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/" + heroes));
		gameObj.name = "Heroes";
		
		_heroes = gameObj.GetComponent<MatchThreeHeroes>();
		_heroes.Initialize();
	}
	
	public void PrepareManiac()
	{
		string maniac = string.Empty;
		switch (_levelData.maniacType)
		{
			case MatchThreeManiacType.WALKING:
				maniac = "Maniac_Walking";
				break;
			case MatchThreeManiacType.FLYING:
				maniac = "Maniac_Flying";
				break;
		}
		
		GameObject gameObj = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/" + maniac));
		gameObj.name = "GraveManiac";
		
		_maniac = gameObj.GetComponent<MatchThreeManiac>();
		// Reads the heroes' local x, so PrepareHeroes has to run first.
		_maniac.Initialize(gameObj.transform.localPosition.x, _heroes.gameObject.transform.localPosition.x, _levelData);
	}
	
	public void PrepareZombies()
	{
		//Locamode Zombies
		_locamodeZombies = new List<MatchThreeZombie>();
		_idleZombies = new List<MatchThreeZombie>();
		
		// The maniac's array sets the count, and the heroes' entry at the same index is paired
		// with it, so the heroes need at least as many entries.
		for (int i = 0; i < _maniac._miniZombies.Length; ++i)
		{
			Assertion.AssertNotNull(_heroes._miniZombies[i], "Hero mini zombie sprites");
			MatchThreeZombie thisZombie = new MatchThreeZombie(_maniac._miniZombies[i], _heroes._miniZombies[i]);
			thisZombie._OnTimerEnded = new MatchThreeZombie.MatchThreeZombieEvent(OnZombieTimerEnded);
			_locamodeZombies.Add(thisZombie);
			_idleZombies.Add(thisZombie);
		}
		
		// Zombies are built in every mode, but only LOCA mode starts their timers and ticks them
		// in Update.
		_useMiniZombies = PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.LOCA;
		
		_activeZombies = new List<MatchThreeZombie>();
		_defendingZombies = new List<MatchThreeZombie>();
		_attackingZombies = new List<MatchThreeZombie>();
		
		if (_useMiniZombies)
		{
			// Only the head of the idle list carries a spawn timer; OnZombieTimerEnded passes it
			// on to the next idle zombie.
			_idleZombies[0].Reset(_levelData.miniZombieSpawnTime);
		}
	}
	
	public void PrepareHealthBars()
	{
		GameObject playerHealth = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/Heroes_HP"));
		playerHealth.name = "HeroesHP";
		
		_heroHP = playerHealth.GetComponent<MatchThreeHealthBar>();
		_heroHP.Load( _levelData.heroHealth, Language.Get("MATCH3_HERO_" + _levelData.vehicleType.ToString()) );
		
		GameObject maniacHealth = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/Maniac_HP"));
		maniacHealth.name = "ManiacHP";
		
		_maniacHP = maniacHealth.GetComponent<MatchThreeHealthBar>();
		_maniacHP.Load(_levelData.maniacHealth, Language.Get("MATCH3_MANIAC_" + _levelData.maniacType.ToString()));
		
		if (_levelData.goal == MatchThreeEndType.FINISH_LINE)
		{
			_maniacHP.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void PrepareBackground()
	{
		GameObject background = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/Background"));
		background.name = "Background";
		
		GameObject backgroundGo = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/BG_" + _levelData.trackType));
		backgroundGo.name = "MovingBackgrounds";
		
		_backgrounds = backgroundGo.GetComponent<MatchThreeBackgrounds>();
		_backgrounds.Initialize(_levelData.screenDistance);
	}
	
	public void PrepareProjectiles()
	{
		_projectilePool = new List<MatchThreeProjectile>();
		_activeProjectiles = new List<MatchThreeProjectile>();
		_queuedProjectileTypes = new List<MatchThreeObjType>();
		_queuedProjectileLevel = new List<int>();
		
		for (int i = 0; i < _levelData.maxProjectilesActive; ++i)
		{
			GameObject gameObj = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MatchThree/Projectile"));
			gameObj.name = "Projectile_" + (i+1);
			
			MatchThreeProjectile proj = gameObj.GetComponent<MatchThreeProjectile>();
			proj.Initialize();
			
			_projectilePool.Add(proj);
		}
	}
	
	/// <summary>
	/// Timer-driven cycle: HIDDEN becomes DEFENDING after the spawn time, DEFENDING becomes
	/// ATTACKING after the attack time, and ATTACKING hurts the heroes each time the damage time
	/// runs out.
	/// </summary>
	public void OnZombieTimerEnded(MatchThreeZombie zombie)
	{
		switch (zombie.CurrentState)
		{
			case MatchThreeZombie.State.HIDDEN:
				zombie.SetState(MatchThreeZombie.State.DEFENDING);
				zombie.Reset(_levelData.miniZombieAttackTime);
				_idleZombies.Remove(zombie);
				_activeZombies.Add(zombie);
				_defendingZombies.Add(zombie);
				
				// Starts the next spawn only below the cap. With a cap of 2, the first spawn
				// leaves 1 active and restarts the timer; the second reaches 2 and no timer runs.
				if (_activeZombies.Count < _levelData.miniZombieMaxCount && _idleZombies.Count > 0)
				{
					_idleZombies[0].Reset(_levelData.miniZombieSpawnTime);
				}
				break;
			case MatchThreeZombie.State.DEFENDING:
				zombie.SetState(MatchThreeZombie.State.ATTACKING);
				zombie.Reset(_levelData.miniZombieDamageTime);
				_defendingZombies.Remove(zombie);
				_attackingZombies.Add(zombie);
				break;
			case MatchThreeZombie.State.ATTACKING:
				zombie.Reset(_levelData.miniZombieDamageTime);
				OnHeroHit(_levelData.miniZombieDamage, _levelData.miniZombieSpeedLost, false);
				break;
		}
	}
	
	/// <summary>
	/// Health is clamped at 0. TrackEnd fires before the speed loss and hit animation, so those
	/// still apply on the losing hit.
	/// </summary>
	private void OnHeroHit(int damage, float speedLost, bool maniacKnockBack)
	{
		AppManager.GetInstance().PlaySFX("carriage_crash", false);
		
		_heroHP._health -= damage;
		if (_heroHP._health < 0)
		{
			_heroHP._health = 0;
		}
		_heroHP.UpdateHealtBar();
		
		// Only the maniac's own strike knocks it back; zombie attacks pass false.
		if (maniacKnockBack)
		{
			OnManiacMoveBack(_levelData.maniacAttackKnockBack, _levelData.maniacAttackPause);
		}
		
		if (_heroHP._health <= 0)
		{
			TrackEnd(false);
		}
		
		_currentSpeed -= speedLost;
		if (_currentSpeed < 0)
		{
			_currentSpeed = 0.0f;
		}
		
		_heroes.SetHit();
	}
	
	private void OnManiacHit(int damage)
	{
		// A defending zombie absorbs the projectile: it goes back to hidden, the maniac takes no
		// damage, and the knock-back shrinks.
		if (_defendingZombies.Count > 0)
		{
			MatchThreeZombie zombie = _defendingZombies[0];
			_activeZombies.Remove(zombie);
			_defendingZombies.Remove(zombie);
			_idleZombies.Add(zombie);
			zombie.SetState(MatchThreeZombie.State.HIDDEN);
			// The spawn timer runs on _idleZombies[0] only. None was running if the list was empty
			// before this zombie came back (a count of exactly 1) or if the active zombies were at
			// miniZombieMaxCount; then one has to be started. Otherwise the head already has it.
			if (_idleZombies.Count == 1 || _activeZombies.Count == _levelData.miniZombieMaxCount - 1)
			{
				_idleZombies[0].Reset(_levelData.miniZombieSpawnTime);
			}
			
			// Both knock-back and pause scale by miniZombieKnockbackBlock, e.g. 10 units and 2
			// seconds with a factor of 0.5 become 5 units and 1 second.
			OnManiacMoveBack(_levelData.maniacDamagedKnockBack * _levelData.miniZombieKnockbackBlock, _levelData.maniacDamagedPause * _levelData.miniZombieKnockbackBlock);
			AppManager.GetInstance().PlaySFX("maniac_block", false);
		}
		else
		{
			OnManiacMoveBack(_levelData.maniacDamagedKnockBack, _levelData.maniacDamagedPause);
			AppManager.GetInstance().PlaySFX("grave_maniac", false);
			
			// Maniac health only drops under the KILL_MANIAC goal; on FINISH_LINE levels hits only
			// push the maniac back, and its bar is hidden.
			if (_levelData.goal == MatchThreeEndType.KILL_MANIAC)
			{
				_maniacHP._health -= damage;
				if (_maniacHP._health <= 0)
				{
					_maniacHP._health = 0;
				}
				_maniacHP.UpdateHealtBar();
				
				if (_maniacHP._health <= 0)
				{
					TrackEnd(true);
					AchievementManager.GetInstance().Trigger(AchievementTriggerType.MA3_KILL);
				}
			}
		}
	}
	
	/// <summary>
	/// Clamps the target to maniacMaxDistance, e.g. max 60, current 55 and a push of 10 give 5. A
	/// new hit while stunned restarts the slide from the current distance.
	/// </summary>
	private void OnManiacMoveBack(float distance, float stunTime)
	{
		if (distance + _maniacDistance > _levelData.maniacMaxDistance)
		{
			distance = _levelData.maniacMaxDistance - _maniacDistance;
		}
		
		_maniacStunned = true;
		_maniacStunTime = stunTime;
		_maniacStunTimeLeft = stunTime;
		_maniacStartingStunDistance = _maniacDistance;
		_maniacTargetStunDistance = _maniacDistance + distance;
		
		_maniac.PlayHit();
	}
	
	/// <summary>
	/// Match priority: first clear the oldest attacking zombie, otherwise throw from the pool,
	/// otherwise queue the match.
	/// </summary>
	public void ItemsMatched(MatchThreeObjType type, int matchCount)
	{
		if (_attackingZombies.Count > 0)
		{
			MatchThreeZombie zombie = _attackingZombies[0];
			_activeZombies.Remove(zombie);
			_attackingZombies.Remove(zombie);
			_idleZombies.Add(zombie);
			zombie.SetState(MatchThreeZombie.State.HIDDEN);
			// Same spawn-timer restart rule as in OnManiacHit.
			if (_idleZombies.Count == 1 || _activeZombies.Count == _levelData.miniZombieMaxCount - 1)
			{
				_idleZombies[0].Reset(_levelData.miniZombieSpawnTime);
			}
		}
		else if (_projectilePool.Count > 0)
		{
			int damage = 0;
			// Tiers by match size: up to 3, exactly 4, and 5 or more each set damage and add their
			// gold constant. Cash is only earned when a projectile is thrown, not when a match
			// clears a zombie or is queued.
			if (matchCount <= 3)
			{
				damage = _levelData.level1Damage;
				_cashEarned += GMDataManager.GetInstance().GetGraveyardConstant("match3_gold3");
			}
			else if (matchCount == 4)
			{
				damage = _levelData.level2Damage;
				_cashEarned += GMDataManager.GetInstance().GetGraveyardConstant("match3_gold4");
			}
			else if (matchCount >= 5)
			{
				damage = _levelData.level3Damage;
				_cashEarned += GMDataManager.GetInstance().GetGraveyardConstant("match3_gold5");
			}
			
			// Takes the pool head and moves it to the active list.
			_projectilePool[0].ThrowObject(type, matchCount, damage);
			_activeProjectiles.Add(_projectilePool[0]);
			_projectilePool.RemoveAt(0);
		}
		else
		{
			_queuedProjectileTypes.Add(type);
			_queuedProjectileLevel.Add(matchCount);
		}
	}
	
	public void TrackEnd(bool win)
	{
		// Stops the ambient loop and hides the grid. The score is the cash earned on a win and 0
		// on a loss.
		AppManager.GetInstance().StopSFX(GetAmbientSound());
		_grid.HideGrid();
		
		if (win)
		{
			LevelManager.GetInstance()._totalScore = _cashEarned;
			AppManager.GetInstance().PlaySFX("level_win", false);
		}
		else
		{
			LevelManager.GetInstance()._totalScore = 0;
			AppManager.GetInstance().PlaySFX("level_fail", false);
		}
		
		// Needs PrepareRecap to have built the summary and _OnEnd to be assigned.
		_match3Recap.InitializeSummary(win, _levelData.goal);
		_OnEnd(win);
	}
	
	public void Replay()
	{
		UIManager.GetInstance().Reset();
		
		// Clears the UI windows and reloads the match-three scene for the same town.
		LevelManager.GetInstance().GoToMatch3( _levelData.townID );
	}
	
	/// <summary>
	/// Input goes straight to the grid; the returned flag comes from the grid unchanged.
	/// </summary>
	public bool MouseDown(float x, float y)
	{
		return _grid.MouseDown(x,y);
	}
	
	public bool MouseUp(float x, float y)
	{
		return _grid.MouseUp(x,y);
	}
	
	public void MouseMove(float x, float y)
	{
		_grid.MouseMove(x,y);
	}
	
	public void PlayEntranceAnimation(GMAnimation.GMAnimationEvent OnEntranceEnded)
	{
		_heroes.StartEntrance();
		_maniac.StartEntrance( OnEntranceEnded );
	}
	
	public void PlayIdleAnimations()
	{
		_maniac.StartPostIntro();
	}
	
	public void PlayLoseAnimation()
	{
		_heroes.PlayLoseAnimation();
		_maniac.PlayWinAnimation();
	}
	
	public void PlayWinAnimation()
	{
		_heroes.PlayWinAnimation();
		_maniac.PlayLoseAnimation();
	}
	
	public void PlayManiacDodgeAnimation( MatchThreeProjectileType projectileType )
	{
		_maniac.PlayDodge();
		AppManager.GetInstance().PlaySFX("maniac_dodge", false);
	}
	
	/// <summary>
	/// Does nothing while paused. The frame distance uses the speed before this frame's
	/// acceleration, which only takes effect next frame.
	/// </summary>
	public void Update(float delta)
	{
		if(_paused)
			return;
		
		float distance = _currentSpeed * delta;
		_currentPosition += distance;
		
		UpdateDistance(delta);
		UpdateManiac(delta);
		
		// Both markers are fractions, e.g. position 250 of a 1000 track gives 0.25.
		_track.UpdateTrackPosition(_currentPosition/_levelData.distance, _maniacDistance/_levelData.maniacMaxDistance );
		_backgrounds.UpdatePositions(distance);
		UpdateProjectiles();
	
		if (_useMiniZombies)
		{
			foreach(MatchThreeZombie zombie in _locamodeZombies)
			{
				zombie.Update(delta);
			}
		}
	}
	
	private void UpdateDistance(float delta)
	{
		//Acceleration
		_currentSpeed += _levelData.acceleration * delta;
		if (_currentSpeed >= _levelData.maxSpeed)
		{
			_currentSpeed = _levelData.maxSpeed;
		}
		
		//End Track
		if (_levelData.goal == MatchThreeEndType.FINISH_LINE && _currentPosition >= _levelData.distance)
		{
			// Reaching the track length on a FINISH_LINE level counts as a win.
			TrackEnd(true);
			AchievementManager.GetInstance().Trigger(AchievementTriggerType.MA3_ESCAPE);
		}
	}
	
	private void UpdateManiac(float delta)
	{
		if(_maniacStunned)
		{
			_maniacStunTimeLeft -= delta;
			if(_maniacStunTimeLeft <= 0)
			{
				_maniacStunned = false;
				_maniacStunTimeLeft = 0;
				_maniacStunTime = 0;
				_maniacDistance = _maniacTargetStunDistance;
			}
			else
			{
				// Linear slide as the time left falls, e.g. start 20, target 30, 1 second stun
				// with 0.25 left gives 30 - 10 * 0.25 = 27.5. A stun time of 0 snaps to the target
				// on the first tick and never reaches this division.
				_maniacDistance = _maniacTargetStunDistance - (_maniacTargetStunDistance - _maniacStartingStunDistance) * (_maniacStunTimeLeft / _maniacStunTime);
			}
		}
		else
		{		
			// Closes in at maniacSpeed. At 0 it strikes, and the knock-back from OnHeroHit stuns
			// it and moves it away again.
			_maniacDistance -= _maniacSpeed * delta;
			
			//Damage Player
			if (_maniacDistance <= 0)
			{
				_maniacDistance = 0;
				OnHeroHit(_levelData.maniacDamage, _levelData.speedLossOnHit, true);
			}
		}
		
		_maniac.UpdateManiacPosition(_maniacDistance/_levelData.maniacMaxDistance);
		_maniac.UpdateDodgeRecovery(delta);
	}
	
	private void UpdateProjectiles()
	{
		// Runs backwards because ResetProjectile removes entries during the loop; a queued throw
		// appended at the end is not visited until next frame.
		for (int i = _activeProjectiles.Count - 1; i >= 0; --i)
		{
			MatchThreeProjectile proj = _activeProjectiles[i];
			
			if (!proj.IsPlaying)
			{
				// A projectile whose flight ended without a hit goes back to the pool.
				proj.Reset();
				ResetProjectile(proj);
			}
			else if (_maniac.HitTest(proj.GetPosition()))
			{
				// A hit or a dodge both end the projectile's flight and return it to the pool.
				if (_maniac.DodgeTest(proj.Type))
				{
					PlayManiacDodgeAnimation(proj.Type);
				}
				else
				{
					proj.SetHit();
					AppManager.GetInstance().PlaySFX(proj.SFX, false);
					OnManiacHit(proj.Damage);
				}
				ResetProjectile(proj);
			}
		}
	}
	
	private void ResetProjectile(MatchThreeProjectile projectile)
	{
		// The projectile returns to the pool before the queue is drained, so a waiting match can
		// throw it at once.
		_projectilePool.Add(projectile);
		_activeProjectiles.Remove(projectile);
		if (_queuedProjectileTypes.Count > 0)
		{
			// The replayed match may clear an attacking zombie instead of throwing, which leaves
			// the projectile in the pool.
			ItemsMatched(_queuedProjectileTypes[0], _queuedProjectileLevel[0]);
			_queuedProjectileTypes.RemoveAt(0);
			_queuedProjectileLevel.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Stops Update and forwards the pause to the hero and maniac animations.
	/// </summary>
	public void SetPause(bool pause)
	{
		_paused = pause;
		_heroes.SetPause(pause);
		_maniac.SetPause(pause);
	}
	
	public void Destroy()
	{
		// Empties the zombie and projectile bookkeeping lists.
		_locamodeZombies.Clear();
		_idleZombies.Clear();
		_attackingZombies.Clear();
		_defendingZombies.Clear();
		_projectilePool.Clear();
		_activeProjectiles.Clear();
		_queuedProjectileTypes.Clear();
		_queuedProjectileLevel.Clear();
	}
	
	public delegate void OnHit(int damage);
	/// <summary>
	/// Signature for _OnEnd; the argument is true on a win.
	/// </summary>
	public delegate void GameEnd(bool winFlag);
}
