/*
 * Switches a particle system between playing and stopped. Each phase lasts a random real-time
 * duration drawn from its range. It starts in startState, or in a coin-flip state when
 * randomStartState is set. Every switch notifies this object and its parents through
 * OnRandomPSPlayStateChanged.
 */
using UnityEngine;

public class RandomPSPlay : MonoBehaviour
{
	public enum State
	{
		Pausing,
		Playing
	}
	
	public bool randomStartState;
	public State startState;
	
	public float pauseMin;
	public float pauseMax;
	
	public float playMin;
	public float playMax;
	
	private ParticleSystem myPS;
	
	private float stateDuration;
	private float lastStateStart = float.MinValue;
	
	private State currentState;

	// Use this for initialization
	private void Start ()
	{
		myPS = this.gameObject.GetComponent<ParticleSystem>();
		
        if (randomStartState)
        {
            if (UnityEngine.Random.value < 0.5f)
            {
                startState = State.Pausing;
            }
            else
            {
                startState = State.Playing;
            }
        }
		
		SwitchToState(startState);
	}
	
	private void SwitchToState(State state)
	{
		currentState = state;
		lastStateStart = Time.realtimeSinceStartup;
		float min;
		float max;
		if (state == State.Pausing)
		{
			min = pauseMin;
			max = pauseMax;
			myPS.Stop(true);
		}
		else
		{
			min = playMin;
			max = playMax;
			myPS.Play(true);
		}
		// For example, a pause range of 1–3 keeps the system stopped for 1 to 3 seconds.
		stateDuration = UnityEngine.Random.Range(min, max);
		
		// DontRequireReceiver avoids an error when no object handles the message.
		SendMessageUpwards("OnRandomPSPlayStateChanged", this, SendMessageOptions.DontRequireReceiver);
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Only one switch can happen per frame, so a duration shorter than a frame still lasts a
		// frame.
		if (Time.realtimeSinceStartup - lastStateStart >= stateDuration)
		{
			if (currentState == State.Pausing)
			{
				SwitchToState(State.Playing);
			}
			else
			{
				SwitchToState(State.Pausing);
			}
		}
	}
	
	public State GetState()
	{
		return currentState;
	}
	
}
