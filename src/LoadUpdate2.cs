using UnityEngine;

/// <summary>
/// Graveyard loading screen: the "walker" child moves from the "start" node to the "end" node, one
/// tenth of the way per step.
/// </summary>
public class LoadUpdate2 : LoadUpdate
{
	private Transform _walker;
	private Vector3 _start;
	private Vector3 _end;
	
	public override void Start(GameObject loadScreen)
	{
		base.Start(loadScreen);
		_walker = loadScreen.transform.FindChild("walker");
		_start = loadScreen.transform.FindChild("start").localPosition;
		_end = loadScreen.transform.FindChild("end").localPosition;
	}
	
	public override void Update(int frame)
	{
		_walker.localPosition = Vector3.Lerp(_start, _end, (float)frame / MAX_FRAME);
	}
}
