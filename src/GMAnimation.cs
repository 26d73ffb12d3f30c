using UnityEngine;

/// <summary>
/// Plays the clip of the object's Animation component on demand, can pause and resume it, and
/// calls _OnAnimationEnded once when a started clip has run out.
/// </summary>
public class GMAnimation : MonoBehaviour
{
    public delegate void GMAnimationEvent();

    public GMAnimationEvent _OnAnimationEnded;

    private bool _playing;
    private bool _paused;

    /// <summary>
    /// Stops whatever the component started on its own, so nothing plays until Play.
    /// </summary>
    public void Initialize()
    {
        _playing = false;
        _paused = false;

        if(animation != null)
        {
            animation.Stop();
        }
    }

    public void Play()
    {
        _playing = true;
        _paused = false;
        animation.enabled = true;
        animation.Stop();
        animation.Play();
    }

    public void Stop()
    {
        _playing = false;
        _paused = false;
        animation.enabled = true;
        animation.Stop();
    }

    /// <summary>
    /// A disabled Animation component holds its clip where it is.
    /// </summary>
    public void Pause()
    {
        _paused = true;
        animation.enabled = false;
    }

    public void Resume()
    {
        _paused = false;
        animation.enabled = true;
    }

    public void SetVisible(bool visible)
    {
        // A window may have switched the object off with its other children.
        if(visible)
        {
            gameObject.active = true;
        }
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for(int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = visible;
        }
    }

    void Update()
    {
        if(!_playing || _paused)
        {
            return;
        }

        if(!animation.isPlaying)
        {
            _playing = false;

            if(_OnAnimationEnded != null)
            {
                _OnAnimationEnded();
            }
        }
    }
}
