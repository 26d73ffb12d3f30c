/*
 * Loads a particle prefab by file name, starts it hidden, and layers a pause flag over play and
 * stop. _play records whether the effect is wanted, and _wasPlaying lets SetPause resume the
 * effect once the pause ends.
 */
using UnityEngine;

public class GMParticles
{
    public GameObject _gameObject;
    public ParticleSystem _particleSytem;
    private bool _paused;
    private bool _play;
    private bool _wasPlaying;

    public GMParticles(string filename)
    {
        _gameObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Particles/" + filename));
        Assertion.AssertNotNull(_gameObject, filename);
        _particleSytem = _gameObject.GetComponent<ParticleSystem>();
        Assertion.AssertNotNull(_particleSytem, filename + " particles");
        // Starts inactive, so nothing emits until Play activates it.
        _gameObject.SetActiveRecursively(false);
        _paused = false;
        _play = false;
        _wasPlaying = false;
    }

    public void Play()
    {
        if (!_gameObject.active)
        {
            _gameObject.SetActiveRecursively(true);
        }
        _play = true;
        if (!_paused)
        {
            // Passing true also plays child particle systems.
            _particleSytem.Play(true);
        }
        else
        {
            // Recorded for the unpause to start it.
            _wasPlaying = true;
        }
    }

    public void Stop()
    {
        _play = false;
        _particleSytem.Stop();
    }

    public void SetPause(bool pauseValue)
    {
        _paused = pauseValue;
        if (_paused && _play)
        {
            _wasPlaying = _particleSytem.isPlaying;
            _particleSytem.Pause(true);
        }
        else if (_wasPlaying)
        {
            _particleSytem.Play(true);
            if (!_play)
            {
                _particleSytem.Stop();
            }
        }
    }
}
