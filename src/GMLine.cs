/*
 * Wraps a LineRenderer prefab instance as one segment between two screen-pixel points and tags it
 * with two endpoint IDs, so callers can find the segments that join given points. Each endpoint
 * setter converts through ScreenUtils, keeps the cached Vector3 in step and pushes it to renderer
 * index 0 or 1. Both ends share one z.
 */
using UnityEngine;

/// <summary>
/// Two-point LineRenderer. Endpoints come in as screen pixels and are stored in world units, with z
/// the negated UI layer until SetZPosition sets it.
/// </summary>
public class GMLine
{
    public GameObject _gameObject;
    public LineRenderer _line;
    public Vector3 _startPosition;
    public Vector3 _endPosition;
    /// <summary>
    /// Endpoint IDs; both are -1 until SetIDs is called.
    /// </summary>
    public int wpid1;
    public int wpid2;
    public GMLine(float startX, float startY, float endX, float endY, GameObject parent = null)
    {
        _gameObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GMLineMesh"));
        _gameObject.name = "line";
        if (parent != null)
        {
            _gameObject.transform.parent = parent.transform;
        }
        _line = _gameObject.GetComponent<LineRenderer>();
        // Both z values are set before SetPosition, which writes only x and y, so the first push
        // to the renderer already carries the UI-layer depth.
        _startPosition.z = -1 * GlobalVariables.UI_LAYER;
        _endPosition.z = -1 * GlobalVariables.UI_LAYER;
        SetPosition(startX, startY, endX, endY);
        wpid1 = -1;
        wpid2 = -1;
    }

    public void SetIDs(int wp1, int wp2)
    {
        wpid1 = wp1;
        wpid2 = wp2;
    }
    public void SetPosition(float startX, float startY, float endX, float endY)
    {
        SetStartPosition(startX, startY);
        SetEndPosition(endX, endY);
    }
    public void SetStartPosition(Vector2 screenPos)
    {
        SetStartPosition(screenPos.x, screenPos.y);
    }
    public void SetStartPosition(float screenX, float screenY)
    {
        _startPosition.x = ScreenUtils.ScreenToWorldX(screenX);
        _startPosition.y = ScreenUtils.ScreenToWorldY(screenY);
        if (_line != null)
        {
            _line.SetPosition(0, _startPosition);
        }
    }
    public void SetEndPosition(Vector2 screenPos)
    {
        SetEndPosition(screenPos.x, screenPos.y);
    }
    public void SetEndPosition(float screenX, float screenY)
    {
        _endPosition.x = ScreenUtils.ScreenToWorldX(screenX);
        _endPosition.y = ScreenUtils.ScreenToWorldY(screenY);
        if (_line != null)
        {
            _line.SetPosition(1, _endPosition);
        }
    }
    /// <summary>
    /// Sets the depth of both ends at once; later x/y setters keep this z.
    /// </summary>
    public void SetZPosition(float z)
    {
        _startPosition.z = z;
        _endPosition.z = z;
        if (_line != null)
        {
            _line.SetPosition(0, _startPosition);
            _line.SetPosition(1, _endPosition);
        }
    }
    public void SetVisible(bool visibility)
    {
        if (_gameObject != null)
        {
            // SetActiveRecursively also carries the state to any children parented under the line
            // object.
            _gameObject.active = visibility;
            _gameObject.SetActiveRecursively(visibility);
        }
    }
    public void SetColor(Color colorvalue)
    {
        _line.SetColors(colorvalue, colorvalue);
    }
    /// <summary>
    /// The match ignores order: a line with IDs (3, 7) matches both (3, 7) and (7, 3).
    /// </summary>
    public bool ContainsIDs(int wp1, int wp2)
    {
        if (wpid1 == wp1 && wpid2 == wp2)
        {
            return true;
        }
        if (wpid2 == wp1 && wpid1 == wp2)
        {
            return true;
        }
        return false;
    }
    public bool HasID(int id)
    {
        if (wpid1 == id || wpid2 == id)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the endpoint opposite id, or -1 when id is neither: with IDs (3, 7), 7 gives 3 and 5
    /// gives -1.
    /// </summary>
    public int GetOtherID(int id)
    {
        if (!HasID(id))
        {
            return -1;
        }
        if (wpid1 == id)
        {
            return wpid2;
        }
        return wpid1;
    }
}
