using UnityEngine;

/// <summary>
/// Background of a level scene: the funeral home of a town or its graveyard, with the sky, the
/// power-up buttons and the morning overlay the prefab holds. One per scene, made on first use.
/// </summary>
public class InteriorBackground : MonoBehaviour
{
	private const float _SHAKE_TIME = 0.5f;
	private const float _SHAKE_OFFSET = 0.02f;
	private const float _MORNING_FADE_TIME = 3f;
	
	public GMSprite _skySprite;
	
	private GameObject _background;
	private GMSprite _bgSprite;
	private GameObject _bgMover;
	private GMSprite _morningSprite;
	
	private float _shakeTimer;
	private float _morningTimer;
	private bool _morningFade;
	
	private static InteriorBackground SINGLE_INSTANCE = null;
	public static InteriorBackground GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			GameObject obj = new GameObject();
			obj.name = "InteriorBackground";
			SINGLE_INSTANCE = obj.AddComponent<InteriorBackground>();
		}
		return SINGLE_INSTANCE;
	}
	
	/// <summary>
	/// name is the art of the town, "town1" to "town10" ("town11" for the first level).
	/// </summary>
	public void Load(string name, bool interior)
	{
		string folder = interior ? "Interior" : "Graveyard";
		_background = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Backgrounds/" + folder + "Background"));
		_background.name = name;
		_background.transform.parent = gameObject.transform;
		
		_bgSprite = _background.transform.FindChild("bg").gameObject.GetComponent<GMSprite>();
		_bgSprite.SetSpriteDetails("SpriteCollections/Backgrounds/" + folder + "/" + name + "_01", 0);
		
		Transform morning = _background.transform.FindChild("morning");
		if(morning != null)
		{
			_morningSprite = morning.gameObject.GetComponent<GMSprite>();
			_morningSprite.SetAlpha(0f);
		}
		
		Transform sky = _background.transform.FindChild("sky");
		if(sky != null)
		{
			sky.gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Shows the sky behind the background, for towns with a moving sky.
	/// </summary>
	public void PrepareSky()
	{
		GameObject sky = _background.transform.FindChild("sky").gameObject;
		sky.active = true;
		_skySprite = sky.GetComponent<GMSprite>();
	}
	
	public GameObject GetChildObject(string name)
	{
		return _background.transform.FindChild(name).gameObject;
	}
	
	/// <summary>
	/// Puts the background under a mover object, which ShakeBG moves so the background's own layout
	/// is left alone.
	/// </summary>
	public void CreateBGMover()
	{
		_bgMover = new GameObject();
		_bgMover.name = "BGMover";
		_bgMover.transform.parent = gameObject.transform;
		_background.transform.parent = _bgMover.transform;
	}
	
	public void ShakeBG()
	{
		_shakeTimer = _SHAKE_TIME;
	}
	
	/// <summary>
	/// Fades the morning overlay in over the graveyard.
	/// </summary>
	public void StartMorningFade()
	{
		_morningTimer = 0f;
		_morningFade = true;
	}
	
	void Update()
	{
		if(_shakeTimer > 0f && _bgMover != null)
		{
			_shakeTimer -= Time.deltaTime;
			// The offset shrinks to nothing as the shake runs out.
			float offset = _SHAKE_OFFSET * Mathf.Max(_shakeTimer, 0f) / _SHAKE_TIME;
			_bgMover.transform.localPosition = new Vector3(Random.Range(-offset, offset), Random.Range(-offset, offset), 0f);
		}
		
		if(_morningFade && _morningSprite != null)
		{
			_morningTimer += Time.deltaTime;
			_morningSprite.SetAlpha(Mathf.Clamp01(_morningTimer / _MORNING_FADE_TIME));
			_morningFade = _morningTimer < _MORNING_FADE_TIME;
		}
	}
	
	public void Destroy()
	{
		SINGLE_INSTANCE = null;
		GameObject.Destroy(gameObject);
	}
}
