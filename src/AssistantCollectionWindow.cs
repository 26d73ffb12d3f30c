using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel of the upgrade phase listing every assistant as a row: the parts collected so far, or the
/// complete assistant ready to be dragged onto a station platform and upgraded.
/// </summary>
public class AssistantCollectionWindow : Window
{
	private List<AssistantUpgradeGroup> _groups;
	private int _heldGroup = -1;

	public AssistantCollectionWindow()
	{
		SetupWindow("AssistantCollectionWindow");
		GMTween gmTween = _gameObject.GetComponent<GMTween>();
		gmTween.SetupFromBelow(1.5f);
		gmTween._windowShowEvent = Shown;
		gmTween._windowHideEvent = Hidden;
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.ASSISTANT_WINDOW;
		AssignButtonFunctions();

		// The rows come from their own prefab, one per assistant, stacked under "rows".
		_groups = new List<AssistantUpgradeGroup>();
		Transform rows = _gameObject.transform.FindChild("rows");
		Assertion.AssertNotNull(rows, "rows");
		GameObject rowPrefab = PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/AssistantUpgradeGroup");
		for (int id = 1; id <= GlobalVariables.MAX_ASSISTANTS; id++)
		{
			GameObject row = (GameObject)Object.Instantiate(rowPrefab);
			row.name = "assistant" + id;
			row.transform.parent = rows;
			row.transform.localPosition = new Vector3(0f, -0.22f * (id - 1), 0f);
			AssistantUpgradeGroup group = row.GetComponent<AssistantUpgradeGroup>();
			group.SetAssistantId(id);
			_groups.Add(group);
		}
		_gameObject.SetActiveRecursively(false);
	}

	public override void AssignButtonFunctions()
	{
		_buttons["button_close"]._buttonPressedEvent = ClickedClose;
	}

	public void ClickedClose()
	{
		Hide();
	}

	public override void Show()
	{
		Refresh();
		base.Show();
	}

	public void Shown()
	{
		_state = WindowState.NORMAL;
		RefreshButtonHitboxes();
		foreach (AssistantUpgradeGroup group in _groups)
		{
			group.Show();
			group.UpdateHitBox();
			group.Shown();
		}
	}

	public void Hidden()
	{
		_state = WindowState.HIDDEN;
		foreach (AssistantUpgradeGroup group in _groups)
		{
			group.Hide();
		}
		_heldGroup = -1;
	}

	/// <summary>
	/// Rereads every row from the profile and the live assistants, after a purchase or a move.
	/// </summary>
	public void Refresh()
	{
		foreach (AssistantUpgradeGroup group in _groups)
		{
			group.SetAssistantId(group.GetAssistantId());
			if (_state == WindowState.NORMAL)
			{
				group.Show();
			}
		}
	}

	public override bool MouseDown(float x, float y)
	{
		if (_state != WindowState.NORMAL)
		{
			return false;
		}
		// A press on the panel itself stays with the panel.
		bool hit = base.MouseDown(x, y) || _sprites["bg"].HitTest(x, y);
		for (int i = 0; i < _groups.Count; i++)
		{
			if (_groups[i].MouseDown(x, y))
			{
				_heldGroup = i;
				hit = true;
			}
		}
		return hit;
	}

	public override void MouseMove(float x, float y)
	{
		if (_state != WindowState.NORMAL)
		{
			return;
		}
		base.MouseMove(x, y);
		foreach (AssistantUpgradeGroup group in _groups)
		{
			group.MouseMove(x, y);
		}
	}

	public override bool MouseUp(float x, float y)
	{
		if (_state != WindowState.NORMAL)
		{
			return false;
		}
		bool hit = base.MouseUp(x, y) || _sprites["bg"].HitTest(x, y);
		foreach (AssistantUpgradeGroup group in _groups)
		{
			hit = group.MouseUp(x, y) || hit;
		}
		bool dropped = _heldGroup != -1;
		_heldGroup = -1;
		if (dropped)
		{
			Refresh();
		}
		return hit || dropped;
	}

	public bool IsHoldingAssistant()
	{
		return _heldGroup != -1;
	}

	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}
