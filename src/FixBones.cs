/*
 * Window for the bone-fixing microgame. It instantiates the prefab, hands itself to the panel
 * found inside it, and then passes setup, show and pointer calls through to that panel. Initialize
 * must run before either setup method, because it binds the panel.
 */
using UnityEngine;

public class FixBones : MicrogamesWindow
{
    private const string INSTRUCTION_TEXT = "MICROGAME_BONES";

    private FixBonesPanel panel = null;

    public FixBones()
    {
        _gameObject = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab( "GMPrefabs/Microgame/FixBones" ) );
        _gameObject.name = "FixBones";
        _uiType = UI_Type.MG_BONES;
    }

    public override void Initialize()
    {
        panel = _gameObject.GetComponentInChildren<FixBonesPanel>();
        panel.Initialize( this );
        InitializeBase();
    }

    public override void SetupMicrogame_Test( int testLevel )
    {
        _testMode = true;
        _gameObject.SetActiveRecursively( true );
        SetupBase( INSTRUCTION_TEXT );
		panel.Setup_Test (testLevel);
    }

    public override void SetupMicrogame( Station station )
    {
        _station = station;
        SetupBase( INSTRUCTION_TEXT );
		panel.Setup( _station._zombie );
    }

	public override void Shown()
	{
		ShownBase();
        panel.Shown();
        float gameTime = panel.GetGameTime();
        // With a tutorial the time limit is ten times the level value, for example 6 seconds
        // becomes 60.
        if( _hasTutorial )
        {
            gameTime *= 10f;
        }
        _timer.StartTimer( gameTime );
	}
	
	public override bool MouseDown(float x,float y)
	{
        // While paused the panel gets no input, but the base window still receives the event and
        // its result is returned.
        if( !_paused )
        {
		    panel.MouseDown( x, y );
        }
        return base.MouseDown( x, y );
	}

	public override void MouseMove(float x,float y)
	{
		if(_paused)
			return;
		panel.MouseMove(x,y);
        base.MouseMove( x, y );
	}

	public override bool MouseUp(float x,float y)
	{
        if( !_paused )
        {
		    panel.MouseUp( x, y );
        }
        return base.MouseUp( x, y );
	}

	public override void AssignButtonFunctions()
	{
	}

	public override void Destroy()
	{
        Object.Destroy( _gameObject );
    }
}
