/*
 * Creates a loading screen from one of three prefabs, each paired with a frame updater that
 * receives the instance and this object. SetFrame drives the updater, SetText shows localized
 * text, and Destroy tears down both the updater and the object.
 */
using UnityEngine;

public class Loading {
	
	public GameObject _gameObject;
	public int _loadType;
	
	private LoadUpdate _loadUpdate;
	private GMText _text;
	
	public Loading (int type = 0) {
		
		_loadType = type;
		// Types above 2 become 2, while 0 and any negative type fall to the default prefab and
		// updater.
		if (_loadType > 2) {
			_loadType = 2;
		}
		string path = "GMPrefabs/UI/Loading";
		
		if (_loadType == 1) {
			path = "GMPrefabs/UI/Loading1";
			
			_loadUpdate = new LoadUpdate1();
		} else if (_loadType == 2) {
			path = "GMPrefabs/UI/Loading2";
			
			_loadUpdate = new LoadUpdate2();
		} else {
			_loadUpdate = new LoadUpdate0();
		}
		
		_gameObject = (GameObject) GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab(path));
		
		_loadUpdate.Start(_gameObject);
		
		_loadUpdate.SetLoadClass(this);
		
		Transform textNode = _gameObject.transform.FindChild("text_load");
		
		_text = textNode.gameObject.GetComponent<GMText>();
		
		AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);
	}
	
	public void SetFrame (int i = 1) {
		// Frames are clamped to 1..LoadUpdate.MAX_FRAME, so 0 becomes frame 1.
		if (i < 1) {
			i = 1;
		}
		if (i > LoadUpdate.MAX_FRAME) {
			i = LoadUpdate.MAX_FRAME;
		}
		
		_loadUpdate.Update (i);
	}
	
	public void SetText (string textID) {
		_text.SetText(Language.Get(textID));
	}
	
	public void SetVisible(bool val) {
		_gameObject.SetActiveRecursively(val);
	}
	
	public void Destroy () {
		
		if (_loadUpdate != null) {
			_loadUpdate.Destroy();
		}
		_loadUpdate = null;
		_text = null;
		
		if (_gameObject != null) {
			_gameObject.SetActiveRecursively(false);
			GameObject.Destroy(_gameObject);
		}
	}
}
