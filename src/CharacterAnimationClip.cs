using UnityEngine;

/// <summary>
/// Per-clip data for a character built from six sprite parts; each array has one entry per part.
/// </summary>
public class CharacterAnimationClip
{
    public string _name;

    public bool _flip;

    // animation clip index
    public int[] _clipIndex;

    // if the sprite component is active
    public bool[] _active;

    // offset for reequipping with new character
    public Vector3[] _offsets;

    // individual sprite flip indices, note: using the .flipX makes the collider flip as well, which messes it up
    public bool[] _flipx;

    public CharacterAnimationClip()
    {
        _name = "CharacterAnimationClip";
        _flip = false;
        _clipIndex = new int[6];
        // Every part starts active, with no offset and no flip.
        _active = new bool[6] { true, true, true, true, true, true };
        _offsets = new Vector3[6];
        _offsets[0] = new Vector3();
        _offsets[1] = new Vector3();
        _offsets[2] = new Vector3();
        _offsets[3] = new Vector3();
        _offsets[4] = new Vector3();
        _offsets[5] = new Vector3();
        _flipx = new bool[6];
    }

}
