/*
 * A Unity component for one station platform: Awake finds the glow and platform child sprites and
 * starts a Cycler whose value Update copies into the glow alpha each frame while Play is true.
 * Setting ID renames the object and swaps the platform sprite to the one named for that station.
 * SetPosition takes screen coordinates, and the Position methods place an assistant at the
 * platform with z one less.
 */
using UnityEngine;

public class AssistantPlatform : MonoBehaviour
{
    private Cycler _glowCycler;
    private GMSprite _glow;
    private GMSprite _platform;
    private Vector2 _PLATFORM_SIZE = new Vector2( 50, 80 );
    private bool _play = true;
    private int _ID;
	
    public AssistantPlatform() 
    {
    }	
	
    public bool Play
    {
    	get
    	{
    		return this._play;
    	}
    	
    	set
    	{
    		this._play = value;
    		// Update stops writing the alpha once play is off, so the glow is hidden here at once;
    		// this relies on Awake having assigned _glow.
    		if (!this._play)
    		{
    			this._glow.SetAlpha( 0f );	
    		}
    	}
    }
    
    public int ID
    {
    	get
    	{
    		return this._ID;
    	}
    	
    	set
    	{
    		this._ID = value;
    		// SetStationType writes _ID again, so the name and sprite always follow the id.
    		this.SetStationType( this._ID );
    	}
    }
	
	/*************************************/
    // INITIALISATION
    /*************************************/
    void Awake() 
    {
    	Transform glow = this.gameObject.transform.FindChild( "glow" );
    	Transform platform = this.gameObject.transform.FindChild( "platform" );
    	
    	this._glow = glow.gameObject.GetComponent<GMSprite>();
    	this._platform = platform.gameObject.GetComponent<GMSprite>();
    	
    	this._platform.SetHitBox();
    	
    	this._glowCycler = this.gameObject.AddComponent<Cycler>();
    	this._glowCycler.SetValues( 1f, 0.1f, 1f, 0.25f );
    	this._glowCycler.SetSpeed( 0.9f );
    	this._glowCycler.StartCycle();
    }
    
    public void SetStationType( int id )
    {
    	this._ID = id;
    	// For id 3 this gives "station3_platform", used both to look up the sprite and as the
    	// GameObject name.
    	string stationName = "station"+id.ToString()+"_platform";
      	
    	int spriteId = this._platform.GetSpriteIdByName(stationName);
    	this.gameObject.name = stationName;
    	this._platform.SwitchCollectionAndSprite( this._platform.collection, spriteId );
    }

	/*************************************/
    // UPDATE
    /*************************************/
    void Update()
    {
    	if (!this._play){ return; }
    	
    	float glowValue = this._glowCycler.GetValue();
    	this._glow.SetAlpha( glowValue );
    }
    
    public void SetFocus()
    {
    	this.gameObject.transform.localScale = new Vector3( GlobalVariables.STATION_FOCUS_SCALE, GlobalVariables.STATION_FOCUS_SCALE, 1f );
    }
    
    public void RemoveFocus()
    {
    	this.gameObject.transform.localScale = Vector3.one;
    }
    
    public void SetPosition( float x, float y )
    {
    	Vector3 worldCoord = ScreenUtils.ScreenToWorld(x, y);
		this.gameObject.transform.position = worldCoord;
		ScreenUtils.AdjustLayering( this.gameObject );
		
		// The hit box takes the screen coordinates passed in, not the converted world position,
		// with the fixed 50 by 80 size.
		this._platform.SetHitBox( new Vector2(x, y), this._PLATFORM_SIZE );
    }
    
    public void PositionAssistant(Assistant asst)
    {
    	Vector3 pos = this.gameObject.transform.position;
    	pos.z--;
    	
    	asst._gameObject.transform.position = pos;
    	
    	Vector2 screenPos = ScreenUtils.WorldToScreen(pos);
    	// Keeps the assistant's screen-space move position matched to the world position just set,
    	// before its hitbox is refreshed.
    	asst._moveEntity._position = screenPos;
    	
    	asst.UpdateHitbox();
    	asst.ShowArrow();
    }
    
    public void PositionAssistantSpriter(SpriterAnimatedSprite spriter)
    {
    	Vector3 pos = this.gameObject.transform.position;
    	pos.z--;
    	
    	spriter._gameObject.transform.position = pos;
    }
    
    public bool HitTest( float x, float y )
    {
    	// An inactive platform never reports a hit.
    	if ( this.gameObject.active )
    	{
    		return this._platform.HitTest( x, y );	
    	}
    	
    	return false;
    }
    
    public void SetVisible( bool visible )
    {
    	this.gameObject.SetActiveRecursively( visible );
    }
}
