using UnityEngine;

/// <summary>
/// Passes the events of the object's animation on to its listeners: shown once a clip has started
/// playing, and ended once it has stopped.
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
    public delegate void AnimationHandlerEvent();

    public AnimationHandlerEvent _animationEvent;
    public AnimationHandlerEvent _animationShownEvent;

    private bool _playing;

    void Update()
    {
        bool playing = gameObject.animation.isPlaying;
        if (playing && !_playing)
        {
            _playing = true;
            AnimationShown();
        }
        else if (!playing && _playing)
        {
            _playing = false;
            AnimationEnded();
        }
    }

    public void AnimationShown()
    {
        if (_animationShownEvent != null)
        {
            _animationShownEvent();
        }
    }

    public void AnimationEnded()
    {
        if (_animationEvent != null)
        {
            _animationEvent();
        }
    }
}
