/*
 * Lazily created singleton that, on first use, runs CorruptDataChecker and keeps its results,
 * builds a scene-persistent GameObject holding sound, screen and cursor managers, then loads
 * options and applies the cursor setting. Its properties and methods mostly forward to those
 * managers and to OptionsData. Volume follows a preview-then-commit scheme: temporary volumes go
 * to the sound manager and OptionsData's temp fields until CommitTempVolume copies them to the
 * saved values and saves, or ClearTempVolume restores them.
 */
using UnityEngine;

public class AppManager
{
    private GameObject _applicationObject;
    private CursorManager _customCursor;
    private SoundManager _soundManager;
    private ScreenManager _screenManager;
    private OptionsData _optionsData;

    public System.Collections.Generic.List<string> _corruptedFiles;
    public bool _mainFileCorrupted;

    /// <summary>
    /// The constructor is private by default, so instances come only from GetInstance.
    /// </summary>
    AppManager()
    {
        if (_applicationObject == null)
        {
            CorruptDataChecker cdc = new CorruptDataChecker();
            cdc.CheckFiles();
            _mainFileCorrupted = cdc.mainFileCorrupted;
            _corruptedFiles = cdc.corruptList;

            _applicationObject = new GameObject("ApplicationObject");
            // DontDestroyOnLoad keeps the root, and every manager parented under it, alive across
            // scene loads.
            GameObject.DontDestroyOnLoad(_applicationObject);

            GameObject soundManagerObject = new GameObject("SoundManager");
            soundManagerObject.transform.parent = _applicationObject.transform;
            _soundManager = soundManagerObject.AddComponent<SoundManager>();

            GameObject screenManagerObject = new GameObject("ScreenManager");
            screenManagerObject.transform.parent = _applicationObject.transform;
            _screenManager = screenManagerObject.AddComponent<ScreenManager>();

            // The cursor comes from a prefab, and Initialize runs before any SetVisibility call
            // below.
            GameObject customCursor = (GameObject)(GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Cursor")));
            customCursor.name = "CustomCursor";
            customCursor.transform.parent = _applicationObject.transform;
            _customCursor = customCursor.GetComponent<CursorManager>();
            _customCursor.Initialize();
        }

        // OptionsData is built after the managers because SinglesReset needs _screenManager to
        // load it.
        _optionsData = new OptionsData();

        _customCursor.SetVisibility(_optionsData.UseCustomCursor);

        SinglesReset();
    }

    static AppManager SINGLE_INSTANCE = null;

    public static AppManager GetInstance()
    {
        // Built on the first call; later calls return the same instance.
        if (SINGLE_INSTANCE == null)
            SINGLE_INSTANCE = new AppManager();
        return SINGLE_INSTANCE;
    }

    /// <summary>
    /// Reloads options using the screen manager's AllowResolution result, then reapplies cursor
    /// visibility so it matches what was loaded.
    /// </summary>
    public void SinglesReset()
    {
        _optionsData.LoadData(_screenManager.AllowResolution());
        _customCursor.SetVisibility(_optionsData.UseCustomCursor);
    }

    #region Data Saving
    public bool FullScreen
    {
        get
        {
            return _optionsData.FullScreen;
        }

        set
        {
            _optionsData.FullScreen = value;
            // The change takes effect on the real window at once, not only in stored options.
            Screen.fullScreen = _optionsData.FullScreen;
        }
    }
    public bool UseEffects
    {
        get
        {
            return _optionsData.UseVFX;
        }

        set
        {
            _optionsData.UseVFX = value;
        }
    }
    public bool UseCustomCursor
    {
        get
        {
            return _optionsData.UseCustomCursor;
        }

        set
        {
            _optionsData.UseCustomCursor = value;
            _customCursor.SetVisibility(_optionsData.UseCustomCursor);
        }
    }
    public float BGMVolume
    {
        get
        {
            // The getter reads the temporary value, so it reflects a preview that has not been
            // committed yet.
            return _optionsData.TempBGMVolume;
        }

        set
        {
            // The setter writes only the saved value and leaves the temporary one unchanged.
            _optionsData.BGMVolume = value;
        }
    }
    public float SFXVolume
    {
        get
        {
            return _optionsData.TempSFXVolume;
        }

        set
        {
            _optionsData.SFXVolume = value;
        }
    }

    public void LoadOptionsData()
    {
        _optionsData.LoadData(_screenManager.AllowResolution());
    }

    public void SaveOptionsData()
    {
        _optionsData.SaveData();
    }

    /// <summary>
    /// Copies Unity's actual fullscreen state into options without touching the window, the reverse
    /// of the FullScreen setter.
    /// </summary>
    public void SyncFullScreenData()
    {
        _optionsData.FullScreen = Screen.fullScreen;
    }
    #endregion
    #region Data Sounds Saving

    public bool HasSoundManger() { return _soundManager != null; }
    public void PlayBGM(string bgm, bool loop)
    {
        _soundManager.PlayBGM(bgm, loop);
    }

    public void PlaySFX(string sfx, bool loop = false)
    {
        _soundManager.PlaySFX(sfx, loop);
    }

    public void StopSFX(string sfx)
    {
        _soundManager.StopSFX(sfx);
    }

    public void StopAllSFX()
    {
        _soundManager.StopAllSFX();
    }

    public void StopAllSounds()
    {
        _soundManager.StopAllSounds();
    }

    public void UpdateBGMVolume()
    {
        // BGMVolume returns the temporary value, so this applies any preview in progress.
        _soundManager.SetVolumeBGM(BGMVolume);
    }

    public void UpdateSFXVolume()
    {
        _soundManager.SetVolumeSFX(SFXVolume);
    }

    public void SetTemporaryBGMVolume(float volume)
    {
        _soundManager.SetVolumeBGM(volume);
        _optionsData.TempBGMVolume = volume;
    }

    public void SetTemporarySFXVolume(float volume)
    {
        _soundManager.SetVolumeSFX(volume);
        _optionsData.TempSFXVolume = volume;
    }

    /// <summary>
    /// Promotes the previewed volumes to saved values and writes them to storage.
    /// </summary>
    public void CommitTempVolume()
    {
        _optionsData.BGMVolume = _optionsData.TempBGMVolume;
        _optionsData.SFXVolume = _optionsData.TempSFXVolume;
        _optionsData.SaveData();
    }

    public void ClearTempVolume()
    {
        // The temporary values are reset before UpdateBGMVolume and UpdateSFXVolume run, because
        // those read the temporary values through the getters.
        _optionsData.TempBGMVolume = _optionsData.BGMVolume;
        _optionsData.TempSFXVolume = _optionsData.SFXVolume;
        UpdateBGMVolume();
        UpdateSFXVolume();
    }
    #endregion
    #region Screen Size
    public bool FullScreenLock
    {
        get
        {
            return _screenManager.FullScreenLock;
        }

        set
        {
            _screenManager.FullScreenLock = value;
        }
    }
    public bool CheckIfResolutionIsSupported()
    {
        // Either dimension below the minimum fails: 1024x576 is rejected for its height, 800x600
        // passes.
        if (Screen.height < 600 || Screen.width < 800)
        {
            Debug.LogWarning("Resolution not supported! " + Screen.width + "x" + Screen.height);
            return false;
        }
        else
        {
            Debug.Log("Resolution is supported: " + Screen.width + "x" + Screen.height);
            return true;
        }
    }

    public bool ToggleResolutionChange_FromOptions(bool fullscreen)
    {
        return _screenManager.ToggleResolutionChange_FromOptions(fullscreen);
    }
    #endregion
    #region Cursor Manager
    public void SetCustomCursor(CursorType type)
    {
        // With the custom cursor turned off, cursor type requests are ignored.
        if (UseCustomCursor)
        {
            _customCursor.SetCursor(type);
        }
    }
    #endregion
}
