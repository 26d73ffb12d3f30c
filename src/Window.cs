/*
 * Base class for prefab-driven UI windows. SetupWindow instantiates a prefab from GMPrefabs/UI and
 * indexes its child Buttons, GMSprites and GMTexts by object name, and subclasses look elements up
 * by those names. Show and Hide start the GMTween and set _state. Mouse events are forwarded to
 * every button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Window : InputHandler
{
	public GameObject _gameObject;

	public Dictionary<string, GMSprite> _sprites;

	public Dictionary<string, GMText> _texts;

	public Dictionary<string, Button> _buttons;

	public iTweenEvent _tweenEvent;

	public UI_Type _uiType;

	public WindowState _state;

	public bool _pauseTime;

	public Dictionary<string, GMSpriteObject> _objects;

	public abstract void AssignButtonFunctions();

	public abstract void Destroy();

	public void SetupWindow(string prefabName)
	{
		_pauseTime = false;
		GameObject prefab = PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/" + prefabName);
		_gameObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
		_gameObject.name = prefabName;
		Button[] buttons = _gameObject.GetComponentsInChildren<Button>();
		GMSprite[] sprites = _gameObject.GetComponentsInChildren<GMSprite>();
		GMText[] texts = _gameObject.GetComponentsInChildren<GMText>();
		SetupButtons(buttons);
		SetupSprites(sprites);
		SetupText(texts);
	}

	public void SetupButtons(Button[] buttonList)
	{
		_buttons = new Dictionary<string, Button>();
		for (int i = 0; i < buttonList.Length; i++)
		{
			buttonList[i].InitializeFromPrefab();
			buttonList[i].SetToDefault();
			// Dictionary.Add throws on a duplicate key, so button names must be unique within a
			// prefab. The same holds for sprites and texts.
			_buttons.Add(buttonList[i].name, buttonList[i]);
		}
	}

	public void SetupSprites(GMSprite[] spriteList)
	{
		_sprites = new Dictionary<string, GMSprite>();
		_objects = new Dictionary<string, GMSpriteObject>();
		for (int i = 0; i < spriteList.Length; i++)
		{
			// A sprite that carries a GMSpriteObject goes only into _objects, so GetSprite and
			// _sprites never find it.
			if (spriteList[i].GetComponent<GMSpriteObject>() != null)
			{
				_objects.Add(spriteList[i].name, spriteList[i].GetComponent<GMSpriteObject>());
			}
			else
			{
				_sprites.Add(spriteList[i].name, spriteList[i]);
			}
		}
	}

	public void SetupText(GMText[] textList)
	{
		_texts = new Dictionary<string, GMText>();
		for (int i = 0; i < textList.Length; i++)
		{
			_texts.Add(textList[i].name, textList[i]);
		}
		SetupLocalizedTexts();
	}

	public void SetupLocalizedTexts()
	{
		foreach (string key in _texts.Keys)
		{
			GMText label = _texts[key];
			// A text whose name contains "value" keeps its prefab text. Any other text treats its
			// current text as a language key.
			if (!label.name.Contains("value"))
			{
				_texts[key].SetText(Language.Get(label.text));
			}
		}
	}

	public virtual void Show()
	{
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;
		AppManager.GetInstance().PlaySFX("windowopen", false);
	}

	public void Hide()
	{
		// Hiding an inactive window does nothing and leaves _state unchanged.
		if (_gameObject.active)
		{
			_gameObject.GetComponent<GMTween>().Hide();
			_state = WindowState.LEAVING;
		}
	}

	public void SetLayer(float z)
	{
		Vector3 localPosition = _gameObject.transform.localPosition;
		// The z value is negated: SetLayer(5) puts the window at z -5.
		localPosition.z = -1f * z;
		_gameObject.transform.localPosition = localPosition;
	}

	public virtual bool MouseDown(float x, float y)
	{
		bool hit = false;
		if (_buttons == null)
		{
			return false;
		}
		foreach (string key in _buttons.Keys)
		{
			// The || short-circuits, so buttons after the first hit get no MouseDown call.
			hit = hit || _buttons[key].MouseDown(x, y);
		}
		return hit;
	}

	public virtual void MouseMove(float x, float y)
	{
		if (_buttons != null)
		{
			foreach (string key in _buttons.Keys)
			{
				_buttons[key].MouseMove(x, y);
			}
		}
	}

	public virtual bool MouseUp(float x, float y)
	{
		if (_buttons == null)
		{
			return false;
		}
		bool hit = false;
		foreach (string key in _buttons.Keys)
		{
			hit = hit || _buttons[key].MouseUp(x, y);
		}
		return hit;
	}

	public GMSprite GetSprite(string spriteName)
	{
		if (_sprites.ContainsKey(spriteName))
		{
			return _sprites[spriteName];
		}
		// Returns null for an unknown name instead of throwing.
		return null;
	}

	public void RefreshButtonHitboxes()
	{
		foreach (string key in _buttons.Keys)
		{
			_buttons[key].SetHitBox();
		}
	}
}
