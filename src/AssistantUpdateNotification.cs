using UnityEngine;

/// <summary>
/// In-level pop-up telling that an assistant part was found: it shows the assistant's parts,
/// found ones lit and missing ones dimmed.
/// </summary>
public class AssistantUpdateNotification : Notification
{
	private GMSprite[] _parts;

	public void SetUp()
	{
		SetAnimation("assistant_update");
		_parts = new GMSprite[5];
		for (int i = 0; i < _parts.Length; i++)
		{
			Transform child = gameObject.transform.FindChild("part_" + i);
			Assertion.AssertNotNull(child, "part_" + i);
			_parts[i] = child.gameObject.GetComponent<GMSprite>();
		}
	}

	/// <summary>
	/// Shows the parts of the assistant whose part was found last in the level.
	/// </summary>
	public new void Show()
	{
		int id = AssistantManager.GetInstance().GetLastCapturedID();
		AssistantData data = GMDataManager.GetInstance()._assistantDatabase[id];
		Color found = new Color(1f, 1f, 1f, 1f);
		Color missing = new Color(0.05f, 0.05f, 0.05f, 1f);
		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i].SwitchSprite(data.GetIngameImageName((AssistantPart)i));
			_parts[i].SetColor(AssistantManager.GetInstance().HasPart(id, i) ? found : missing);
		}
		SetText(Language.Get("ASSISTANT_PART_FOUND"));
		base.Show();
	}
}
