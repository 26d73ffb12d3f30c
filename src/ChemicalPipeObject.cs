/*
 * Models one rotatable pipe tile in the chemical microgame grid and passes a flow from tile to
 * tile. Setup loads the tile's type and starting rotation from the round data. A click spins the
 * sprite, and the sprite's idle callback then advances the logical rotation, recomputes which
 * sides are open and calls UpdateConnectors. A tile that holds an entry and has that side open
 * glows and opens the shared ChemicalPipeConnection on each of its other open sides. That hands
 * the flow to the neighbour through SetEntryFlow, and closing hands on the loss through
 * RemoveEntryFlow, so both cascade along the chain. Initialize and InitializeConnection must run
 * before Setup, and Reset clears per-round state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChemicalPipeObject : GMSpriteObject
{
    /// <summary>
    /// Four quarter turns make a full turn: rotation values wrap modulo this count, and each step
    /// turns the sprite by ROTATION_ANGLE degrees.
    /// </summary>
    private const int ROTATION_COUNT = 4;
    private const float ROTATION_ANGLE = 90.0f;
    /// <summary>
    /// Handed to the pipe sprite as its rotationSpeed in Setup.
    /// </summary>
    private const float ROTATION_SPEED = 1000f;

    private const string CHEMZ_COLLECTION_PATH = "SpriteCollections/microgames/chemical_z";
    /// <summary>
    /// Sprite names join a pipe-type name, a size suffix and, while glowing, CORRECT_SUFFIX; for
    /// example an elbow in a 2x2 grid is elbowbig, and elbowbigb when lit.
    /// </summary>
    private const string CROSS = "cross";
    private const string ELBOW = "elbow";
    private const string LINE = "line";
    private const string BIG_SUFFIX = "big";
    private const string SMALL_SUFFIX = "";
    private const string CORRECT_SUFFIX = "b";

    // Components
    public ChemZGridPos _gridPosition; // Position in grid
    public int TOP_CHANNEL_ID;
    public int LEFT_CHANNEL_ID;
    public int BOTTOM_CHANNEL_ID;
    public int RIGHT_CHANNEL_ID;
    private GMSpriteObject _pipeSprite;

    // Controlling Components
    // This assumes input 'flows' from the left, and outputs to the RIGHT
    public delegate void ChemZEvent();
    public ChemZEvent _OnPipeEnd;
    /// <summary>
    /// Whether each side is open for the current type and rotation; rebuilt by UpdateOpenings.
    /// </summary>
    private Dictionary<ChemicalPipeChannel, bool> _openings;
    /// <summary>
    /// Shared link to the neighbour on each side, or null where InitializeConnection set none.
    /// </summary>
    private Dictionary<ChemicalPipeChannel, ChemicalPipeConnection> _connections;
    private ChemZGridType _gridType;
    private ChemicalPipeInfo _pipeInfo;
    private ChemicalPipeRotation _rotation;
    private ChemicalPipeType _type;
    private bool _isEntry;
    private bool _isExit;
    private bool _isGlowing;
    /// <summary>
    /// _entryPoint only means something while _hasEntry is true; it names this pipe's side that the
    /// flow came in through.
    /// </summary>
    private bool _hasEntry;
    private ChemicalPipeChannel _entryPoint;

    // Set by Type
    private string _pipeCollectionName = string.Empty;

    /// <summary>
    /// A second call only logs a warning, because non-null dictionaries mark the object as already
    /// set up.
    /// </summary>
    public void Initialize(ChemZGridType gridType)
    {
        if (_openings != null || _connections != null)
        {
            Debug.LogWarning("Warning! " + _gridType.ToString() + " ChemicalPipeObject " + _gridPosition.ToString() + " already initialized.");
            return;
        }

        _gridType = gridType;

        _openings = new Dictionary<ChemicalPipeChannel, bool>();
        _openings.Add(ChemicalPipeChannel.TOP, false);
        _openings.Add(ChemicalPipeChannel.LEFT, false);
        _openings.Add(ChemicalPipeChannel.BOTTOM, false);
        _openings.Add(ChemicalPipeChannel.RIGHT, false);

        _connections = new Dictionary<ChemicalPipeChannel, ChemicalPipeConnection>();
        _connections.Add(ChemicalPipeChannel.TOP, null);
        _connections.Add(ChemicalPipeChannel.LEFT, null);
        _connections.Add(ChemicalPipeChannel.BOTTOM, null);
        _connections.Add(ChemicalPipeChannel.RIGHT, null);

        _rotation = ChemicalPipeRotation.ROT_0;
        _type = ChemicalPipeType.CROSS;

        _isGlowing = false;

        // Find children
        foreach (GMSpriteObject child in this.gameObject.GetComponentsInChildren<GMSpriteObject>(true))
        {
            // GetComponentsInChildren(true) also returns this object's own component and inactive
            // children; the first whose name contains spr_ becomes the pipe sprite.
            if (child.name.Contains("spr_"))
            {
                _pipeSprite = child;
                break;
            }
        }
        Assertion.AssertNotNull(_pipeSprite, "_pipeSprite");
    }

    // Connections should be set before the rest of the connections
    public void InitializeConnection(ChemicalPipeConnection connection, ChemicalPipeChannel channel)
    {
        // An existing link is reported but still replaced.
        if (_connections[channel] != null)
        {
            Debug.LogWarning("Warning! " + _gridType.ToString() + " ChemicalPipeObject " + _gridPosition.ToString() + " already has a connection for channel " + channel.ToString());
        }

        _connections[channel] = connection;
    }

    /// <summary>
    /// Reset on a connection only clears its shared open flag, so the neighbour at the other end
    /// resetting it again changes nothing; SetGlow(false) restores the plain sprite only if the
    /// pipe was glowing.
    /// </summary>
    public void Reset()
    {
        _openings[ChemicalPipeChannel.TOP] = false;
        _openings[ChemicalPipeChannel.LEFT] = false;
        _openings[ChemicalPipeChannel.BOTTOM] = false;
        _openings[ChemicalPipeChannel.RIGHT] = false;

        ResetConnection(ChemicalPipeChannel.TOP);
        ResetConnection(ChemicalPipeChannel.LEFT);
        ResetConnection(ChemicalPipeChannel.BOTTOM);
        ResetConnection(ChemicalPipeChannel.RIGHT);

        _isEntry = false;
        _isExit = false;
        SetGlow(false);
        _hasEntry = false;
    }

    private void ResetConnection(ChemicalPipeChannel channel)
    {
        if (_connections[channel] != null)
        {
            _connections[channel].Reset();
        }
    }

    /// <summary>
    /// Returns false and leaves the pipe untouched when this grid position takes no part in the
    /// round; the entry pipe is given a flow on its LEFT side at once.
    /// </summary>
    public bool Setup(ChemicalZData data)
    {
        // this grid position doesn't matter for this round, because it's not in the correct dictionary
        if (!data.pipeInfo.ContainsKey(_gridPosition))
        {
            return false;
        }

        _pipeInfo = data.pipeInfo[_gridPosition];
        // Resetting to identity is needed because SetupRotation turns the sprite relative to its
        // current angle with Transform.Rotate.
        _pipeSprite.gameObject.transform.rotation = Quaternion.identity;

        _isEntry = data.entryPipe == _gridPosition;
        _isExit = data.exitPipe == _gridPosition;

        if (_isEntry)
        {
            _hasEntry = true;
            _entryPoint = ChemicalPipeChannel.LEFT;
        }
        else
        {
            _hasEntry = false;
        }

        SetupType(_pipeInfo.pipeType);
        SetupRotation(_pipeInfo.pipeRotation);

        // UpdateConnectors is not called here, so the flow from the entry pipe only starts
        // spreading after the first rotation completes in ObjectIdle.
        UpdateOpenings();

        // A click only starts a spin; the logical rotation changes later in ObjectIdle, which is
        // set as the sprite's _onIdle callback.
        _onClick = RotateObject;
        _pipeSprite._onIdle = ObjectIdle;
        _pipeSprite.rotationSpeed = ROTATION_SPEED;

        return true;
    }

    /// <summary>
    /// Sets the non-glowing sprite name; a type outside the three cases keeps the previous name.
    /// </summary>
    private void SetupType(ChemicalPipeType type)
    {
        _type = type;

        switch (type)
        {
            case ChemicalPipeType.CROSS:
                _pipeCollectionName = CROSS + (_gridType == ChemZGridType.GRID_2x2 ? BIG_SUFFIX : SMALL_SUFFIX);
                break;
            case ChemicalPipeType.ELBOW:
                _pipeCollectionName = ELBOW + (_gridType == ChemZGridType.GRID_2x2 ? BIG_SUFFIX : SMALL_SUFFIX);
                break;
            case ChemicalPipeType.STRAIGHT:
                _pipeCollectionName = LINE + (_gridType == ChemZGridType.GRID_2x2 ? BIG_SUFFIX : SMALL_SUFFIX);
                break;
        }

        _pipeSprite.SetSpriteDetails(CHEMZ_COLLECTION_PATH, _pipeCollectionName);
    }

    private void SetupRotation(ChemicalPipeRotation originalRotation)
    {
        // Elbows get a randomized rotation, crosses a fixed offset
        int modifier = 0;

        // Random.Range with integer arguments excludes the maximum, so elbows get 1 or 2 extra
        // quarter turns, crosses 1 and straights 0. Example: a data rotation value of 3 plus 2
        // gives 5 % 4 = 1, so the sprite turns 90 degrees.
        if (_type == ChemicalPipeType.ELBOW)
        {
            modifier = Random.Range(1, 3);
        }
        else if (_type == ChemicalPipeType.CROSS)
        {
            modifier = 1;
        }

        _rotation = (ChemicalPipeRotation)(((int)originalRotation + modifier) % ROTATION_COUNT);

        _pipeSprite.gameObject.transform.Rotate(Vector3.forward, ROTATION_ANGLE * (int)_rotation);
    }

    private void UpdateConnectors()
    {
        // Don't update connectors if there's no entry
        if (!_hasEntry)
        {
            return;
        }

        // Update glow status
        if (_openings[_entryPoint])
        {
            
            SetGlow(true);

            // Test for the exit
            if (_isExit && _openings[ChemicalPipeChannel.RIGHT])
            {
                // Fires only on the exit pipe, once flow has reached it and its RIGHT side is
                // open.
                _OnPipeEnd();
                AppManager.GetInstance().PlaySFX("microgames/putliquid", false);
            }

            // Update this blocks' connections
            foreach (ChemicalPipeChannel key in _connections.Keys)
            {
                // Skip over the entry
                if (key != _entryPoint && _connections[key] != null)
                {
                    // ReverseChannel gives the neighbour's side facing this one: this pipe's RIGHT
                    // meets the neighbour's LEFT, which becomes the neighbour's entry.
                    // SetConnection does nothing when the link's state is unchanged, so repeated
                    // updates don't notify again.
                    _connections[key].SetConnection(this, ReverseChannel(key), _openings[key]);
                }
            }
        }
        else
        {
            SetGlow(false);
            // Closing first also sets each shared link's flag to false, which the takeover below
            // needs: SetConnection(other, key, true) only notifies this pipe when that flag
            // actually flips.
            CloseAllChannels();

            // The entry side has closed: take the flow of a flowing neighbour that faces another
            // open side, whose feed was ignored while the entry was held.
            foreach (ChemicalPipeChannel key in _connections.Keys)
            {
                ChemicalPipeConnection connection = _connections[key];
                if (key != _entryPoint && connection != null && _openings[key])
                {
                    ChemicalPipeObject other = connection.Connection1 == this ? connection.Connection2 : connection.Connection1;
                    if (other._isGlowing && other._openings[ReverseChannel(key)])
                    {
                        // _hasEntry is cleared so that SetEntryFlow, reached through the
                        // connection with this pipe as the far end, accepts key as the new entry
                        // and runs UpdateConnectors again. Only the first matching neighbour is
                        // used.
                        _hasEntry = false;
                        connection.SetConnection(other, key, true);
                        return;
                    }
                }
            }
        }
    }

    public void SetEntryFlow(ChemicalPipeChannel channel)
    {
        // A pipe keeps its first feeding side. A second incoming flow is ignored until the first
        // one is removed, or taken up by UpdateConnectors when the entry side turns closed.
        if (_hasEntry)
        {
            return;
        }

        _hasEntry = true;
        _entryPoint = channel;
        UpdateConnectors();
    }

    /// <summary>
    /// Ignored unless channel is the current entry side. The pipe loses its glow and closes every
    /// other linked side, so the loss cascades downstream. Unlike UpdateConnectors, this does not
    /// look for another feeding neighbour.
    /// </summary>
    public void RemoveEntryFlow(ChemicalPipeChannel channel)
    {
        if (_hasEntry && channel == _entryPoint)
        {
            _hasEntry = false;
            SetGlow(false);
            CloseAllChannels();
        }
    }

    private void CloseAllChannels()
    {
        foreach (ChemicalPipeChannel key in _connections.Keys)
        {
            // Skip over the entry
            // Skip over disconnected channels
            if (key != _entryPoint && _connections[key] != null) 
            {
                _connections[key].SetConnection(this, ReverseChannel(key), false);
            }
        }
    }

    /// <summary>
    /// Skips the sprite swap when the state is unchanged.
    /// </summary>
    private void SetGlow(bool glow)
    {
        if (glow == _isGlowing)
        {
            return;
        }

        _isGlowing = glow;

        _pipeSprite.SetSpriteDetails(CHEMZ_COLLECTION_PATH, _pipeCollectionName + (glow ? CORRECT_SUFFIX : string.Empty));
    }

    // Call this if orientation has changed
    private void UpdateOpenings()
    {
        _openings[ChemicalPipeChannel.TOP] = IsOpen(_type, ChemicalPipeChannel.TOP, _rotation);
        _openings[ChemicalPipeChannel.LEFT] = IsOpen(_type, ChemicalPipeChannel.LEFT, _rotation);
        _openings[ChemicalPipeChannel.BOTTOM] = IsOpen(_type, ChemicalPipeChannel.BOTTOM, _rotation);
        _openings[ChemicalPipeChannel.RIGHT] = IsOpen(_type, ChemicalPipeChannel.RIGHT, _rotation);
    }

    /// <summary>
    /// Snaps the sprite to the angle of the current logical rotation first, so a turn still in
    /// progress is completed at once before a new animated 90-degree turn begins.
    /// </summary>
    public void RotateObject(GMSpriteObject obj)
    {
        AppManager.GetInstance().PlaySFX("microgames/pipe_twist", false);
        // Spin before we rotate to the new angle
        float destinationRotation = ROTATION_ANGLE * (int)_rotation;
        if (destinationRotation != _pipeSprite.transform.rotation.eulerAngles.z)
        {
            Vector3 newRotation = _pipeSprite.transform.rotation.eulerAngles;
            newRotation.z = destinationRotation;
            _pipeSprite.transform.rotation = Quaternion.Euler(newRotation);
        }

        _pipeSprite.Rotate(ROTATION_ANGLE);
    }

    public void ObjectIdle(GMSpriteObject obj)
    {
        // Advances one quarter turn with wrap-around, so value 3 becomes 0, then recomputes the
        // openings and the flow.
        _rotation = (ChemicalPipeRotation)(((int)_rotation + 1) % ROTATION_COUNT);
        UpdateOpenings();
        UpdateConnectors();
    }

    #region Static Methods
    /// <summary>
    /// Tests if the given channel is open based on the type and the rotation.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="side">Side.</param>
    /// <param name="rotation">Rotation.</param>
    private static bool IsOpen(ChemicalPipeType type, ChemicalPipeChannel side, ChemicalPipeRotation rotation)
    {
        // Maps the asked side back to the matching side of the unrotated pipe; openness is then
        // read from the default layout.
        side = GetChannelWithRotation(side, rotation);

        return IsOpen(type, side);
    }

    /// <summary>
    /// Static method for determining if a channel is open, given the default type.
    /// </summary>
    /// <returns><c>true</c>, if the channel is open, <c>false</c> otherwise.</returns>
    /// <param name="type">Type.</param>
    /// <param name="side">Side.</param>
    private static bool IsOpen(ChemicalPipeType type, ChemicalPipeChannel side)
    {
        switch (type)
        {
            case ChemicalPipeType.CROSS:
                return true;
            case ChemicalPipeType.ELBOW: // Elbows assume from top to right by default
                return side == ChemicalPipeChannel.TOP || side == ChemicalPipeChannel.RIGHT;
            case ChemicalPipeType.STRAIGHT: // Straight assumes left to right by default
                return side == ChemicalPipeChannel.LEFT || side == ChemicalPipeChannel.RIGHT;
            default:
                return false;
        }
    }

    /// <summary>
    /// Static method that converts a side's position with the given rotation.
    /// </summary>
    /// <returns>The channel with rotation.</returns>
    /// <param name="originalSide">Original side.</param>
    /// <param name="rotation">Rotation.</param>
    private static ChemicalPipeChannel GetChannelWithRotation(ChemicalPipeChannel originalSide, ChemicalPipeRotation rotation)
    {
        switch (rotation)
        {
            case ChemicalPipeRotation.ROT_0:
                return originalSide;
            case ChemicalPipeRotation.ROT_90:
                // Adding 3, 2 or 1 modulo 4 to the side's integer value undoes 90, 180 or 270
                // degrees; under ROT_90 a side with value 2 maps to (3 + 2) % 4 = 1.
                return GetChannelWithRotation(3, (int)originalSide);
            case ChemicalPipeRotation.ROT_180:
                return GetChannelWithRotation(2, (int)originalSide);
            case ChemicalPipeRotation.ROT_270:
                return GetChannelWithRotation(1, (int)originalSide);
            default:
                return originalSide;
        }
    }

    private static ChemicalPipeChannel GetChannelWithRotation(int rotationTicks, int rotationOffset)
    {
        return (ChemicalPipeChannel)((rotationTicks + rotationOffset) % 4);
    }

    private static ChemicalPipeChannel ReverseChannel(ChemicalPipeChannel source)
    {
        // Any value outside the four sides falls through to LEFT, as RIGHT does.
        switch (source)
        {
            case ChemicalPipeChannel.TOP:
                return ChemicalPipeChannel.BOTTOM;
            case ChemicalPipeChannel.LEFT:
                return ChemicalPipeChannel.RIGHT;
            case ChemicalPipeChannel.BOTTOM:
                return ChemicalPipeChannel.TOP;
            case ChemicalPipeChannel.RIGHT:
            default:
                return ChemicalPipeChannel.LEFT;
        }
    }
    #endregion
}
