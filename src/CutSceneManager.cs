using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Plays the cutscene set by SetCutScene in the CutScene scene: its prefab's children "frame1",
/// "frame2", ... are shown one after another for the times in the cutscene data, then the next scene
/// is loaded through LevelManager. Without a next scene of its own (level end cutscenes) it goes to
/// the map.
/// </summary>
public class CutSceneManager
{
	public string _nextScene;
	public SceneType _nextSceneType;

	private Dictionary<string, CutSceneData> _cutscenes = new Dictionary<string, CutSceneData>();
	private CutSceneData _current;
	private List<GameObject> _frames = new List<GameObject>();
	private int _frameIndex;
	private float _timer;

	private CutSceneManager()
	{
		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/cutsceneData", "CutScene");
		foreach (XmlElement node in nodes)
		{
			CutSceneData data = new CutSceneData();
			data._name = node.GetAttribute("name");
			data._prefab = node.GetAttribute("prefab");
			string[] times = node.GetAttribute("frames").Split(',');
			data._frameTimes = new float[times.Length];
			for (int i = 0; i < times.Length; i++)
			{
				data._frameTimes[i] = float.Parse(times[i], CultureInfo.InvariantCulture);
			}
			if (node.HasAttribute("next"))
			{
				data._nextScene = node.GetAttribute("next");
				data._nextSceneType = (SceneType)System.Enum.Parse(typeof(SceneType), node.GetAttribute("nextType"));
			}
			if (node.HasAttribute("town"))
			{
				data._townID = int.Parse(node.GetAttribute("town"));
				data._levelIndex = int.Parse(node.GetAttribute("level"));
				data._playAtStart = bool.Parse(node.GetAttribute("atStart"));
			}
			_cutscenes.Add(data._name, data);
		}
		Reset();
	}

	private static CutSceneManager SINGLE_INSTANCE = null;
	public static CutSceneManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new CutSceneManager();
		}
		return SINGLE_INSTANCE;
	}

	/// <summary>
	/// Picks the cutscene to play next; callers may set _nextScene after this.
	/// </summary>
	public void SetCutScene(string name)
	{
		Assertion.Assert(_cutscenes.ContainsKey(name), "cutscene " + name + " has no data");
		_current = _cutscenes[name];
		if (_current._nextScene != null)
		{
			_nextScene = _current._nextScene;
			_nextSceneType = _current._nextSceneType;
		}
	}

	/// <summary>
	/// Builds the chosen cutscene in the current scene and shows its first frame.
	/// </summary>
	public void LoadScene()
	{
		Debug.Log("Playing cutscene " + _current._name);
		GameObject scene = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab(_current._prefab));
		// The frames' texts are language keys.
		foreach (GMText text in scene.GetComponentsInChildren<GMText>())
		{
			text.LocalizeText();
		}
		_frames.Clear();
		for (int i = 1; i <= _current._frameTimes.Length; i++)
		{
			GameObject frame = scene.transform.FindChild("frame" + i).gameObject;
			frame.SetActiveRecursively(false);
			_frames.Add(frame);
		}
		_frameIndex = 0;
		_timer = 0;
		_frames[0].SetActiveRecursively(true);
	}

	/// <summary>
	/// Called every frame by the CutScene scene while a cutscene plays.
	/// </summary>
	public void Update()
	{
		if (_current == null || _frames.Count == 0)
		{
			return;
		}
		_timer += Time.deltaTime;
		if (_timer < _current._frameTimes[_frameIndex])
		{
			return;
		}
		_timer = 0;
		_frames[_frameIndex].SetActiveRecursively(false);
		_frameIndex++;
		if (_frameIndex < _frames.Count)
		{
			_frames[_frameIndex].SetActiveRecursively(true);
		}
		else
		{
			_frames.Clear();
			EndScene();
		}
	}

	private void EndScene()
	{
		// Set by hand rather than through GoToScene(SceneType), so a scene that LevelManager has no
		// name for can follow too; a level started after its cutscene sees CUTSCENE before it.
		LevelManager levelManager = LevelManager.GetInstance();
		levelManager._previousScene = levelManager._currentScene;
		levelManager._currentScene = _nextSceneType;
		levelManager.GoToScene(_nextScene);
	}

	/// <summary>
	/// Forgets the played cutscene; the next one leads to the map unless told otherwise.
	/// </summary>
	public void Reset()
	{
		_current = null;
		_frames.Clear();
		_nextScene = "MapScene";
		_nextSceneType = SceneType.MAP;
	}

	/// <summary>
	/// Looks for a cutscene of LevelManager's current town and level; when there is one it becomes
	/// LevelManager's _cutsceneData.
	/// </summary>
	public bool CheckIfLevelHasCutScene()
	{
		LevelManager levelManager = LevelManager.GetInstance();
		foreach (CutSceneData data in _cutscenes.Values)
		{
			if (data._townID == levelManager._townID && data._levelIndex == levelManager._levelIndex)
			{
				levelManager._cutsceneData = data;
				return true;
			}
		}
		return false;
	}
}
