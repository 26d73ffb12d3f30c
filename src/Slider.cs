using UnityEngine;

/// <summary>
/// Volume slider: a knob dragged along a bar. The value (0 to 1) is previewed through AppManager's
/// temporary volume for its VolumeType, so the options window can still commit or drop it.
/// </summary>
public class Slider
{
	public GMSprite _bar;
	public GMSprite _knob;

	private VolumeType _type;
	private float _value;
	private float _margin;
	private bool _dragging;

	public Slider(VolumeType type)
	{
		_type = type;
	}

	/// <summary>
	/// margin is the share of the bar's width at each end that the knob does not go into.
	/// </summary>
	public void SetSprites(GMSprite bar, GMSprite knob, float margin)
	{
		_bar = bar;
		_knob = knob;
		_margin = margin;
	}

	public void SetValue(float value)
	{
		_value = Mathf.Clamp01(value);
		float left, right;
		GetRange(out left, out right);
		Vector3 pos = _knob.transform.position;
		pos.x = ScreenUtils.ScreenToWorldX(left + (right - left) * _value);
		_knob.transform.position = pos;
		_knob.UpdateHitBox();
	}

	public void MouseDown(float x, float y)
	{
		_bar.UpdateHitBox();
		if (_knob.HitTest(x, y) || _bar.HitTest(x, y))
		{
			_dragging = true;
			Drag(x);
		}
	}

	public void MouseMove(float x, float y)
	{
		if (_dragging)
		{
			Drag(x);
		}
	}

	public void MouseUp(float x, float y)
	{
		if (_dragging)
		{
			Drag(x);
			_dragging = false;
		}
	}

	private void Drag(float x)
	{
		float left, right;
		GetRange(out left, out right);
		SetValue((x - left) / (right - left));
		if (_type == VolumeType.BGM)
		{
			AppManager.GetInstance().SetTemporaryBGMVolume(_value);
		}
		else
		{
			AppManager.GetInstance().SetTemporarySFXVolume(_value);
		}
	}

	/// <summary>
	/// Screen x of the knob at value 0 and at value 1.
	/// </summary>
	private void GetRange(out float left, out float right)
	{
		GmBox box = _bar.GetHitBox();
		float margin = box.Width * _margin;
		left = box._bottomLeft.x + margin;
		right = box._topRight.x - margin;
	}
}
