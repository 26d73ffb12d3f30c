/*
 * Groups the bone parts on one page (skull, arms or legs), sets them up from level data and tracks
 * which still need fixing. Each part reports back through PartFixed, and when none remain the page
 * tells its panel through PageDone. Pointer events reach only the parts still in the active list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FixBonesPage : MonoBehaviour 
{
    public FixBonesPageType _pageType;
    private FixBonesPanel _parentPanel = null;
    private List<FixBonesPart> _boneParts = null;
    private List<FixBonesPart> _activeParts = null;

    public void SetCustomCursor( CursorType type )
    {
        _parentPanel.SetCustomCursor( type );
    }

    public void Initialize( FixBonesPanel parent )
    {
        _parentPanel = parent;
        // Without the true argument, only parts that are active at this moment are collected.
        _boneParts = new List<FixBonesPart>( gameObject.GetComponentsInChildren<FixBonesPart>() );
        _activeParts = new List<FixBonesPart>();
        foreach( FixBonesPart part in _boneParts )
        {
            part.Initialize( this );
        }
    }

    /// <summary>
    /// Every part's type must be a key in levelData, or the lookup throws. Returns false when all
    /// parts start centered, which the panel treats as a page with nothing to do.
    /// </summary>
    public bool Setup( Dictionary<FixBonesPartType, FixBonesInfo> levelData )
    {
        _activeParts.Clear();
        foreach( FixBonesPart part in _boneParts )
        {
            part.Setup( levelData[part._type] );
            if( !part.IsFixed() )
            {
                _activeParts.Add( part );
            }
        }
        return _activeParts.Count != 0;
    }

    public void PartFixed( FixBonesPart part )
    {
        _activeParts.Remove( part );
        CheckDone();
    }

    private void CheckDone()
    {
        if( _activeParts.Count == 0 )
        {
            _parentPanel.PageDone( this );
        }
    }

    public void SetVisible( bool show )
    {
		gameObject.SetActiveRecursively( show );
	}

    public bool MouseUp( float x, float y )
    {
        bool value = false;
        // All active parts are checked without stopping, so overlapping parts can each take the
        // same event.
        foreach( FixBonesPart part in _boneParts )
        {
            if( _activeParts.Contains( part ) && part.MouseUp( x, y ) )
            {
                value = true;
            }
        }
        return value;
    }

    public bool MouseDown( float x, float y )
    {
        bool value = false;
        foreach( FixBonesPart part in _boneParts )
        {
            if( _activeParts.Contains( part ) && part.MouseDown( x, y ) )
            {
                value = true;
            }
        }
        return value;
    }

    public void MouseMove( float x, float y )
    {
        foreach( FixBonesPart part in _boneParts )
        {
            if( _activeParts.Contains( part ) )
            {
                part.MouseMove( x, y );
            }
        }
    }
}
