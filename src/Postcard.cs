/*
 * Builds one achievement card from a prefab under the given parent and chooses its picture and
 * title by whether the achievement is unlocked. Mouse events go straight to the card's sprite,
 * whose click handler reports the card through PostcardsManager's focus event. The unlocked state
 * is read once, when the card is built.
 */
using UnityEngine;

/// <summary>
/// One achievement on the postcard wall: its picture and title when unlocked, a locked card
/// otherwise. Clicking an unlocked card asks the manager to focus it.
/// </summary>
public class Postcard
{
	public const string POSTCARD_COLLECTION = "SpriteCollections/Achievements/postcards";
	private const string LOCKED_SPRITE = "postcard_locked";

	public GameObject _gameObject;

	private GMSpriteObject _image;
	private GMText _title;
	private AchievementManager.Achievement _data;
	private bool _unlocked;

	public AchievementManager.Achievement Data
	{
		get { return _data; }
	}

	public Postcard(AchievementManager.Achievement data, GameObject parent)
	{
		_data = data;
		_gameObject = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Achievements/Postcard"));
		Assertion.AssertNotNull(_gameObject, "Postcard");
		_gameObject.name = "postcard_" + data._ID;
		_gameObject.transform.parent = parent.transform;

		_image = _gameObject.GetComponent<GMSpriteObject>();
		_title = _gameObject.GetComponentInChildren<GMText>();

		// Read only here, so a card built before its achievement unlocks stays locked until the
		// wall is rebuilt.
		_unlocked = AchievementManager.GetInstance().IsUnlocked(data._ID);
		_image.SetSpriteDetails(POSTCARD_COLLECTION, _unlocked ? data._icon : LOCKED_SPRITE);
		if (_unlocked)
		{
			// The "_T" key is also used by PostcardsManager.SetFocusedPostcard for the large view.
			_title.SetText(Language.Get(data._ID + "_T"));
		}
		else
		{
			_title.SetVisible(false);
		}
		_image._onClick = Clicked;
	}

	public void SetPosition(float x, float y)
	{
		_image.SetPosition(new Vector2(x, y));
	}

	private void Clicked(GMSpriteObject obj)
	{
		// Locked cards ignore clicks; with no focus listener set, a click does nothing.
		if (_unlocked && PostcardsManager.GetInstance()._OnPostcardFocused != null)
		{
			PostcardsManager.GetInstance()._OnPostcardFocused(this);
		}
	}

	public bool MouseDown(float x, float y)
	{
		return _image.MouseDown(x, y);
	}

	public bool MouseUp(float x, float y)
	{
		return _image.MouseUp(x, y);
	}

	public void MouseMove(float x, float y)
	{
		_image.MouseMove(x, y);
	}
}
