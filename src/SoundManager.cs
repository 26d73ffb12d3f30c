using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent audio owner with one music source that cross-fades (0.75 s out, 0.4 s in), one
/// reusable looping SFX source, and short-lived one-shot sources that destroy themselves.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const float FADE_OUT_TIME = 0.75f;

    private const float FADE_IN_TIME = 0.4f;

    private Dictionary<string, float> _bgmtimestamps = new Dictionary<string, float>();

    private GameObject _iListner;

    private GameObject _bgmInstance;

    private GameObject _sfxInstance;

    private GameObject _oneShotSFXInstance;

    /// <summary>
    /// Field initializers run when Unity constructs the component, so this load happens before
    /// Awake. PlayBGM and PlaySFX retry it through the prefab manager if it is null.
    /// </summary>
    private GameObject _soundPrefab = (GameObject)Resources.Load("GMPrefabs/SoundPrefab");

    private Dictionary<string, AudioClip> _SFXlist = new Dictionary<string, AudioClip>();

    private bool _fadingOut;

    private bool _fadingIn;

    private bool _hasQueuedBGM;

    private float _fadeRatio = 1f;

    private string _queuedBGM = string.Empty;

    private bool _queueLoop;

    private float _fadeTime;

    private void Awake()
    {
        base.name = "SoundManager";
        UnityEngine.Object.DontDestroyOnLoad(this);
        if (_iListner == null)
        {
            GameObject prefab = (GameObject)Resources.Load("GMPrefabs/SoundListner");
            _iListner = (GameObject)UnityEngine.Object.Instantiate(prefab);
            _iListner.name = "listner";
            _iListner.transform.parent = base.transform;
        }
        if (_bgmInstance == null)
        {
            _bgmInstance = (GameObject)UnityEngine.Object.Instantiate(_soundPrefab);
            _bgmInstance.name = "BGM";
            _bgmInstance.transform.parent = base.transform;
        }
    }

    private void Update()
    {
        // A fade-out that reaches zero destroys the BGM object, so the queued track's PlayBGM
        // takes the create-and-play path instead of queueing again.
        if (_fadingOut)
        {
            _fadeTime -= Time.deltaTime;
            if (_fadeTime <= 0f)
            {
                _fadingOut = false;
                DestroyBGM();
                if (_hasQueuedBGM)
                {
                    PlayBGM(_queuedBGM, _queueLoop);
                    _hasQueuedBGM = false;
                    // The fade-in is set after PlayBGM, which starts at full volume; the next
                    // frame drops it to near zero and ramps it up.
                    _fadingIn = true;
                    _fadeTime = 0.4f;
                    _fadeRatio = 0f;
                }
            }
            else
            {
                // The ratio falls linearly from 1 to 0; for example, 0.375 s remaining gives 0.5
                // of the user's BGM volume.
                _fadeRatio = _fadeTime / 0.75f;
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
                // The ratio rises from 0 to 1; 0.1 s remaining gives 0.75.
                _fadeRatio = 1f - _fadeTime / 0.4f;
                SetVolumeBGM(_fadeRatio * AppManager.GetInstance().BGMVolume);
            }
        }
    }

    public void PlayBGM(string bgm, bool loop)
    {
        if (base.gameObject == null)
        {
            return;
        }
        if (_soundPrefab == null)
        {
            _soundPrefab = Singleton.GetInstance()._prefabManager.GetPrefab("GMPrefabs/SoundPrefab");
        }
        // A track plays immediately only when no BGM object exists. Otherwise the request is
        // queued and the current track is faded out, and a newer request during that fade replaces
        // the queued one.
        if (_bgmInstance == null)
        {
            _bgmInstance = (GameObject)UnityEngine.Object.Instantiate(_soundPrefab);
            _bgmInstance.name = "BGM";
            _bgmInstance.transform.parent = base.transform;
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
        string text = "audio/music/" + bgm;
        // Records each played path with time zero. Nothing in this class reads these values back.
        if (!_bgmtimestamps.ContainsKey(text))
        {
            _bgmtimestamps.Add(text, 0f);
        }
        if (_soundPrefab == null)
        {
            Debug.LogError("Cannot play " + text);
            return;
        }
        AudioSource audioSource = null;
        audioSource = _bgmInstance.GetComponent<AudioSource>();
        AudioClip clip = (AudioClip)Resources.Load(text, typeof(AudioClip));
        Assertion.AssertNotNull(clip, "BGM CLIP " + text);
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.volume = AppManager.GetInstance().BGMVolume;
        audioSource.mute = (AppManager.GetInstance().BGMVolume <= 0f);
        audioSource.panLevel = 1f;
        audioSource.priority = 128;
        audioSource.dopplerLevel = 1f;
        audioSource.Play();
    }

    public void PlaySFX(string sfx, bool loop = false)
    {
        if (base.gameObject == null)
        {
            return;
        }
        if (_soundPrefab == null)
        {
            _soundPrefab = Singleton.GetInstance()._prefabManager.GetPrefab("GMPrefabs/SoundPrefab");
        }
        if (!(_soundPrefab == null))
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
                    _oneShotSFXInstance.transform.parent = base.transform;
                }
                // Each one-shot gets its own AudioSource so overlapping sounds do not cut each
                // other off; it is destroyed after the clip's length.
                AudioSource audioSource = _oneShotSFXInstance.AddComponent<AudioSource>();
                audioSource.clip = audioClip;
                audioSource.volume = AppManager.GetInstance().SFXVolume;
                audioSource.mute = (AppManager.GetInstance().SFXVolume <= 0f);
                audioSource.Play();
                if (audioClip != null)
                {
                    UnityEngine.Object.Destroy(audioSource, audioClip.length);
                }
            }
            else
            {
                // All looping SFX share one source, so starting a second loop replaces the first.
                if (_sfxInstance == null)
                {
                    _sfxInstance = (GameObject)UnityEngine.Object.Instantiate(_soundPrefab);
                    _sfxInstance.name = "SFX";
                    _sfxInstance.transform.parent = base.transform;
                }
                AudioSource audioSource2 = null;
                audioSource2 = _sfxInstance.GetComponent<AudioSource>();
                Assertion.AssertNotNull(audioClip, "SFX CLIP");
                audioSource2.clip = audioClip;
                audioSource2.loop = loop;
                audioSource2.volume = AppManager.GetInstance().SFXVolume;
                audioSource2.mute = (AppManager.GetInstance().SFXVolume <= 0f);
                audioSource2.Play();
            }
        }
    }

    /// <summary>
    /// The name is ignored; this stops whatever is on the shared looping source.
    /// </summary>
    public void StopSFX(string sfx)
    {
        if (!(_sfxInstance == null))
        {
            AudioSource component = _sfxInstance.GetComponent<AudioSource>();
            if (component != null)
            {
                component.Stop();
                component.clip = null;
            }
        }
    }

    public void StopAllSFX()
    {
        if (_sfxInstance != null)
        {
            AudioSource[] components = _sfxInstance.GetComponents<AudioSource>();
            AudioSource[] array = components;
            foreach (AudioSource audioSource in array)
            {
                audioSource.Stop();
                audioSource.clip = null;
            }
        }
        if (_oneShotSFXInstance != null)
        {
            AudioSource[] components2 = _oneShotSFXInstance.GetComponents<AudioSource>();
            AudioSource[] array2 = components2;
            foreach (AudioSource audioSource2 in array2)
            {
                audioSource2.Stop();
                audioSource2.clip = null;
            }
        }
    }

    public void StopAllSounds()
    {
        StopAllSFX();
        StopAllBGM();
    }

    public void StopAllBGM()
    {
        if (!(_bgmInstance == null))
        {
            // This only starts the fade; the music object is destroyed in Update once the fade
            // finishes. With no music object it does nothing.
            _fadingOut = true;
            _fadeTime = 0.75f;
            _fadeRatio = 1f;
        }
    }

    /// <summary>
    /// Expects _bgmInstance to be non-null; this is called only when a fade-out completes.
    /// </summary>
    private void DestroyBGM()
    {
        AudioSource[] components = _bgmInstance.GetComponents<AudioSource>();
        AudioSource[] array = components;
        foreach (AudioSource audioSource in array)
        {
            audioSource.Stop();
        }
        UnityEngine.Object.DestroyImmediate(_bgmInstance);
        _bgmInstance = null;
    }

    public void SetVolumeBGM(float volume)
    {
        if (!(_bgmInstance == null))
        {
            AudioSource[] components = _bgmInstance.GetComponents<AudioSource>();
            AudioSource[] array = components;
            foreach (AudioSource audioSource in array)
            {
                // Muting at zero or below keeps silent sources flagged the same way as the play
                // paths do.
                audioSource.mute = (volume <= 0f);
                audioSource.volume = volume;
            }
        }
    }

    public void SetVolumeSFX(float volume)
    {
        if (_sfxInstance != null)
        {
            AudioSource[] components = _sfxInstance.GetComponents<AudioSource>();
            AudioSource[] array = components;
            foreach (AudioSource audioSource in array)
            {
                audioSource.mute = (volume <= 0f);
                audioSource.volume = volume;
            }
        }
        if (_oneShotSFXInstance != null)
        {
            AudioSource[] components2 = _oneShotSFXInstance.GetComponents<AudioSource>();
            AudioSource[] array2 = components2;
            foreach (AudioSource audioSource2 in array2)
            {
                audioSource2.mute = (volume <= 0f);
                audioSource2.volume = volume;
            }
        }
    }
}
