using UnityEngine;

/// <summary>
/// Animates one kind of loading screen: Loading hands it the screen's object and then each loading
/// step, 1 to 10.
/// </summary>
public abstract class LoadUpdate
{
	public const int MAX_FRAME = 10;
	
	protected GameObject _gameObject;
	protected Loading _loading;
	
	public virtual void Start(GameObject loadScreen)
	{
		_gameObject = loadScreen;
	}
	
	public void SetLoadClass(Loading loading)
	{
		_loading = loading;
	}
	
	public abstract void Update(int frame);
	
	public virtual void Destroy()
	{
		_gameObject = null;
		_loading = null;
	}
}
