/// <summary>
/// One stage of a level scene. The scene forwards frames and mouse input to its current state; a
/// state that ends by itself calls _stateFinishedEvent, and the scene starts the next one.
/// </summary>
public class GameState
{
	public delegate void StateFinishedEvent();
	public StateFinishedEvent _stateFinishedEvent;
	
	public virtual void Start()
	{
	}
	
	/// <summary>
	/// Called for every state when the scene closes, started or not.
	/// </summary>
	public virtual void Stop()
	{
	}
	
	public virtual void Update(float dt)
	{
	}
	
	public virtual bool MouseDown(float x, float y)
	{
		return false;
	}
	
	public virtual bool MouseUp(float x, float y)
	{
		return false;
	}
	
	public virtual void MouseMove(float x, float y)
	{
	}
	
	protected void FinishState()
	{
		if(_stateFinishedEvent != null)
		{
			_stateFinishedEvent();
		}
	}
}
