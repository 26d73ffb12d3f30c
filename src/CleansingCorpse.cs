/*
 * Runs the cleansing microgame, where the player clicks dirt items off a corpse sprite.
 * CleansingGame creates the window prefab and drives CleansingCorpse. Initialize collects one dirt
 * item per type and loads a position and rotation table per zombie sprite from XML. Setup picks
 * the zombie sprite, places the dirt from that zombie's table, and activates only the filth types
 * listed in the level data. Show wires click and hover handlers. Each click goes through
 * DirtRemoved, and the microgame is won when no active dirt remains. CleansingItemEditorManager is
 * an edit-mode tool that loads and saves the same XML tables from the current dirt transforms.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

#region Cleansing Microgame Specific Class

/// <summary>
/// Call order: SetParentWindow, Initialize, Setup or Setup_Test, and only then Show, because Show
/// wires just the items that Setup activated.
/// </summary>
public class CleansingCorpse : MonoBehaviour
{
	const string DIRT_SPRITECOLLECTION 	= "SpriteCollections/microgames/cleansing";

	private MicrogamesWindow _mainWindow;

	private CleaningGameData _cleaningData;
	private Dictionary<CleansingItemType, CleansingItem> _dirtSprites;
	/// <summary>
	/// The outer key is a zombie string such as "cz3", and the inner key is the item type mapped to
	/// a local position. _dirtRotations has the same shape and holds Euler angles.
	/// </summary>
	private Dictionary<string, Dictionary<CleansingItemType, Vector3>> _dirtPositions;
	private Dictionary<string, Dictionary<CleansingItemType, Vector3>> _dirtRotations;
	private GMSpriteObject _zombie;
	/// <summary>
	/// Items still to be cleaned this round. When DirtRemoved empties this list, the microgame is
	/// won.
	/// </summary>
	private List<CleansingItem> _activeDirtSprites;

	public float GetGameTime ()
	{
		return _cleaningData.gameTime;
	}

	public void SetParentWindow (MicrogamesWindow window)
	{
		_mainWindow = window;
	}

	public void Initialize ()
	{
		InitializeDirtSprites ();

		// Both dictionaries must exist before the LoadDirtPosition calls, because each call adds
		// one entry to them.
		_dirtPositions = new Dictionary<string, Dictionary<CleansingItemType, Vector3>> ();
		_dirtRotations = new Dictionary<string, Dictionary<CleansingItemType, Vector3>> ();
		// Each key reads "Data/MicrogameData/cleaning_dirtpos_" + key. A file with no CleaningGame
		// nodes is skipped, and that key gets no layout entry.
		LoadDirtPosition ("cz1");
		LoadDirtPosition ("cz1a");
		LoadDirtPosition ("cz1b");
		LoadDirtPosition ("cz1c");
		LoadDirtPosition ("cz2");
		LoadDirtPosition ("cz3");
		LoadDirtPosition ("cz4");
		LoadDirtPosition ("cz5");
		LoadDirtPosition ("cz6");
		LoadDirtPosition ("cz7");
		LoadDirtPosition ("cz8");
		LoadDirtPosition ("cz9");
		LoadDirtPosition ("cz10");

		_activeDirtSprites = new List<CleansingItem> ();
	}

	private void InitializeDirtSprites ()
	{
		_dirtSprites = new Dictionary<CleansingItemType, CleansingItem> ();

		GMSpriteObject[] allDirt = gameObject.GetComponentsInChildren<GMSpriteObject> (true);
		foreach(GMSpriteObject dirt in allDirt) {
			// The object named "zombie" is the corpse body, not dirt. Only the first match is
			// kept.
			if(dirt.name == "zombie") {
				if(_zombie == null) {
					_zombie = dirt;
				}
				continue;
			}

			CleansingItem ci = dirt.GetComponent<CleansingItem>();
			if(ci != null) {
				ci.Initialize();
				// There is one item per type. Dictionary.Add throws if two children share an
				// _itemType.
				_dirtSprites.Add(ci._itemType, ci);
			}
		}
	}

	private void LoadDirtPosition (string zombiestring)
	{
		XmlNodeList gameList = XMLReaderUtils.GetMainNodesUtf8Xml ("Data/MicrogameData/cleaning_dirtpos_" + zombiestring, "CleaningGame");

		if (gameList.Count == 0) {
			Debug.Log ("Loading of file " + zombiestring + " was cancelled, no nodes seen");
			return;
		}

		Dictionary<CleansingItemType, Vector3> posDict = new Dictionary<CleansingItemType, Vector3>();
		Dictionary<CleansingItemType, Vector3> rotDict = new Dictionary<CleansingItemType, Vector3>();

		// Expects CleaningGame, then its first child, then one child per item with type, x, y, z,
		// rx, ry and rz attributes. SavePositions writes this layout. The type is read with
		// Enum.Parse from the enum name, and the numbers are read with float.Parse in the current
		// culture, matching the ToString output on save.
		XmlNode corpseNode = gameList [0].ChildNodes [0];
		for (int i = 0; i < corpseNode.ChildNodes.Count; i++)
		{
			CleansingItemType type = (CleansingItemType) System.Enum.Parse (typeof (CleansingItemType), corpseNode.ChildNodes[i].Attributes.GetNamedItem ("type").Value);
			float loc_x = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("x").Value);
			float loc_y = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("y").Value);
			float loc_z = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("z").Value);
			posDict.Add(type, new Vector3(loc_x, loc_y, loc_z));
			
			float rot_x = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("rx").Value);
			float rot_y = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("ry").Value);
			float rot_z = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("rz").Value);
			rotDict.Add(type, new Vector3(rot_x, rot_y, rot_z));
		}

		_dirtPositions.Add (zombiestring, posDict);
		_dirtRotations.Add (zombiestring, rotDict);
	}

	/// <summary>
	/// Test setup has no zombie, so SetupZombieSprite falls back to the "cz1" layout.
	/// </summary>
	public void Setup_Test (int testLevel)
	{
		_cleaningData = MicrogameManager.GetInstance().GetCleaningGameData (testLevel);
		SetupCleansing (null);
	}

	public void Setup (Zombie zombie)
	{
		_cleaningData = MicrogameManager.GetInstance().GetCleaningGameData (zombie.GetCurrentActivity()._activityVariable);
		SetupCleansing (zombie);
	}

	private void SetupCleansing (Zombie zombie)
	{
		SetupZombieSprite (zombie);
		SetupDirtsToClean ();
	}

	private void SetupZombieSprite(Zombie zombie)
	{
		string zombiename;
		if (zombie == null) {
			zombiename = "cz1";
		} else {
			// Example: _spriter 3 gives "cz3". The same string selects both the sprite and the
			// dirt layout.
			zombiename = "cz" + zombie._spriter;
		}

		_zombie.SetSpriteDetails (DIRT_SPRITECOLLECTION, zombiename);
		SetupZombieDirts (zombiename);
	}

	private void SetupZombieDirts (string zombiename)
	{
		// Only the types in this zombie's table are moved. Items absent from the table keep
		// whatever transform they had before.
		foreach(CleansingItemType key in _dirtPositions[zombiename].Keys) {
			_dirtSprites[key].transform.localPosition = _dirtPositions[zombiename][key];
			_dirtSprites[key].transform.localRotation = Quaternion.Euler(_dirtRotations[zombiename][key]);
		}
	}

	/// <summary>
	/// The list is cleared first so that a new round does not keep items from the previous one.
	/// Types missing from filthItems are deactivated and registered with KeepHidden.
	/// </summary>
	private void SetupDirtsToClean ()
	{
		_activeDirtSprites.Clear ();

		foreach (CleansingItem dirt in _dirtSprites.Values) {
			if (_cleaningData.filthItems.Contains (dirt._itemType)) {
				dirt.gameObject.SetActiveRecursively (true);
				_activeDirtSprites.Add (dirt);
			} else {
				_mainWindow.KeepHidden (dirt);
				dirt.gameObject.SetActiveRecursively (false);
			}
		}
	}

	/// <summary>
	/// Show reassigns the handlers on every call, so showing the game again does not stack them.
	/// </summary>
	public void Show ()
	{
		foreach (CleansingItem ci in _activeDirtSprites) {
			ci.SetupClick (new CleansingItem.CleansingItemEvent(DirtRemoved));
			ci.UpdateHitBox ();
			ci._onHoverIn = new GMSpriteObject.SpriteEvent (ZombieHoverIn);
			ci._onHoverOut = new GMSpriteObject.SpriteEvent (ZombieHoverOut);
		}
	}

	public void ZombieHoverIn (GMSpriteObject sprObj)
	{
		_mainWindow.SetCustomCursor (CursorType.CLIPPER);
	}

	public void ZombieHoverOut (GMSpriteObject sprObj)
	{
		_mainWindow.SetCustomCursor (CursorType.NORMAL);
	}

	/// <summary>
	/// Items are asked in list order, and the first item that reports it handled the press stops
	/// the loop.
	/// </summary>
	public bool MouseDown (float x, float y)
	{
		if (_mainWindow._endFlag) {
			return false;
		}

		foreach (CleansingItem item in _activeDirtSprites) {
			if (item.MouseDown (x, y)) {
				return true;
			}
		}

		return false;
	}

	public bool MouseUp (float x, float y)
	{
		if (_mainWindow._endFlag) {
			return false;
		}

		foreach (CleansingItem item in _activeDirtSprites) {
			if (item.MouseUp (x, y)) {
				return true;
			}
		}

		return false;
	}

	public void MouseMove (float x, float y)
	{
		if (_mainWindow._endFlag) {
			return;
		}

		foreach (CleansingItem item in _activeDirtSprites) {
			item.MouseMove (x, y, true);
		}
	}

	/// <summary>
	/// Example with three active items: each valid click deactivates the item, plays its burst and
	/// removes it, so the count goes 2, 1, 0, and the third click wins. The brush sound plays even
	/// when the item was not in the list.
	/// </summary>
	public void DirtRemoved (CleansingItem item)
	{
		if (_activeDirtSprites.Contains (item)) {
			item.gameObject.SetActiveRecursively (false);
			item._burstParticles.Play ();
			_activeDirtSprites.Remove (item);

			_mainWindow.SetCustomCursor (CursorType.NORMAL);
		} else {
			Debug.LogWarning ("WARNING! Dirt clicked not in the list.");
		}

		AppManager.GetInstance ().PlaySFX ("microgames/casket_brush", false);

		if (_activeDirtSprites.Count == 0) {
			_mainWindow.MicrogameWon ();
			_mainWindow.PlayDefaultUltraLoca ();
			AchievementManager.GetInstance ().Trigger (AchievementTriggerType.MIC_CLEAN);
		}
	}
}
#endregion

#region Cleansing Microgame Class!

/// <summary>
/// Window wrapper that owns the prefab instance and forwards setup, timer start and mouse input to
/// the CleansingCorpse found inside it.
/// </summary>
public class CleansingGame : MicrogamesWindow
{
	const string INSTRUCTION_TEXT = "MICROGAME_CLEAN";

	private CleansingCorpse _corpse;

	public CleansingGame ()
	{
		// The constructor only instantiates the prefab. Initialize must run afterwards to find the
		// corpse and set up the base window.
		_gameObject = (GameObject) Object.Instantiate (PrefabManager.GetInstance().GetPrefab ("GMPrefabs/Microgame/CleansingGame"));
		_gameObject.name = "CleansingGame";
		_uiType = UI_Type.MG_CLEANSING;
	}
	
	public override void Initialize ()
	{
		_corpse = _gameObject.GetComponentInChildren<CleansingCorpse> ();
		_corpse.SetParentWindow (this);
		_corpse.Initialize ();

		InitializeBase ();
	}

	#region Setup functions
	public override void SetupMicrogame_Test (int testLevel)
	{
		_testMode = true;

		// Only the test path activates the game object here. The station path relies on the base
		// window for this.
		_gameObject.SetActiveRecursively (true);
		SetupBase (INSTRUCTION_TEXT);
		
		_corpse.Setup_Test (testLevel);
	}

	public override void SetupMicrogame (Station station)
	{
		_station = station;
		SetupBase (INSTRUCTION_TEXT);
		
		_corpse.Setup (_station._zombie);
	}
	#endregion

	#region Destroy and Hide and Show
	public override void AssignButtonFunctions () {}

	public override void Destroy ()
	{
	}

	/// <summary>
	/// With a tutorial the time limit is multiplied by ten, so a game time of 8 becomes 80.
	/// </summary>
	public override void Shown ()
	{
		ShownBase ();

		_corpse.Show ();
		
		float gameTime = _corpse.GetGameTime ();
		if (_hasTutorial) {
			gameTime *= 10f;
		}
		
		_timer.StartTimer (gameTime);
	}
	#endregion

	#region MouseButtons
	/// <summary>
	/// The corpse's return value is ignored, and the base handler always decides the result.
	/// </summary>
	public override bool MouseDown (float x, float y)
	{
		if (!_paused) {
			_corpse.MouseDown (x, y);
		}

		return base.MouseDown (x, y);
	}
	
	public override void MouseMove (float x, float y)
	{
		// Unlike MouseDown and MouseUp, a paused move also skips the base handler.
		if (_paused) {
			return;
		}

		_corpse.MouseMove (x, y);
			
		base.MouseMove (x, y);
	}
	
	public override bool MouseUp (float x, float y)
	{
		if (!_paused) {
			_corpse.MouseUp (x, y);
		}

		return base.MouseUp (x, y);
	}
	#endregion
}

#endregion

#region Cleasning Microgame Specfic Class

/// <summary>
/// One clickable dirt item of a fixed type. It carries a particle burst that plays when the item is
/// removed.
/// </summary>
public class CleansingItem : GMSpriteObject
{
	public delegate void CleansingItemEvent (CleansingItem item);
	public CleansingItemEvent _onDirtClicked = null;

	public CleansingItemType _itemType;

	public GMParticles _burstParticles;

	public void Initialize ()
	{
		// The particle object is created only once and parented at the item's local origin, so the
		// burst appears where the item sits.
		if (_burstParticles == null) {
			_burstParticles = new GMParticles ("micro_cleansing_burst");
			_burstParticles._gameObject.transform.parent = gameObject.transform;
			_burstParticles._gameObject.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Routes the sprite's click through OnDirtClicked, so the handler receives this CleansingItem
	/// instead of the base sprite object.
	/// </summary>
	public void SetupClick (CleansingItemEvent clickEvent)
	{
		_onClick = new SpriteEvent (OnDirtClicked);
		_onDirtClicked = clickEvent;
	}

	public void OnDirtClicked (GMSpriteObject obj)
	{
		if (_onDirtClicked != null) {	
			_onDirtClicked(this);
		}
	}

	/// <summary>
	/// Maps data strings to types. Unknown strings fall back to BUG, so "screw" gives SCREW and any
	/// unlisted word gives BUG.
	/// </summary>
	public static CleansingItemType GetFilthType (string _type)
	{
		if (_type == "bug") {
			return CleansingItemType.BUG;
		}
		if (_type == "razor_blade") {
			return CleansingItemType.RAZOR;
		}
		if (_type == "cobweb") {
			return CleansingItemType.COBWEB;
		}
		if (_type == "needle") {
			return CleansingItemType.NEEDLE;
		}
		if (_type == "screw") {
			return CleansingItemType.SCREW;
		}
		if (_type == "glass_shards") {
			return CleansingItemType.SHARDS;
		}
		if (_type == "bloodstain") {
			return CleansingItemType.BLOOD;
		}
		if (_type == "goo") {
			return CleansingItemType.GOO;
		}
		return CleansingItemType.BUG;
	}

	/// <summary>
	/// Reverse mapping. SCREW and any value not covered by the switch both give "screw".
	/// </summary>
	public static string GetFilthType (CleansingItemType _type)
	{
		switch (_type) {
		case CleansingItemType.BUG: 		return "bug";
		case CleansingItemType.RAZOR: 		return "razor_blade";
		case CleansingItemType.COBWEB: 		return "cobweb";
		case CleansingItemType.NEEDLE: 		return "needle";
		case CleansingItemType.SHARDS: 		return "glass_shards";
		case CleansingItemType.BLOOD: 		return "bloodstain";
		case CleansingItemType.GOO: 		return "goo";
		}

		return "screw";
	}
}
#endregion

#region Editor Script for Cleansing

[ExecuteInEditMode]
public class CleansingItemEditorManager : MonoBehaviour
{
	const string ZOMBIE_PREFIX 			= "cz";
	const string ZOMBIE_COLLECTION 		= "SpriteCollections/microgames/cleansing";

	/// <summary>
	/// zombieIndex counts from 0. zombieType is used only when the index is 0, so index 0 with type
	/// "1a" gives "cz1a" and index 4 gives "cz5".
	/// </summary>
	public int zombieIndex;
	public string zombieType = "1";
	private string _zombieString;

	private int _zombieID = 1;
	private string _zombieType = "1";
	private GMSprite _zombieSprite;
	private Dictionary<CleansingItemType, CleansingItem> _zombieDirts;

	/// <summary>
	/// Unlike InitializeDirtSprites, this loop keeps the last "zombie" sprite it finds, and it does
	/// not call Initialize on the items.
	/// </summary>
	void  Awake ()
	{
		_zombieDirts = new Dictionary<CleansingItemType, CleansingItem> ();
		GMSprite[] allDirt = gameObject.GetComponentsInChildren<GMSprite> (true);
		foreach (GMSprite dirt in allDirt) {
			if (dirt.name == "zombie") {
				_zombieSprite = dirt;
			} else {
				CleansingItem ci = dirt.GetComponent<CleansingItem>();
				if (ci != null) {
					_zombieDirts.Add (ci._itemType, ci);
				}
			}
		}

		_zombieID = zombieIndex + 1;
		_zombieType = zombieType;

		SetZombieString ();
		
		_zombieSprite.SetSpriteDetails (ZOMBIE_COLLECTION, _zombieString);
	}

	private void SetZombieString ()
	{
		_zombieString = ZOMBIE_PREFIX;
		if (_zombieID == 1) {
			_zombieString += _zombieType;
		} else {
			_zombieString += _zombieID;
		}
	}

	/// <summary>
	/// The sprite reloads only when the index or type has changed since the last load.
	/// </summary>
	public void LoadZombieSprite ()
	{
		if (_zombieSprite == null) {
			Awake ();
		}

		if (zombieIndex + 1 != _zombieID || zombieType != _zombieType) {
			_zombieID = zombieIndex + 1;
			_zombieType = zombieType;

			SetZombieString ();
			
			_zombieSprite.SetSpriteDetails (ZOMBIE_COLLECTION, _zombieString);
		}
	}

	/// <summary>
	/// Applies the file's positions and rotations straight to the item transforms. Every type in
	/// the file must exist among the child items, or the lookup throws.
	/// </summary>
	public void LoadPositions ()
	{
		if (_zombieDirts == null) {
			Awake ();
		}

		XmlNodeList gameList = XMLReaderUtils.GetMainNodesUtf8Xml ("Data/MicrogameData/cleaning_dirtpos_" + _zombieString, "CleaningGame");
		
		if (gameList.Count == 0) {
			Debug.Log ("Loading of file " + _zombieString + " was cancelled, no nodes seen");
			return;
		}
		
		XmlNode corpseNode = gameList [0].ChildNodes [0];
		for (int i = 0; i < corpseNode.ChildNodes.Count; i++) {
			CleansingItemType type = (CleansingItemType) System.Enum.Parse (typeof (CleansingItemType), corpseNode.ChildNodes[i].Attributes.GetNamedItem ("type").Value);
			float loc_x = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("x").Value);
			float loc_y = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("y").Value);
			float loc_z = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("z").Value);
			_zombieDirts[type].gameObject.transform.localPosition = new Vector3 (loc_x, loc_y, loc_z);
			
			float rot_x = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("rx").Value);
			float rot_y = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("ry").Value);
			float rot_z = float.Parse (corpseNode.ChildNodes[i].Attributes.GetNamedItem ("rz").Value);
			_zombieDirts[type].gameObject.transform.localRotation = Quaternion.Euler(rot_x, rot_y, rot_z);
		}

		Debug.Log ("Zombie " + _zombieString + " Loaded");
	}
	
	/// <summary>
	/// Writes into the project's Resources folder under the current _zombieString. Rotations are
	/// saved from eulerAngles, so loading and saving again can produce different but equivalent
	/// angle values.
	/// </summary>
	public void SavePositions ()
	{
		if (_zombieDirts == null) {
			Awake ();
		}

		XmlWriterSettings writerSettings =  new XmlWriterSettings();
		writerSettings.Indent = true;
		writerSettings.Encoding = System.Text.Encoding.UTF8;
		string _filePath = "Assets/Game/Resources/Data/MicrogameData/cleaning_dirtpos_" + _zombieString + ".xml";
		XmlWriter xmlOut = XmlWriter.Create(_filePath, writerSettings);
		
		try
		{
			xmlOut.WriteStartDocument();
			xmlOut.WriteStartElement("CleaningGame");
		
			xmlOut.WriteStartElement("Corpse");
	
			foreach (CleansingItemType filthType in _zombieDirts.Keys) {
				xmlOut.WriteStartElement("Filth");
				WriterUtils.WriteAttribute(xmlOut, "type", filthType.ToString());
				
				Vector3 pos = _zombieDirts[filthType].gameObject.transform.localPosition;
				WriterUtils.WriteAttribute (xmlOut, "x", pos.x.ToString ());
				WriterUtils.WriteAttribute(xmlOut, "y", pos.y.ToString());
				WriterUtils.WriteAttribute(xmlOut, "z", pos.z.ToString());
				
				Vector3 rot = _zombieDirts[filthType].gameObject.transform.localRotation.eulerAngles;
				WriterUtils.WriteAttribute (xmlOut, "rx", rot.x.ToString ());
				WriterUtils.WriteAttribute (xmlOut, "ry", rot.y.ToString ());
				WriterUtils.WriteAttribute (xmlOut, "rz", rot.z.ToString ());
				
				xmlOut.WriteEndElement();
			}
			
			xmlOut.WriteEndElement();
			
			xmlOut.WriteEndElement();
			
			Debug.Log ("Zombie " + _zombieString + " Saved");
		}
		
		finally
		{
			// The finally block closes the writer even when writing throws, so the file handle is
			// not left open.
			xmlOut.Close();
		}
	}
}

#endregion
