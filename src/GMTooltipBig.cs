using UnityEngine;

/// <summary>
/// Extended GMTooltip but with additional features
/// for bigger area and Yflipping
/// </summary>
public class GMTooltipBig : GMTooltip
{
	public bool _yFlip = false;
	
	public override void SetText(string text)
	{
		// Text is wrapped before measuring so the background fits the wrapped width.
		_text.WrapTextDynamic(text);
		ScaleBGToTextSize();
	}
	
	public override void SetPosition(Vector3 pos)
	{
		// The box hangs below the point instead of above it as in the base tooltip.
		pos.y -= (_spriteHeight/2f);
		if(_reversed)
		{
			pos.x += ((_spriteWidth*_size)/2f + _arrowWidth);
		}
		else
		{
			pos.x -= ((_spriteWidth*_size)/2f + _arrowWidth);
		}
		this.gameObject.transform.position = pos;
	}
}
