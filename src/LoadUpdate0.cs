using UnityEngine;

/// <summary>
/// Plain loading screen: the "bar" child grows along x with each step.
/// </summary>
public class LoadUpdate0 : LoadUpdate
{
	private Transform _bar;
	
	public override void Start(GameObject loadScreen)
	{
		base.Start(loadScreen);
		_bar = loadScreen.transform.FindChild("bar");
	}
	
	public override void Update(int frame)
	{
		Vector3 scale = _bar.localScale;
		scale.x = (float)frame / MAX_FRAME;
		_bar.localScale = scale;
	}
}
