/*
 * Runs a photo-booth microgame: a zombie sprite cycles through timed poses while a silhouette
 * shows the target pose, and pressing the shutter wins only if the pose on screen matches that
 * target. Initialize must run first to find the child sprites and build the shared pose tables.
 * Setup or Setup_Test then loads the round data, builds the pose order and the per-zombie frame
 * names. Show displays the first pose, and Shown starts the pose timer that Update counts down.
 * TakePhoto ends the round either way and reports the result to the parent window, whose end flag
 * also gates mouse input.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotoBooth : MonoBehaviour
{
	
	//===========================================================================
	// VARIABLES RELATED TO CAMERA / PHOTO BOOTH
	//===========================================================================
	
	// Photo Sprite Collections
	private const string PHOTO_COLLECTION_1 = "SpriteCollections/microgames/photo";
	/// <summary>
	/// HAPPY and SHY frames are loaded from this second collection and the other poses from the
	/// first; POSE_COLLECTION and InitializeSpriteAssignment keep the same split.
	/// </summary>
	private const string PHOTO_COLLECTION_2 = "SpriteCollections/microgames/photo_otherposes";
	
	// Sprite name identifiers
	private const string ZOMBIE_PREFIX = "z";
	/// <summary>
	/// Appended to a pose frame name to get its silhouette frame, e.g. "z1b-1" becomes "z1b-1s".
	/// </summary>
	private const string SILHOUETTE_SUFFIX = "s";
	
	// Flash time			
	private const float FLASH_TIME = 0.3f;
	
	// The parent window for this subwindow
	private MicrogamesWindow _mainWindow;
	
	// The camera button the player presses
	private Button _shutterButton;
	
	// The zombie sprite
	private GMSprite _poseSprite;
	/// <summary>
	/// _poseSprite2 draws HAPPY and SHY, while _poseSprite draws ANGRY, SLEEPING and PHOTOBOMB.
	/// </summary>
	private GMSprite _poseSprite2;

	/// <summary>
	/// Silhouettes of the target pose, split between the two objects the same way as the pose
	/// sprites.
	/// </summary>
	private GMSprite _sampleSprite;
	private GMSprite _sampleSprite2;
	
	// White flash sprite that occurs when camera shoots
	private GMSprite _whiteFlash;
	
	private GMParticles _flashParticles;
	
	private Dictionary<PhotoGamePoseType, GMSprite> _poseSprites;
	private Dictionary<PhotoGamePoseType, GMSprite> _sampleSprites;
	
	// The names of all the sprites in the pose set
	private Dictionary<PhotoGamePoseType, string> _activeSpriteNames;
	
	// Which pose in the pose set we're on
	private int _currentPoseIndex;
	
	private List<PhotoGamePoseData> _poseList;
	
	/// <summary>
	/// Seconds left before the current pose advances; it is reloaded from each new pose's duration.
	/// </summary>
	private float _timeCounter;
	/// <summary>
	/// Stays false from setup until Shown, and becomes false again on any shutter press, so poses
	/// only cycle during live play.
	/// </summary>
	private bool _playing;
	
	/// <summary>
	/// Seconds left of the white flash fade; zero means no fade is running.
	/// </summary>
	private float _flashTimeCounter;
	
	
	//===========================================================================
	// END
	//===========================================================================
	
	private static Dictionary<PhotoGamePoseType,string> POSE_NAME;
	private static Dictionary<PhotoGamePoseType,string> POSE_COLLECTION;
	private PhotoGameData _photoData;
	
	/// <summary>
	/// Only valid after Setup or Setup_Test has loaded _photoData.
	/// </summary>
	public float GameTime { get { return _photoData.gameTime; } }
	
	// Used to initialise any variables or prefabs used in this microgame
	public void Initialize(MicrogamesWindow parent)
	{
		_mainWindow = parent;
		InitializeStatic();
		// Grab the camera shutter button
		_shutterButton = gameObject.GetComponentInChildren<Button>();
		_shutterButton.InitializeFromPrefab();
		_shutterButton.SetToDefault();
		_shutterButton._buttonPressedEvent = TakePhoto;
		
		// Passing true includes inactive children, so hidden sprites are still found; sprites with
		// any other name are ignored.
		foreach (GMSprite spr in gameObject.GetComponentsInChildren<GMSprite>(true))
		{
			if (spr.name == "zombie_poseset_1")
				_poseSprite = spr;
			
			else if (spr.name == "zombie_poseset_2")
				_poseSprite2 = spr;
			
			else if (spr.name == "zombie_sample_1")
				_sampleSprite = spr;
			
			else if (spr.name == "zombie_sample_2")
				_sampleSprite2 = spr;
			
			else if (spr.name == "white_flash")
				_whiteFlash = spr;
		}
		
		// The particles sit beside the flash at its local position with z reduced by 1, then are
		// stopped with play-on-awake off so they play only on a winning shot.
		_flashParticles = new GMParticles("micro_photo");
		_flashParticles._gameObject.transform.parent = _whiteFlash.transform.parent;
		Vector3 flashPos = _whiteFlash.gameObject.transform.localPosition;
		flashPos.z -= 1f;
		_flashParticles._gameObject.transform.localPosition = flashPos;
		_flashParticles.Stop();
		_flashParticles._particleSytem.playOnAwake = false;
		
		// Must follow the lookup loop, because it stores the sprite references found there.
		InitializeSpriteAssignment();
	}
	private void InitializeStatic()
	{
		// The null checks keep later instances from adding the keys again, which Dictionary.Add
		// would reject with an exception.
		if(POSE_NAME == null)
		{
			POSE_NAME = new Dictionary<PhotoGamePoseType, string>();
			POSE_NAME.Add(PhotoGamePoseType.HAPPY,"-1");
			POSE_NAME.Add(PhotoGamePoseType.SHY,"-2");
			POSE_NAME.Add(PhotoGamePoseType.ANGRY,"-3");
			POSE_NAME.Add(PhotoGamePoseType.SLEEPING,"-4");
			POSE_NAME.Add(PhotoGamePoseType.PHOTOBOMB,"-5");
		}
		
		if(POSE_COLLECTION == null)
		{
			POSE_COLLECTION = new Dictionary<PhotoGamePoseType, string>();
			POSE_COLLECTION.Add(PhotoGamePoseType.HAPPY,PHOTO_COLLECTION_2);
			POSE_COLLECTION.Add(PhotoGamePoseType.SHY,PHOTO_COLLECTION_2);
			POSE_COLLECTION.Add(PhotoGamePoseType.ANGRY,PHOTO_COLLECTION_1);
			POSE_COLLECTION.Add(PhotoGamePoseType.SLEEPING,PHOTO_COLLECTION_1);
			POSE_COLLECTION.Add(PhotoGamePoseType.PHOTOBOMB,PHOTO_COLLECTION_1);
		}
	}
	
	private void InitializeSpriteAssignment()
	{
		_poseSprites = new Dictionary<PhotoGamePoseType, GMSprite>();
		_poseSprites.Add(PhotoGamePoseType.HAPPY, _poseSprite2);
		_poseSprites.Add(PhotoGamePoseType.SHY, _poseSprite2);
		_poseSprites.Add(PhotoGamePoseType.ANGRY, _poseSprite);
		_poseSprites.Add(PhotoGamePoseType.SLEEPING, _poseSprite);
		_poseSprites.Add(PhotoGamePoseType.PHOTOBOMB, _poseSprite);
		
		_sampleSprites = new Dictionary<PhotoGamePoseType, GMSprite>();
		_sampleSprites.Add(PhotoGamePoseType.HAPPY, _sampleSprite2);
		_sampleSprites.Add(PhotoGamePoseType.SHY, _sampleSprite2);
		_sampleSprites.Add(PhotoGamePoseType.ANGRY, _sampleSprite);
		_sampleSprites.Add(PhotoGamePoseType.SLEEPING, _sampleSprite);
		_sampleSprites.Add(PhotoGamePoseType.PHOTOBOMB, _sampleSprite);
	}

	// Set up a new game
	public void Setup_Test(int testLevel)
	{
		_photoData = MicrogameManager.GetInstance().GetPhotoData(testLevel);
		// Test rounds always use the zombie sprite name "1b", giving frame names such as "z1b-1".
		SetupZombieSprite("1b");
		Setup_PhotoBooth();
		
	}
	
	public void Setup(Zombie zombie)
	{
		_photoData = MicrogameManager.GetInstance().GetPhotoData(zombie.GetCurrentActivity()._activityVariable);
		SetupZombieSprite(zombie._spriter);
		Setup_PhotoBooth();
	}
	/// <summary>
	/// Builds one frame name per pose from the prefix, the zombie's sprite name and the pose
	/// suffix, e.g. "1b" with HAPPY gives "z1b-1". The dictionary is created once, and its values
	/// are overwritten each round.
	/// </summary>
	private void SetupZombieSprite(string zombiename){
		if(_activeSpriteNames == null)
		{
			_activeSpriteNames = new Dictionary<PhotoGamePoseType, string>();
			_activeSpriteNames.Add(PhotoGamePoseType.HAPPY,string.Empty);
			_activeSpriteNames.Add(PhotoGamePoseType.SHY,string.Empty);
			_activeSpriteNames.Add(PhotoGamePoseType.ANGRY,string.Empty);
			_activeSpriteNames.Add(PhotoGamePoseType.SLEEPING,string.Empty);
			_activeSpriteNames.Add(PhotoGamePoseType.PHOTOBOMB,string.Empty);
		}
		//Load the sprite names by key
		_activeSpriteNames[PhotoGamePoseType.HAPPY] = ZOMBIE_PREFIX+zombiename+POSE_NAME[PhotoGamePoseType.HAPPY];
		_activeSpriteNames[PhotoGamePoseType.SHY] = ZOMBIE_PREFIX+zombiename+POSE_NAME[PhotoGamePoseType.SHY];
		_activeSpriteNames[PhotoGamePoseType.ANGRY] = ZOMBIE_PREFIX+zombiename+POSE_NAME[PhotoGamePoseType.ANGRY];
		_activeSpriteNames[PhotoGamePoseType.SLEEPING] = ZOMBIE_PREFIX+zombiename+POSE_NAME[PhotoGamePoseType.SLEEPING];
		_activeSpriteNames[PhotoGamePoseType.PHOTOBOMB] = ZOMBIE_PREFIX+zombiename+POSE_NAME[PhotoGamePoseType.PHOTOBOMB];
	}
	
	// Set up the photo booth for a new round
	private void Setup_PhotoBooth()
	{
		// Cleared so that Update does not advance poses before Shown starts play.
		_playing = false;
		
		SetupPoseList();
		SetupSampleSprite();
		
		_currentPoseIndex = 0;
		// Generate initial pose
		_timeCounter = _poseList[_currentPoseIndex].duration;
		SetPose(_poseList[_currentPoseIndex].type);
		Show ();
	}

	private void SetupPoseList()
	{
		if(_poseList == null)
		{
			_poseList = new List<PhotoGamePoseData>();
		}
		
		// Cleared and refilled each round so that repeated setups do not pile up poses.
		_poseList.Clear();
		_poseList.AddRange(_photoData.posesAvailable);
		
		//This is where we can shuffle if needed
		if(_photoData.shuffle)
		{
			// Each pass draws a random index from the remaining copies (the int form of
			// Random.Range excludes the upper bound) and moves that entry over, which produces a
			// random permutation.
			List<PhotoGamePoseData> allposes = new List<PhotoGamePoseData>(_poseList);
			_poseList.Clear();
			int count = allposes.Count;
			for(int i = 0; i < count; ++i)
			{
				int index = Random.Range(0,allposes.Count);
				_poseList.Add(allposes[index]);
				allposes.RemoveAt(index);
			}
			
			//Can't have the target pose as the first pose.
			if(_poseList[0].type == _photoData.targetPose)
			{
				// Reversing moves the target from the front to the end, so the round does not open
				// on the winning pose.
				_poseList.Reverse();
			}
		}
	}
	
	private void SetupSampleSprite()
	{
		_sampleSprite.SetVisible(false);
		_sampleSprite2.SetVisible(false);
		
		_sampleSprites[_photoData.targetPose].SetVisible(true);
		_sampleSprites[_photoData.targetPose].SetSpriteDetails(POSE_COLLECTION[_photoData.targetPose],_activeSpriteNames[_photoData.targetPose]+SILHOUETTE_SUFFIX);
	}

	/// <summary>
	/// Hides every sprite, then shows only the target silhouette and the sprite for the current
	/// pose.
	/// </summary>
	public void Show()
	{
		_poseSprite.SetVisible(false);
		_poseSprite2.SetVisible(false);
		
		_sampleSprite.SetVisible(false);
		_sampleSprite2.SetVisible(false);
		
		_whiteFlash.SetVisible(false);
		
		_sampleSprites[_photoData.targetPose].SetVisible(true);
		_poseSprites[_poseList[_currentPoseIndex].type].SetVisible(true);
	}

	/// <summary>
	/// Clears any leftover flash and particles from an earlier round, then enables play so that
	/// Update starts cycling poses.
	/// </summary>
	public void Shown()
	{
		_whiteFlash.SetVisible(false);
		_flashParticles.Stop();
		_flashParticles._gameObject.SetActiveRecursively(false);
		
		// Shutter button not moving, we just have to update its hitbox
		_shutterButton.UpdateHitBox();
		_playing = true;
	}
	
	// Update pose and flash status
	private void Update()
	{
		if(_playing)
		{
			_timeCounter -= Time.deltaTime;
			
			// At most one pose advance happens per frame, even if deltaTime is larger than the
			// time remaining.
			if (_timeCounter <= 0f)
			{
				NextPose();
			}
		}
		//Flash effect
		if (_flashTimeCounter > 0f)
		{
			_flashTimeCounter -= Time.deltaTime;
			
			// Restrict it from going below 0
			if (_flashTimeCounter < 0f)
				_flashTimeCounter = 0f;
			
			// Alpha fades linearly with the time remaining, e.g. 0.15 of 0.3 seconds left gives
			// 0.5; the clamp above makes the last frame exactly 0.
			_whiteFlash.SetAlpha(_flashTimeCounter / (FLASH_TIME));
		}
	}
	
	private void SetPose(PhotoGamePoseType pose)
	{
		// Both objects are hidden first, so a switch between pose groups leaves no stale pose on
		// screen.
		_poseSprite.SetVisible(false);
		_poseSprite2.SetVisible(false);
		_poseSprites[pose].SetVisible(true);
		_poseSprites[pose].SetSpriteDetails(POSE_COLLECTION[pose],_activeSpriteNames[pose]);
	}

	private void NextPose()
	{
		_currentPoseIndex++;
		// Wraps to the first pose, so the sequence repeats for as long as play continues.
		if(_currentPoseIndex >= _poseList.Count)
		{
			_currentPoseIndex = 0;
		}
		_timeCounter = _poseList[_currentPoseIndex].duration;
		SetPose(_poseList[_currentPoseIndex].type);
	}
	
	// Button listener for when player clicks the button
	public void TakePhoto()
	{
		//Play SFX then take the pic
		AppManager.GetInstance().PlaySFX("microgames/camera_shoot",false);
		_flashTimeCounter = FLASH_TIME;
		_whiteFlash.SetVisible(true);
		
		
		// Compares the pose shown at the moment of the press with the target; any other pose
		// loses, and both paths stop the cycling.
		if(_poseList[_currentPoseIndex].type == _photoData.targetPose)
		{
			_flashParticles.Play();
			_playing = false;
			_mainWindow.MicrogameWon();
			_mainWindow.PlayDefaultUltraLoca();
			return;
		}
		_playing = false;
		_mainWindow.MicrogameLost();
	}
	
	public bool MouseDown(float x, float y)
	{
		// Once the parent window has set its end flag, input is ignored and reported as unhandled.
		if(_mainWindow._endFlag)
		{
			return false;
		}
		return _shutterButton.MouseDownCollider(x, y);
	}
	public bool MouseUp(float x, float y)
	{
		if(_mainWindow._endFlag){return false;}
		return _shutterButton.MouseUpCollider(x, y);
	}
	public void MouseMove(float x, float y)
	{
		if(_mainWindow._endFlag){return;}
		_shutterButton.MouseMoveCollider(x, y);
	}
}
