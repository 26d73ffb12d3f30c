/*
 * Keeps persistent audio playback for the game. It uses one background-music object that Update
 * fades, one reused source for looped effects, and a container of one-shot AudioSources that each
 * remove themselves after their clip's length. Asking for music while a track object exists queues
 * the request: the old track fades out over 0.75 seconds, its object is destroyed, then the queued
 * track starts and fades in over 0.4 seconds. Volumes come from AppManager, and any volume of zero
 * or less mutes. Effect clips are cached by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private const float FADE_OUT_TIME = 0.75f;

    private const float FADE_IN_TIME = 0.4f;

    private Dictionary<string, float> _bgmtimestamps = new Dictionary<string, float>();

    private GameObject _iListner;

    /// <summary>
    /// A non-null value makes PlayBGM queue its request instead of playing at once. Awake creates
    /// this object, so even the first track goes through a fade-out and then starts from the queue.
    /// </summary>
    private GameObject _bgmInstance;

    private GameObject _sfxInstance;

    private GameObject _oneShotSFXInstance;

    private GameObject _soundPrefab = (GameObject)Resources.Load("GMPrefabs/SoundPrefab");

    /// <summary>
    /// Failed loads are cached as null, so a missing clip logs an error on every call without being
    /// loaded again.
    /// </summary>
    private Dictionary<string, AudioClip> _SFXlist = new Dictionary<string, AudioClip>();

    private bool _fadingOut;

    private bool _fadingIn;

    private bool _hasQueuedBGM;

    /// <summary>
    /// Share of BGMVolume applied during fades: it falls from 1 to 0 when fading out and rises from
    /// 0 to 1 when fading in.
    /// </summary>
    private float _fadeRatio = 1f;

    private string _queuedBGM = string.Empty;

    /// <summary>
    /// Loop setting for the queued track; a newer request overwrites it along with the queued name.
    /// </summary>
    private bool _queueLoop;

    private float _fadeTime;

    /// <summary>
    /// The listener and the music object are parented to this persistent object, so both survive
    /// scene loads.
    /// </summary>
    private void Awake()
    {
        name = "SoundManager";
        UnityEngine.Object.DontDestroyOnLoad(this);
        if (_iListner == null)
        {
            GameObject prefab = (GameObject)Resources.Load("GMPrefabs/SoundListner");
            _iListner = (GameObject)UnityEngine.Object.Instantiate(prefab);
            _iListner.name = "listner";
            _iListner.transform.parent = transform;
        }
        if (_bgmInstance == null)
        {
            _bgmInstance = (GameObject)UnityEngine.Object.Instantiate(_soundPrefab);
            _bgmInstance.name = "BGM";
            _bgmInstance.transform.parent = transform;
        }
    }

    /// <summary>
    /// Fade-out is checked first, so only one fade runs per frame. Fading out, the ratio is the
    /// remaining time over 0.75; with 0.3 seconds left, music plays at 0.4 of BGMVolume. Fading in,
    /// the ratio is 1 minus the remaining time over 0.4; with 0.1 seconds left, that gives 0.75.
    /// </summary>
    private void Update()
    {
        if (_fadingOut)
        {
            _fadeTime -= Time.deltaTime;
            if (_fadeTime <= 0f)
            {
                _fadingOut = false;
                DestroyBGM();
                if (_hasQueuedBGM)
                {
                    // DestroyBGM has just cleared the object, so PlayBGM takes its create-and-play
                    // path instead of queuing again.
                    PlayBGM(_queuedBGM, _queueLoop);
                    _hasQueuedBGM = false;
                    _fadingIn = true;
                    _fadeTime = FADE_IN_TIME;
                    // PlayBGM started the track at full volume; the zero ratio and new timer make
                    // the following frames ramp up from near silence.
                    _fadeRatio = 0f;
                }
            }
            else
            {
                _fadeRatio = _fadeTime / FADE_OUT_TIME;
                SetVolumeBGM(_fadeRatio * AppManager.GetInstance().BGMVolume);
            }
        }
        else if (_fadingIn)
        {
            _fadeTime -= Time.deltaTime;
            if (_fadeTime <= 0f)
            {
                _fadingIn = false;
                SetVolumeBGM(AppManager.GetInstance().BGMVolume);
            }
            else
            {
                _fadeRatio = 1f - _fadeTime / FADE_IN_TIME;
                SetVolumeBGM(_fadeRatio * AppManager.GetInstance().BGMVolume);
            }
        }
    }

    /// <summary>
    /// With an existing music object, only the latest request is kept. A fade-out starts unless one
    /// is already running, and it overrides an ongoing fade-in. Without an object, one is created
    /// and the track plays at once.
    /// </summary>
    public void PlayBGM(string bgm, bool loop)
    {
        if (gameObject == null)
        {
            return;
        }
        if (_soundPrefab == null)
        {
            // Falls back to the prefab manager when the field initializer did not load the prefab.
            _soundPrefab = Singleton.GetInstance()._prefabManager.GetPrefab("GMPrefabs/SoundPrefab");
        }
        if (_bgmInstance == null)
        {
            _bgmInstance = (GameObject)UnityEngine.Object.Instantiate(_soundPrefab);
            _bgmInstance.name = "BGM";
            _bgmInstance.transform.parent = transform;
        }
        else
        {
            _queuedBGM = bgm;
            _queueLoop = loop;
            _hasQueuedBGM = true;
            if (!_fadingOut)
            {
                StopAllBGM();
            }
            return;
        }
        // Music clips load from "audio/music/" plus the given name under Resources.
        string path = "audio/music/" + bgm;
        if (!_bgmtimestamps.ContainsKey(path))
        {
            _bgmtimestamps.Add(path, 0f);
        }
        if (_soundPrefab == null)
        {
            Debug.LogError("Cannot play " + path);
            return;
        }
        AudioSource audioSource = _bgmInstance.GetComponent<AudioSource>();
        AudioClip clip = (AudioClip)Resources.Load(path, typeof(AudioClip));
        Assertion.AssertNotNull(clip, "BGM CLIP " + path);
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.volume = AppManager.GetInstance().BGMVolume;
        audioSource.mute = (AppManager.GetInstance().BGMVolume <= 0f);
        audioSource.panLevel = 1f;
        audioSource.priority = 128;
        audioSource.dopplerLevel = 1f;
        audioSource.Play();
    }

    /// <summary>
    /// Each one-shot gets its own AudioSource on the shared container, so overlapping effects play
    /// together. Looped effects share one source, so a new loop replaces the one before it.
    /// </summary>
    public void PlaySFX(string sfx, bool loop = false)
    {
        if (gameObject == null)
        {
            return;
        }
        if (_soundPrefab == null)
        {
            _soundPrefab = Singleton.GetInstance()._prefabManager.GetPrefab("GMPrefabs/SoundPrefab");
        }
        if (_soundPrefab != null)
        {
            AudioClip audioClip = null;
            if (_SFXlist.ContainsKey(sfx))
            {
                audioClip = _SFXlist[sfx];
            }
            else
            {
                audioClip = (AudioClip)Resources.Load("audio/sfx/" + sfx, typeof(AudioClip));
                _SFXlist.Add(sfx, audioClip);
            }
            if (audioClip == null)
            {
                Debug.LogError("SFX " + sfx + " does not exist!");
            }
            else if (!loop)
            {
                if (_oneShotSFXInstance == null)
                {
                    _oneShotSFXInstance = new GameObject();
                    _oneShotSFXInstance.name = "SFX_OneShots";
                    _oneShotSFXInstance.transform.parent = transform;
                }
                AudioSource audioSource = _oneShotSFXInstance.AddComponent<AudioSource>();
                audioSource.clip = audioClip;
                audioSource.volume = AppManager.GetInstance().SFXVolume;
                audioSource.mute = (AppManager.GetInstance().SFXVolume <= 0f);
                audioSource.Play();
                if (audioClip != null)
                {
                    // The component is removed after the clip's length in seconds, so finished
                    // one-shots do not pile up.
                    UnityEngine.Object.Destroy(audioSource, audioClip.length);
                }
            }
            else
            {
                if (_sfxInstance == null)
                {
                    _sfxInstance = (GameObject)UnityEngine.Object.Instantiate(_soundPrefab);
                    _sfxInstance.name = "SFX";
                    _sfxInstance.transform.parent = transform;
                }
                AudioSource loopSource = _sfxInstance.GetComponent<AudioSource>();
                Assertion.AssertNotNull(audioClip, "SFX CLIP");
                loopSource.clip = audioClip;
                loopSource.loop = loop;
                loopSource.volume = AppManager.GetInstance().SFXVolume;
                loopSource.mute = (AppManager.GetInstance().SFXVolume <= 0f);
                loopSource.Play();
            }
        }
    }

    /// <summary>
    /// Stops the looped effect source and clears its clip; one-shots keep playing.
    /// </summary>
    public void StopSFX(string sfx)
    {
        if (_sfxInstance != null)
        {
            AudioSource component = _sfxInstance.GetComponent<AudioSource>();
            if (component != null)
            {
                component.Stop();
                component.clip = null;
            }
        }
    }

    /// <summary>
    /// One-shot components that are stopped here are still removed later by their pending timed
    /// Destroy.
    /// </summary>
    public void StopAllSFX()
    {
        if (_sfxInstance != null)
        {
            foreach (AudioSource source in _sfxInstance.GetComponents<AudioSource>())
            {
                source.Stop();
                source.clip = null;
            }
        }
        if (_oneShotSFXInstance != null)
        {
            foreach (AudioSource source in _oneShotSFXInstance.GetComponents<AudioSource>())
            {
                source.Stop();
                source.clip = null;
            }
        }
    }

    public void StopAllSounds()
    {
        StopAllSFX();
        StopAllBGM();
    }

    /// <summary>
    /// Music does not stop immediately: this starts the 0.75-second fade, and Update destroys the
    /// object when it ends. Nothing happens if no music object exists.
    /// </summary>
    public void StopAllBGM()
    {
        if (_bgmInstance != null)
        {
            _fadingOut = true;
            _fadeTime = FADE_OUT_TIME;
            _fadeRatio = 1f;
        }
    }

    private void DestroyBGM()
    {
        foreach (AudioSource source in _bgmInstance.GetComponents<AudioSource>())
        {
            source.Stop();
        }
        // Nulling the field lets the next PlayBGM create a fresh object instead of queuing.
        UnityEngine.Object.DestroyImmediate(_bgmInstance);
        _bgmInstance = null;
    }

    /// <summary>
    /// During a fade, Update overwrites this value every frame with the faded level.
    /// </summary>
    public void SetVolumeBGM(float volume)
    {
        if (_bgmInstance != null)
        {
            foreach (AudioSource source in _bgmInstance.GetComponents<AudioSource>())
            {
                source.mute = (volume <= 0f);
                source.volume = volume;
            }
        }
    }

    /// <summary>
    /// Covers the looped source and any one-shots still alive; sounds started later read their
    /// volume from AppManager.
    /// </summary>
    public void SetVolumeSFX(float volume)
    {
        if (_sfxInstance != null)
        {
            foreach (AudioSource source in _sfxInstance.GetComponents<AudioSource>())
            {
                source.mute = (volume <= 0f);
                source.volume = volume;
            }
        }
        if (_oneShotSFXInstance != null)
        {
            foreach (AudioSource source in _oneShotSFXInstance.GetComponents<AudioSource>())
            {
                source.mute = (volume <= 0f);
                source.volume = volume;
            }
        }
    }
}
