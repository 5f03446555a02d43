/// <summary>
/// Base state with no-op hooks; Update returns the next state, or null to stay.
/// </summary>
public class State
{
    public StateManager stateManager;

    public virtual void OnEnter()
    {
    }
	
	public virtual State Update()
	{
		return null;
	}
	
	public virtual void OnExit()
    {
    }
	
	public virtual void OnEvent(string eventName)
	{
	}
}
