using UnityEngine;

/// <summary>
/// A zombie's patience in hearts, shown over its head. It drains at a set rate while the zombie
/// waits, unless frozen or disabled, and an empty halo sends the zombie away.
/// </summary>
public class PatienceHalo
{
    public GameObject _gameObject;
    public float _patience;
    public int _maxPatience;
    /// <summary>
    /// Hearts lost per second.
    /// </summary>
    public float _rate;
    public bool _disableDecrementing;

    private bool _frozen;
    private GMText _text;

    public PatienceHalo(int maxPatience, Transform parent)
    {
        _maxPatience = maxPatience;
        _patience = maxPatience;
        _rate = GlobalVariables.PATIENCE_SPEED;

        _gameObject = new GameObject();
        _gameObject.name = "patience";
        _gameObject.transform.parent = parent;
        // Just above the zombie's head.
        _gameObject.transform.localPosition = new Vector3(0f, 0.45f, -0.01f);
        _text = _gameObject.AddComponent<GMText>();
        Refresh();
    }

    public void Update(float dt)
    {
        if(_frozen || _disableDecrementing)
        {
            return;
        }

        _patience = Mathf.Max(0f, _patience - _rate * dt);
        Refresh();
    }

    public void DecrementPatience()
    {
        _patience = Mathf.Max(0f, _patience - 1f);
        Refresh();
    }

    public void IncrementPatience(int amount)
    {
        _patience = Mathf.Min(_maxPatience, _patience + amount);
        Refresh();
    }

    /// <summary>
    /// Drops to the next whole heart below, so a cheat press always costs a visible heart.
    /// </summary>
    public void CheatDecrementPatience()
    {
        _patience = Mathf.Max(0f, Mathf.Ceil(_patience) - 1f);
        Refresh();
    }

    public void FreezeHalo()
    {
        _frozen = true;
    }

    public void UnFreezeHalo()
    {
        _frozen = false;
    }

    public bool IsEmpty()
    {
        return _patience <= 0f;
    }

    public void SetVisible(bool visible)
    {
        _text.SetVisible(visible);
    }

    private void Refresh()
    {
        _text.SetText("patience " + Mathf.CeilToInt(_patience));
    }
}
