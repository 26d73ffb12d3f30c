using UnityEngine;

/// <summary>
/// Arrow that bobs between two offsets from the object a tutorial points at; with no target it is
/// hidden.
/// </summary>
public class TutorialArrow : MonoBehaviour
{
	public GMSprite _sprite;
	public GameObject _target;
	
	private Vector2 _startOffset;
	private Vector2 _endOffset;
	private float _layer = GlobalVariables.UI_LAYER;
	private float _time;
	private bool _side;
	
	// A plain target gets the arrow pointing down from just above it.
	private static Vector2 START_OFFSET = new Vector2(0f, 0.3f);
	private static Vector2 END_OFFSET = new Vector2(0f, 0.2f);
	
	void Awake()
	{
		_sprite = transform.FindChild("arrow").gameObject.GetComponent<GMSprite>();
		SetTarget(null);
	}
	
	void Update()
	{
		if(_target == null)
		{
			return;
		}
		
		// One bob from start to end and back takes two seconds.
		_time += Time.deltaTime;
		Vector2 offset = Vector2.Lerp(_startOffset, _endOffset, Mathf.PingPong(_time, 1f));
		Vector3 pos = _target.transform.position;
		transform.position = new Vector3(pos.x + offset.x, pos.y + offset.y, -_layer);
	}
	
	public void SetTarget(GameObject obj)
	{
		if(_side)
		{
			_sprite.SwitchSprite("arrow_down");
			_sprite.UndoFlip();
			_side = false;
		}
		SetTargetWithOffset(obj, START_OFFSET, END_OFFSET);
	}
	
	public void SetTargetWithOffset(GameObject obj, Vector2 start, Vector2 end)
	{
		_target = obj;
		_startOffset = start;
		_endOffset = end;
		_time = 0f;
		
		gameObject.SetActiveRecursively(obj != null);
		Update();
	}
	
	/// <summary>
	/// Points sideways instead of down, until the next SetTarget.
	/// </summary>
	public void SetSideArrow()
	{
		_sprite.SwitchSprite("arrow_side");
		_side = true;
	}
	
	public void SetLayer(float layer)
	{
		_layer = layer;
		Update();
	}
}
