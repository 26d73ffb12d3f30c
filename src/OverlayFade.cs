using UnityEngine;

/// <summary>
/// Full-screen tint that flashes in at full strength and fades out over _duration seconds, then
/// hides.
/// </summary>
public class OverlayFade : MonoBehaviour
{
    public float _duration = 1f;

    private GMSprite _sprite;
    private float _time;

    void Awake()
    {
        _sprite = gameObject.GetComponent<GMSprite>();
        _sprite.SetVisible(false);
    }

    void Update()
    {
        if (!_sprite.IsVisible())
        {
            return;
        }
        _time += Time.deltaTime;
        if (_time >= _duration)
        {
            _sprite.SetVisible(false);
            return;
        }
        _sprite.SetAlpha(1f - _time / _duration);
    }

    public void SetColor(Color color)
    {
        _sprite.SetColor(color);
    }

    public void StartOverlay()
    {
        _time = 0f;
        _sprite.SetVisible(true);
        _sprite.SetAlpha(1f);
    }
}
