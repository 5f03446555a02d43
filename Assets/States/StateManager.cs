/*
 * Holds one current State, runs its Update each tick, switches to any state it returns and
 * forwards named events to it. A switch calls OnExit on the old state and links the new state to
 * this manager before OnEnter, so OnEnter can already use stateManager. Subclasses supply
 * InitState.
 */
using UnityEngine;

public abstract class StateManager
{
    private State _state;

    public abstract void InitState();

    public State state
    {
        get
        {
            return this.GetState();
        }
        set
        {
            this.SetState(value);
        }
    }

    public void Update()
    {
        if (state != null)
        {
            State newState = state.Update();
            if (newState != null)
            {
                // Any non-null return causes a switch, so a state returning itself runs its OnExit
                // and OnEnter again.
                this.SetState(newState);
            }
        }
    }
	
	public void SendEventToCurrentState(string eventName)
	{
		if (state != null)
		{
			state.OnEvent(eventName);
		}
	}
	
	private State GetState()
	{
		return _state;
	}
	
	private void SetState(State newState)
	{
		if (_state != null)
		{
			_state.OnExit();
		}

		_state = newState;

		if (_state != null)
		{
			_state.stateManager = this;
			_state.OnEnter();
		}
	}
}
