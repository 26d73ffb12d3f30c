/*
 * Holds one bone's level settings: which part it is, its starting tilt and the clicks needed to
 * fix it. It also converts part and tilt to and from text. Reading and writing use the same
 * constants, so a recognised string read in and written back out is unchanged, for example "Left
 * arm" becomes L_ARM and then "Left arm" again.
 */
using UnityEngine;

public class FixBonesInfo
{
    private const string RIGHT_LEG = "Right leg";
    private const string LEFT_LEG = "Left leg";
    private const string RIGHT_ARM = "Right arm";
    private const string LEFT_ARM = "Left arm";
    private const string SKULL = "Skull";

    private const string RIGHT = "right";
    private const string LEFT = "left";
    private const string CENTER = "center";

    private FixBonesPartType _bonePart;
    public BoneTilt BoneTilt
    {
        get{ return _boneTilt;}
        set{ _boneTilt = value;}
    }

    private BoneTilt _boneTilt;
    public FixBonesPartType BonePart
    {
        get{ return _bonePart;}
        set{ _bonePart = value;}
    }
    
    private int _clicksToFix = 0;
    public int ClicksToFix
    {
        get{ return _clicksToFix;}
        set{ _clicksToFix = value;}
    }
    
    /// <summary>
    /// The comparison is exact and case-sensitive. Any text that matches none of the four limbs,
    /// such as "left leg", becomes SKULL.
    /// </summary>
    public void SetBonePart( string strBonePart )
    {
        if( strBonePart == RIGHT_LEG )
        {
            _bonePart = FixBonesPartType.R_LEG;
        }
        else if( strBonePart == LEFT_LEG )
        {
            _bonePart = FixBonesPartType.L_LEG;
        }
        else if( strBonePart == RIGHT_ARM )
        {
            _bonePart = FixBonesPartType.R_ARM;
        }
        else if( strBonePart == LEFT_ARM )
        {
            _bonePart = FixBonesPartType.L_ARM;
        }
        else 
        {
            _bonePart = FixBonesPartType.SKULL;
        }
    }

    /// <summary>
    /// Any text other than the left and right constants, including the center constant itself,
    /// falls through to CENTER.
    /// </summary>
    public void SetBoneTilt( string strBoneTilt )
    {
        if( strBoneTilt == LEFT )
        {
            _boneTilt = BoneTilt.LEFT;
        }
        else if( strBoneTilt == RIGHT )
        {
            _boneTilt = BoneTilt.RIGHT;
        }
        else 
        {
            _boneTilt = BoneTilt.CENTER;
        }
    }

    /// <summary>
    /// SKULL, and any value outside the four limb cases, returns the skull text.
    /// </summary>
    public string GetBonePartString()
    {
        switch( _bonePart )
        {
            case FixBonesPartType.R_LEG:{ return RIGHT_LEG;}
            case FixBonesPartType.L_LEG:{ return LEFT_LEG;}
            case FixBonesPartType.R_ARM:{ return RIGHT_ARM;}
            case FixBonesPartType.L_ARM:{ return LEFT_ARM;}
        }
        return SKULL;
    }

    public string GetBoneTiltString()
    {
        switch( _boneTilt )
        {
            case BoneTilt.LEFT: {return LEFT;}
            case BoneTilt.RIGHT: {return RIGHT;}
        }
        return CENTER;
    }
}
