using UnityEngine;

/// <summary>
/// Funeral-home loading screen: one of the pieces "part1" to "part10" appears per step.
/// </summary>
public class LoadUpdate1 : LoadUpdate
{
	private GMSprite[] _parts = new GMSprite[MAX_FRAME];
	
	public override void Start(GameObject loadScreen)
	{
		base.Start(loadScreen);
		for(int i = 0; i < MAX_FRAME; i++)
		{
			_parts[i] = loadScreen.transform.FindChild("part" + (i + 1)).gameObject.GetComponent<GMSprite>();
		}
	}
	
	public override void Update(int frame)
	{
		for(int i = 0; i < MAX_FRAME; i++)
		{
			_parts[i].SetVisible(i < frame);
		}
	}
}
