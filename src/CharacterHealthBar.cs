/*
 * Shows a character's lives as 1 to 5 fill images in an instantiated healthbar prefab, each
 * animated by an attached HealthScaler. SetHealth clamps the new value and starts scaling up the
 * gained bars or scaling down the lost ones. The first bar raises _healthEmptyEvent when it
 * empties. With recharge on, the owner's Update calls count down a delay and then refill one bar
 * at a time: each filled bar calls IncrementRechargeHealth, which starts the next bar until all
 * are full and then hides the bar.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterHealthBar
{
    private GameObject _gameObject;
    private bool _withRecharge;

    /// <summary>
    /// Clamped to 1..5; it also picks the prefab healthbar1 to healthbar5, which the constructor
    /// expects to have children fill_1 to fill_N.
    /// </summary>
    private int _numMaxLife = 1;

    private int _numCurrentLife = 1;
    /// <summary>
    /// Seconds to refill the whole bar. Each recharged bar takes this divided by _numMaxLife, e.g.
    /// 20 / 4 = 5 seconds. SetWithRecharge replaces this default.
    /// </summary>
    private float _rechargeTime = 20f;
    private float _rechargeDelay = 10f;

    private List<HealthScaler> _healthBarScalers;

    public delegate void HealthEmptyEvent();
    public HealthEmptyEvent _healthEmptyEvent;

    public CharacterHealthBar(int life)
    {
        int maxHealth = 5;

        _numMaxLife = Mathf.Clamp(life, 1, maxHealth); // max of 5 bars
        _numCurrentLife = _numMaxLife;

        _gameObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/healthbar" + _numMaxLife));
        _gameObject.name = "healthbar" + _numMaxLife;

        _healthBarScalers = new List<HealthScaler>();
        
        float healthscaletime = 6f;
        // The test uses the raw life argument, so a life of 0, clamped to one bar, keeps a speed
        // of 6.
        if (life == 1)
        {
            healthscaletime = 8f;
        }


        // attach a health scaler to each fill image and set its scale speed
        for (int i = 1; i <= _numMaxLife; i++)
        {
            Transform fill_image = _gameObject.transform.FindChild("fill_" + i);
            HealthScaler healthbar_img = fill_image.gameObject.AddComponent<HealthScaler>();
            healthbar_img.SetScaleSpeed(healthscaletime);

            _healthBarScalers.Add(healthbar_img);
        }
    }

    public GameObject GetGameObject()
    {
        return _gameObject;
    }

    public int GetHealth()
    {
        return _numCurrentLife;
    }

    public void SetHealth(int health, bool recharge = false)
    {
        // don't allow setting lower than 0, higher than max
        health = Mathf.Clamp(health, 0, _numMaxLife);

        if (_numCurrentLife == health) return; // if it's the same number of lives, don't do anything

        if (_numCurrentLife < health)
        {
            // state a gaining a life
            for (int i = (_numCurrentLife); i <= _healthBarScalers.Count; i++)
            {
                if (i >= health) break;
                HealthScaler healthscaler = _healthBarScalers[i];

                if (recharge)
                {
                    healthscaler.StartScalingUpWithTime(_rechargeTime / _numMaxLife);
                    healthscaler._healthFilledEvent = IncrementRechargeHealth;
                }
                else
                {
                    healthscaler.StartScalingUp();
                }
            }
        }
        else
        {
            // state of losing a life
            for (int i = _numCurrentLife - 1; i >= health; i--)
            {
                HealthScaler healthscaler = _healthBarScalers[i];
                healthscaler.StartScalingDown();

                if (i == 0)
                {
                    // Only reaching zero empties the first bar, which alone raises the empty event
                    // when it finishes.
                    healthscaler._healthEmptyEvent = TriggerEmptyHealth;
                }
            }
        }

        // The count changes at once; the bars only catch up as their animations run.
        _numCurrentLife = health;
    }

    /// <summary>
    /// Changes the count without touching any bar animation or event.
    /// </summary>
    public void ForceSetHealth(int health)
    {
        // don't allow setting lower than 0, higher than max
        health = Mathf.Clamp(health, 0, _numMaxLife);

        _numCurrentLife = health;
    }

    // event when health empties
    public void TriggerEmptyHealth()
    {
        if (_healthEmptyEvent != null)
        {
            _healthEmptyEvent();
        }
    }

    public void SetVisible(bool visible)
    {
        _gameObject.SetActiveRecursively(visible);
    }

    public void SetWithRecharge(bool recharge)
    {
        _withRecharge = recharge;
        _rechargeDelay = GMDataManager.GetInstance().GetGameConstant("bonnie_rechargedelay");
        _rechargeTime = GMDataManager.GetInstance().GetGameConstant("bonnie_healtime");
    }

    // directly increase by 1
    public void IncrementHealth()
    {
        if (_numCurrentLife >= _numMaxLife)
        {
            _numCurrentLife = _numMaxLife;
            return;
        }

        SetHealth(_numCurrentLife + 1);
    }

    // used for recharge timer
    public void IncrementRechargeHealth()
    {
        // clear out delegates
        for (int i = 0; i < _healthBarScalers.Count; i++)
        {
            _healthBarScalers[i]._healthFilledEvent = null;
        }

        // SetHealth raised _numCurrentLife when the bar started filling, so a full count here
        // means the last recharged bar has finished; the whole bar then hides.
        if (_numCurrentLife == _numMaxLife)
        {
            SetVisible(false);
            return;
        }
        else
        {
            SetHealth(_numCurrentLife+1, true);
        }
    }

    public void DecrementHealth(int decrease=1)
    {
        // Taking damage restarts the recharge delay, so Update waits the full delay again before
        // refilling.
        _rechargeDelay = GMDataManager.GetInstance().GetGameConstant("bonnie_rechargedelay");

        if (_numCurrentLife <= 0)
        {
            _numCurrentLife = 0;
            return;
        }

        SetHealth(_numCurrentLife - decrease);
    }

    public void ResetHealth()
    {
        // reset all the health bar scalers, clear out any delegates
        for (int i = 0; i < _healthBarScalers.Count; i++)
        {
            HealthScaler h = _healthBarScalers[i];
            h._healthEmptyEvent = null;
            h._healthFilledEvent = null;
            h.Reset();
        }
        SetVisible(true);
        _numCurrentLife = _numMaxLife;
    }

    public void ResetHealthHidden()
    {
        // In this class only the first bar is given an empty event, so clearing it there is
        // enough.
        _healthBarScalers[0]._healthEmptyEvent = null;
        for (int i = 0; i < _healthBarScalers.Count; i++)
        {
            HealthScaler h = _healthBarScalers[i];
            h.ResetHidden();
        }

        ForceSetHealth(_numMaxLife);
    }

    public void Update(float delta)
    {
        if (_gameObject.active && _withRecharge)
        {
            // The delay starts one refill step when it crosses zero; the filled callbacks then
            // continue the chain. It does not restart until DecrementHealth sets a new delay, and
            // at zero lives nothing recharges.
            if (_rechargeDelay > 0)
            {
                _rechargeDelay -= delta;
                if (_rechargeDelay <= 0)
                {
                    if (_numCurrentLife > 0)
                    {
                        SetHealth(_numCurrentLife + 1, true);
                    }
                }
            }
        }
    }
}
