using UnityEngine;

/// <summary>
/// A figure that walks the floor: a root GameObject with a Spriter animation under it and a
/// MoveEntity that carries it between screen points.
/// </summary>
public class Character
{
    public GameObject _gameObject;
    public SpriterAnimatedSprite _spriterAnimation;
    public MoveEntity _moveEntity;

    public Character()
    {
        _gameObject = new GameObject();
        _gameObject.name = "character";
    }

    public Character(string spriterName, string collection, string name)
    {
        _gameObject = new GameObject();
        _gameObject.name = name;
        _spriterAnimation = new SpriterAnimatedSprite(spriterName, collection);
        CreateMoveEntity();
        PlayAnimation("idle", null, true);
    }

    /// <summary>
    /// Hangs the animation under the root, so set _spriterAnimation first.
    /// </summary>
    public void CreateMoveEntity()
    {
        if(_spriterAnimation != null)
        {
            _spriterAnimation._gameObject.transform.parent = _gameObject.transform;
            _spriterAnimation._gameObject.transform.localPosition = Vector3.zero;
        }

        _moveEntity = _gameObject.AddComponent<MoveEntity>();
        _moveEntity._arrivedEvent = OnArrived;
    }

    public void GoToPoint(float x, float y)
    {
        _moveEntity.GoToPoint(x, y);
        PlayAnimation("walk_side", null, true);
    }

    /// <summary>
    /// Plays the named animation of the character's spriter; onEnd runs when a one-shot ends.
    /// </summary>
    public void PlayAnimation(string name, SpriterAnimatedSprite.AnimationEndEvent onEnd, bool loop)
    {
        if(_spriterAnimation == null)
        {
            return;
        }

        _spriterAnimation._animationEndEvent = onEnd;
        _spriterAnimation.Play(name, loop);
    }

    public virtual void Update()
    {
        if(_spriterAnimation != null)
        {
            _spriterAnimation.Update();
        }
    }

    protected virtual void OnArrived()
    {
        PlayAnimation("idle", null, true);
    }
}
