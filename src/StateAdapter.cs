/// <summary>
/// Gives State no-op lifecycle hooks for subclasses to override; subclasses set the flag IsFinished
/// reports through MarkAsFinished and UnmarkAsFinished.
/// </summary>
public class StateAdapter : State 
{
    private string name;
    /// <summary>
    /// Starts false, and nothing in this class sets it except the two protected markers.
    /// </summary>
    private bool finished;

    public StateAdapter() 
    {
        // Used when no name is given.
        this.name = "StateAdapter";
    }

    public StateAdapter(string name) 
    {
        this.name= name;
    } 

    protected void MarkAsFinished()
    {
        this.finished=true;
    }

    protected void UnmarkAsFinished()
    {
        this.finished=false;
    } 

    public virtual string GetName()
    {
        return this.name;
    }  

    public virtual void Play()
    {
    }   

    public virtual void Update()
    {
    }

    public virtual void Pause()
    {
    }

    public virtual void Resume()
    {
    }

    public virtual void Stop()
    {
    }

    public virtual bool IsFinished()
    {
        return this.finished;
    }
}
