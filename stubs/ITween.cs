// Stand-in for the tween add-on (iTween / iTweenEvent): tweens a transform's position or scale
// over time and calls the callbacks by name on their target object, SendMessage-style.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
	public enum TweenType { MoveTo, MoveBy, ScaleTo }

	public string tweenName = "";
	public bool playAutomatically;
	public float delay;
	public TweenType type = TweenType.MoveTo;
	/// <summary>iTween arguments: time, delay, x/y/z, position, islocal, easetype ("linear" or the default easeOutExpo),
	/// ignoretimescale, onstart/oncomplete (+target, +params).</summary>
	public Dictionary<string, object> Values = new Dictionary<string, object>();

	private bool _running;
	private float _elapsed, _wait, _duration;
	private Vector3 _from, _to;
	private bool _local, _linear, _realTime, _started;

	void Start()
	{
		if (playAutomatically) Play();
	}

	public void Play()
	{
		_wait = delay + Get("delay", 0f);
		_duration = Get("time", 1f);
		_local = Get("islocal", false);
		_linear = Values.TryGetValue("easetype", out object e) && e != null && e.ToString().ToLowerInvariant() == "linear";
		_realTime = Get("ignoretimescale", false);
		// Any easetype other than "linear" gives easeOutExpo in this stub, while iTween has its
		// own curve for each named ease type, such as easeInOutQuad.
		_elapsed = 0f;
		_started = false;
		_running = true;
	}

	public void Stop() { _running = false; }

	T Get<T>(string key, T fallback) => Values.TryGetValue(key, out object v) && v != null ? (T)System.Convert.ChangeType(v, typeof(T)) : fallback;

	Vector3 Current => type == TweenType.ScaleTo ? transform.localScale : _local ? transform.localPosition : transform.position;

	void Begin()
	{
		_started = true;
		_from = Current;
		Vector3 target = Values.TryGetValue(type == TweenType.ScaleTo ? "scale" : "position", out object p) && p is Vector3 v ? v : type == TweenType.MoveBy ? Vector3.zero : _from;
		if (Values.ContainsKey("x")) target.x = Get("x", 0f);
		if (Values.ContainsKey("y")) target.y = Get("y", 0f);
		if (Values.ContainsKey("z")) target.z = Get("z", 0f);
		_to = type == TweenType.MoveBy ? _from + (_local ? target : transform.rotation * target) : target;
		Callback("onstart");
	}

	void Update()
	{
		if (!_running) return;
		float dt = _realTime ? Runtime.FrameTime : Time.deltaTime;
		if (_wait > 0f) { _wait -= dt; if (_wait > 0f) return; dt = -_wait; }
		if (!_started) Begin();
		_elapsed += dt;
		float t = _duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / _duration);
		float k = t >= 1f ? 1f : _linear ? t : 1f - Mathf.Pow(2f, -10f * t);
		Vector3 value = _from + (_to - _from) * k;
		if (type == TweenType.ScaleTo) transform.localScale = value;
		else if (_local || type == TweenType.MoveBy && transform.parent != null) transform.localPosition = type == TweenType.MoveBy && !_local ? transform.parent.InverseTransformPoint(value) : value;
		else transform.position = value;
		if (t >= 1f)
		{
			_running = false;
			Callback("oncomplete");
		}
	}

	void Callback(string key)
	{
		if (!Values.TryGetValue(key, out object method) || method == null) return;
		GameObject target = Values.TryGetValue(key + "target", out object o) && o is GameObject g ? g : gameObject;
		Values.TryGetValue(key + "params", out object arg);
		target.SendMessage(method.ToString(), arg, SendMessageOptions.DontRequireReceiver);
	}
}
