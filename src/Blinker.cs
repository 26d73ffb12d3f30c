using UnityEngine;

/// <summary>
/// Blinks the sprites of its object between full alpha and _minAlpha, one blink per _cycle seconds,
/// resting hidden for _cycleBreak seconds between blinks. With _useFade the alpha eases; without it
/// the sprites switch on and off.
/// </summary>
public class Blinker : MonoBehaviour
{
	public float _cycle = 1f;
	public float _cycleBreak;
	public float _minAlpha;
	public bool _useFade = true;
	
	private GMSprite[] _sprites;
	private bool _blinking;
	private int _maxBlinks;
	private int _blinks;
	private float _timer;
	
	void Awake()
	{
		_sprites = gameObject.GetComponentsInChildren<GMSprite>();
	}
	
	public void SetCycle(float cycle)
	{
		_cycle = cycle;
	}
	
	/// <summary>
	/// A count of 0 blinks until stopped.
	/// </summary>
	public void StartBlinker(int blinks)
	{
		_maxBlinks = blinks;
		_blinks = 0;
		_timer = 0f;
		_blinking = true;
	}
	
	public void StopBlinker()
	{
		_blinking = false;
	}
	
	public void StopBlinkerWithAlpha(float alpha)
	{
		_blinking = false;
		SetAlpha(alpha);
	}
	
	public void HideSprites()
	{
		SetAlpha(0f);
	}
	
	void Update()
	{
		if(!_blinking)
		{
			return;
		}
		
		_timer += Time.deltaTime;
		if(_timer >= _cycle + _cycleBreak)
		{
			_timer -= _cycle + _cycleBreak;
			_blinks++;
			if(_maxBlinks > 0 && _blinks >= _maxBlinks)
			{
				StopBlinkerWithAlpha(_minAlpha);
				return;
			}
		}
		
		if(_timer >= _cycle)
		{
			SetAlpha(_minAlpha);
		}
		else if(_useFade)
		{
			// Up to full alpha at half the cycle and back down.
			float wave = Mathf.Sin(Mathf.PI * _timer / _cycle);
			SetAlpha(_minAlpha + (1f - _minAlpha) * wave);
		}
		else
		{
			SetAlpha(_timer < _cycle * 0.5f ? 1f : _minAlpha);
		}
	}
	
	private void SetAlpha(float alpha)
	{
		for(int i = 0; i < _sprites.Length; i++)
		{
			_sprites[i].SetAlpha(alpha);
		}
	}
}
