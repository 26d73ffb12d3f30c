using UnityEngine;
/// <summary>
/// This class represents a connection that stores the object on both its ends, along with the current state of the connection.
/// One end is an entry and the other is an exit.
/// Do not rely on Connection1 always being an entry object.
/// </summary>
public class ChemicalPipeConnection
{
    /// <summary>
    /// Guards against repeated SetConnection calls, so flow propagation through a cycle stops when
    /// a link already has the requested state.
    /// </summary>
    private bool _open;
    private int _id;
    private ChemicalPipeObject _connection1;
    private ChemicalPipeObject _connection2;

    public ChemicalPipeConnection(ChemicalPipeObject firstConnection, int connectionID)
    {
        _id = connectionID;
        _connection1 = firstConnection;
        _open = false;
    }

    public int ID { get { return _id; } }
    public ChemicalPipeObject Connection1 { get { return _connection1; } }
    public ChemicalPipeObject Connection2 { get { return _connection2; } }

    public void SetSecondaryConnection(ChemicalPipeObject secondConnection)
    {
        if (_connection2 != null)
        {
            Debug.LogWarning("Warning! ChemicalPipeConnection " + _id + "already has a secondary pipe object. Check your editor values.");
            return;
        }

        _connection2 = secondConnection;
    }

    /// <summary>
    /// reversedChannel is the channel as seen from the far pipe. Only the end that is not the
    /// source gets the flow change.
    /// </summary>
    public void SetConnection(ChemicalPipeObject source, ChemicalPipeChannel reversedChannel, bool open)
    {
        // Returning early when the state is unchanged is what ends recursive propagation between
        // pipes.
        if (_open == open)
        {
            return;
        }

        _open = open;

        if (source != _connection1)
        {
            if (open)
            {
                // This assumes both ends are set. A connection whose second end was never assigned
                // throws here.
                _connection1.SetEntryFlow(reversedChannel);
            }
            else
            {
                _connection1.RemoveEntryFlow(reversedChannel);
            }
        }

        if (source != _connection2)
        {
            if (open)
            {
                _connection2.SetEntryFlow(reversedChannel);
            }
            else
            {
                _connection2.RemoveEntryFlow(reversedChannel);
            }
        }
    }

    /// <summary>
    /// Clears only the flag and does not notify either end; each pipe resets its own state.
    /// </summary>
    public void Reset()
    {
        _open = false;
    }
}
