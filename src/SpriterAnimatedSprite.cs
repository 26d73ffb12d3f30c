using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays a Spriter animation: one tk2d sprite child per sprite slot, set each frame from the frame
/// data that SpriterAnimationManager loaded. Update must be called every frame.
/// </summary>
public class SpriterAnimatedSprite
{
    public delegate void AnimationEndEvent();

    public GameObject _gameObject;
    public AnimationEndEvent _animationEndEvent;

    private SpriterAnimation _animation;
    private string _collection;
    private tk2dSpriteCollectionData _collectionData;
    private List<tk2dSprite> _sprites;

    private SpriterAnimationData _currentAnimation;
    private int _frameIndex;
    private float _frameTime;
    private bool _loop;
    private bool _playing;
    private bool _visible;

    public SpriterAnimatedSprite(string spriterName, string collection = "")
    {
        if(collection == string.Empty)
        {
            collection = spriterName;
        }

        _collection = collection;
        _gameObject = new GameObject();
        _gameObject.name = spriterName;
        _sprites = new List<tk2dSprite>();
        _visible = true;

        _animation = SpriterAnimationManager.GetInstance().GetSpriterAnimation(spriterName, collection);
        Assertion.AssertNotNull(_animation, "spriter " + spriterName);

        GameObject collectionPrefab = PrefabManager.GetInstance().GetPrefab("SpriteCollections/Characters/" + collection + "_Data/data");
        _collectionData = collectionPrefab.GetComponent<tk2dSpriteCollectionData>();

        for(int i = 0; i < _animation._spriteCount; i++)
        {
            GameObject go = new GameObject();
            go.name = spriterName + "_" + i;
            go.transform.parent = _gameObject.transform;
            go.transform.localPosition = Vector3.zero;
            _sprites.Add(go.AddComponent<tk2dSprite>());
        }
    }

    /// <summary>
    /// Starts the animation unless it is the one already playing.
    /// </summary>
    public void Play(string animName, bool loop)
    {
        if(_playing && _currentAnimation != null && _currentAnimation._animName == animName)
        {
            _loop = loop;
            return;
        }

        ForcePlay(animName, loop);
    }

    /// <summary>
    /// Starts the animation from its first frame; an unknown name stops playback.
    /// </summary>
    public void ForcePlay(string animName, bool loop = false)
    {
        if(!_animation._animations.ContainsKey(animName))
        {
            Debug.LogError("Spriter " + _animation._name + " has no animation " + animName);
            _playing = false;
            return;
        }

        _currentAnimation = _animation._animations[animName];
        _loop = loop;
        _playing = true;
        _frameIndex = 0;
        _frameTime = 0f;
        ShowFrame();
    }

    /// <summary>
    /// Starts at a random frame, so several copies of one animation do not move in step.
    /// </summary>
    public void PlayRandomFrame(string animName, bool loop)
    {
        ForcePlay(animName, loop);

        if(_playing)
        {
            _frameIndex = Random.Range(0, _currentAnimation._frames.Count);
            ShowFrame();
        }
    }

    /// <summary>
    /// Holds the current frame of that animation for an extra random time between min and max
    /// seconds.
    /// </summary>
    public void RandomizeCurrentFrameTiming(string animName, float min, float max)
    {
        if(_currentAnimation != null && _currentAnimation._animName == animName)
        {
            _frameTime = -Random.Range(min, max);
        }
    }

    public void Stop()
    {
        _playing = false;
    }

    public void Update()
    {
        if(!_playing)
        {
            return;
        }

        _frameTime += Time.deltaTime;

        if(_frameTime < _currentAnimation._frames[_frameIndex]._duration)
        {
            return;
        }

        _frameTime -= _currentAnimation._frames[_frameIndex]._duration;
        _frameIndex++;

        if(_frameIndex >= _currentAnimation._frames.Count)
        {
            if(_loop)
            {
                _frameIndex = 0;
            }
            else
            {
                // A one-shot stays on its last frame.
                _frameIndex = _currentAnimation._frames.Count - 1;
                _playing = false;

                if(_animationEndEvent != null)
                {
                    AnimationEndEvent endEvent = _animationEndEvent;
                    _animationEndEvent = null;
                    endEvent();
                }
                return;
            }
        }

        ShowFrame();
    }

    private void ShowFrame()
    {
        SpriterFrameData frame = _animation._frames[_currentAnimation._frames[_frameIndex]._frameName];

        for(int i = 0; i < _sprites.Count; i++)
        {
            tk2dSprite sprite = _sprites[i];

            // Slots beyond this frame's sprites are hidden.
            if(i >= frame._frameSprites.Count)
            {
                sprite.gameObject.active = false;
                continue;
            }

            SpriterFrameSpriteData data = frame._frameSprites[i];
            sprite.gameObject.active = _visible;
            sprite.SwitchCollectionAndSprite(_collectionData, SpriterAnimationManager.GetInstance().GetSpriteID(_collection, data._image));
            sprite.color = new Color(1f, 1f, 1f, data._alpha);
            // Later sprites draw in front.
            sprite.transform.localPosition = new Vector3(data._x, data._y, -0.001f * i);
            sprite.transform.localRotation = Quaternion.Euler(0f, 0f, data._angle);
            sprite.transform.localScale = new Vector3(data._xflip == -1 ? -data._scaleX : data._scaleX, data._yflip == -1 ? -data._scaleY : data._scaleY, 1f);
        }
    }

    public void SetVisible(bool visible)
    {
        _visible = visible;
        _gameObject.active = visible;

        for(int i = 0; i < _sprites.Count; i++)
        {
            _sprites[i].gameObject.active = visible;
        }

        if(visible && _currentAnimation != null)
        {
            ShowFrame();
        }
    }

    /// <summary>
    /// Places the animation at a screen point in pixels, keeping its z.
    /// </summary>
    public void SetPosition(float x, float y)
    {
        _gameObject.transform.position = ScreenUtils.ScreenToWorld(x, y, _gameObject.transform.position.z);
    }

    /// <summary>
    /// The spriter's hit box in screen pixels, placed at the object's current position.
    /// </summary>
    public Rect GetScreenBox()
    {
        Vector2 pos = ScreenUtils.WorldToScreen(_gameObject.transform.position);
        return new Rect(pos.x + _animation._box.x, pos.y + _animation._box.y, _animation._box.width, _animation._box.height);
    }
}
