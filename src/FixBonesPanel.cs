/*
 * Runs the bone-fixing round as a sequence of pages. Level data is grouped by body part, each page
 * is set up from it, and pages with broken bones join an active list that is shown one page at a
 * time. When a page reports done it leaves the list and the next one is shown, and when the list
 * is empty the microgame is won. Pointer input goes only to the page currently shown, held in
 * _activePage.
 */
using UnityEngine;
using System.Collections.Generic;

public class FixBonesPanel : MonoBehaviour 
{
    private MicrogamesWindow _mainWindow = null;

    private Dictionary<FixBonesPageType,FixBonesPage> _pages = null;
    
    /// <summary>
    /// Pages that still hold unfixed parts, in skull, arms, legs order. The first entry is the one
    /// displayed.
    /// </summary>
    private List<FixBonesPage> _activeList = null;
    private FixBonesPage _activePage = null;

    private BoneFixData _boneFixData = null;

    public void SetCustomCursor( CursorType type )
    {
        _mainWindow.SetCustomCursor( type );
    }

    public float GetGameTime()
    {
        return _boneFixData.gameTime;
    }

    public void Initialize( MicrogamesWindow parent )
    {   
        _mainWindow = parent;
        _pages = new Dictionary<FixBonesPageType,FixBonesPage>();
        _activeList = new List<FixBonesPage>();
        FixBonesPage[] pages = gameObject.GetComponentsInChildren<FixBonesPage>(true);
        foreach( FixBonesPage page in pages )
        {
            // A later page of the same type replaces the earlier one in the table, and only the
            // first one found is initialized.
            if( _pages.ContainsKey( page._pageType ) )
            {
                _pages[ page._pageType ] = page;
            }
            else
            {
                _pages.Add( page._pageType, page );
                page.Initialize( this );
            }
        }
    }

    public void Setup_Test( int testLevel )
    {
        _boneFixData = MicrogameManager.GetInstance().GetBoneFixData( testLevel );
        SetupFixBones();
    }
    
    public void Setup( Zombie zombie )
    {
        _boneFixData = MicrogameManager.GetInstance().GetBoneFixData( zombie.GetCurrentActivity()._activityVariable );
        SetupFixBones();
    }

    private void SetupFixBones()
    {
        // Cleared first so a new round does not keep pages from the previous one.
        _activeList.Clear();
        Dictionary<FixBonesPartType, FixBonesInfo> dataDictionary = new Dictionary<FixBonesPartType, FixBonesInfo>();
        foreach( FixBonesInfo info in _boneFixData.boneInfo )
        {
            // If the level lists a part twice, the later entry wins.
            if( dataDictionary.ContainsKey( info.BonePart ) )
            {
                dataDictionary[ info.BonePart ] = info;
            }
            else
            {
                dataDictionary.Add( info.BonePart, info);
            }
        }
        // The call order sets the display order. CheckWin shows _activeList[0], so the skull page
        // comes first when it has work.
        ActivatePage( FixBonesPageType.SKULL, dataDictionary );
        ActivatePage( FixBonesPageType.ARMS, dataDictionary );
        ActivatePage( FixBonesPageType.LEGS, dataDictionary );
    }

    private void ActivatePage( FixBonesPageType type, Dictionary<FixBonesPartType, FixBonesInfo> dataDictionary )
    {
        if( _pages[ type ].Setup( dataDictionary ) )
        {
            _activeList.Add( _pages[ type ] );
            _pages[ type ].SetVisible(true);
        }
        else
        {
            _pages[ type ].SetVisible(false);
            // Pages with nothing to fix are hidden and also registered with the window as kept
            // hidden.
            _mainWindow.KeepHidden( _pages[ type ].gameObject );
        }
    }

    public void Shown()
    {
        foreach( FixBonesPage page in _pages.Values )
        {
            if( !_activeList.Contains( page ) )
            {
                page.SetVisible( false );
            }
        }
        // Also picks the first page to show, or wins at once if every page started fixed.
        CheckWin();
    }

    public void PageDone( FixBonesPage page )
    {
        _activePage = null;
        _activeList.Remove( page );
        // The last page is left visible, so the finished bones stay on screen as the round is won.
        if( _activeList.Count > 0 )
        {
            page.SetVisible( false );
        }
        CheckWin();
    }
    
    private void CheckWin()
    {
        if( _activeList.Count == 0 )
        {
            _mainWindow.MicrogameWon();
            _mainWindow.PlayDefaultUltraLoca();
			AchievementManager.GetInstance().Trigger(AchievementTriggerType.MIC_BONEFIX);
        }
        else
        {
            // Only the head of the list is visible. For example, after the skull page finishes,
            // ARMS moves to index 0 and is shown.
            _activePage = _activeList[ 0 ];
            foreach( FixBonesPage page in _activeList )
            {
                if( page != _activePage )
                {
                    page.SetVisible( false );
                }
                else
                {
                    page.SetVisible( true );
                }
            }
        }
    }
    
    public bool MouseUp( float x, float y )
    {
        // Input stops once the end flag is set or no page is shown, for instance after a win has
        // left _activePage null.
        if( _mainWindow._endFlag || _activePage == null )
            return false;
        return _activePage.MouseUp( x, y );
    }

    public bool MouseDown( float x, float y )
    {
        if( _mainWindow._endFlag || _activePage == null )
            return false;
        return _activePage.MouseDown( x, y );
    }

    public void MouseMove( float x, float y )
    {
        if( _mainWindow._endFlag || _activePage == null )
            return;
        _activePage.MouseMove( x, y );
    }
}
