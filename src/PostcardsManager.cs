using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the postcard wall of the achievements screen, one postcard per achievement in rows of
/// COLUMNS, with a back button and a large view of the focused postcard. Created on first use;
/// Destroy clears it for the next visit.
/// </summary>
public class PostcardsManager
{
	private const int COLUMNS = 5;
	private const float FIRST_X = 152.0f;
	private const float FIRST_Y = 600.0f;
	private const float STEP_X = 180.0f;
	private const float STEP_Y = 150.0f;

	public delegate void PostcardEvent(Postcard postcard);
	public delegate void RemoveFocusEvent();

	public PostcardEvent _OnPostcardFocused;
	public RemoveFocusEvent _OnRemoveFocus;

	private GameObject _parentObject;
	private List<Postcard> _postcards;
	private Button _backButton;
	private GameObject _focusedObject;
	private GMSprite _focusedImage;
	private GMText _focusedTitle;

	private static PostcardsManager _instance;

	public static PostcardsManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new PostcardsManager();
		}
		return _instance;
	}

	/// <summary>
	/// Builds the screen and one postcard per achievement, in the order of the achievement data.
	/// </summary>
	public void Load()
	{
		_parentObject = new GameObject("PostcardsManager");
		GameObject screen = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Achievements/AchievementsObject"));
		Assertion.AssertNotNull(screen, "AchievementsObject");
		screen.transform.parent = _parentObject.transform;

		_backButton = screen.transform.FindChild("button_back").gameObject.GetComponent<Button>();
		_backButton.InitializeFromPrefab();
		_backButton._buttonPressedEvent = RemoveFocus;

		screen.transform.FindChild("text_header").gameObject.GetComponent<GMText>().SetText(Language.Get("ACHIEVEMENTS_BUTTON"));

		_focusedObject = screen.transform.FindChild("focused").gameObject;
		_focusedImage = _focusedObject.transform.FindChild("focused_image").gameObject.GetComponent<GMSprite>();
		_focusedTitle = _focusedObject.transform.FindChild("text_focused_title").gameObject.GetComponent<GMText>();

		_postcards = new List<Postcard>();
		foreach (AchievementManager.Achievement achievement in AchievementManager.GetInstance()._achievementList)
		{
			Postcard postcard = new Postcard(achievement, _parentObject);
			int i = _postcards.Count;
			postcard.SetPosition(FIRST_X + ((i % COLUMNS) * STEP_X), FIRST_Y - ((i / COLUMNS) * STEP_Y));
			_postcards.Add(postcard);
		}

		_focusedObject.SetActiveRecursively(false);
	}

	public void ShowPostcards()
	{
		_focusedObject.SetActiveRecursively(false);
	}

	public void SetFocusedPostcard(AchievementManager.Achievement data)
	{
		_focusedObject.SetActiveRecursively(true);
		_focusedImage.SetSpriteDetails(Postcard.POSTCARD_COLLECTION, data._icon);
		_focusedTitle.SetText(Language.Get(data._ID + "_T"));
	}

	/// <summary>
	/// The back button and a click on the focused postcard both end up here.
	/// </summary>
	public void RemoveFocus()
	{
		if (_OnRemoveFocus != null)
		{
			_OnRemoveFocus();
		}
	}

	public bool MouseDown(float x, float y)
	{
		if (_backButton.MouseDown(x, y))
		{
			return true;
		}
		foreach (Postcard postcard in _postcards)
		{
			if (postcard.MouseDown(x, y))
			{
				return true;
			}
		}
		return false;
	}

	public bool MouseUp(float x, float y)
	{
		if (_backButton.MouseUp(x, y))
		{
			return true;
		}
		foreach (Postcard postcard in _postcards)
		{
			if (postcard.MouseUp(x, y))
			{
				return true;
			}
		}
		return false;
	}

	public void MouseMove(float x, float y)
	{
		_backButton.MouseMove(x, y);
		foreach (Postcard postcard in _postcards)
		{
			postcard.MouseMove(x, y);
		}
	}

	public void Destroy()
	{
		if (_parentObject != null)
		{
			Object.Destroy(_parentObject);
		}
		_postcards = null;
		_instance = null;
	}
}
