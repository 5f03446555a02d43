/*
 * Advances a particle system by hand using Time.realtimeSinceStartup, which does not depend on the
 * game time scale. It plays for the duration given to Play, then resets.
 */
using UnityEngine;

public class PlayParticleRealTime : MonoBehaviour {
	
	
	private ParticleSystem ps;
	
	private float playStartTime;
	private float lastUpdateTime;
	
	private bool isPlaying;
	
	private float duration;
	
	
	// Use this for initialization
	private void Start () {
		ps = this.gameObject.GetComponent<ParticleSystem>();
		// Restart at time zero to leave the system in its cleared state.
		ps.Simulate(0.0f, true, true);
	}
	
	// Update is called once per frame
	private void Update () {
		if (isPlaying)
		{
			float t = Time.realtimeSinceStartup - playStartTime;
			if (t > duration)
			{
				isPlaying = false;
				ps.Simulate(0.0f, true, true);
			}
			else
			{
				float dt = Time.realtimeSinceStartup - lastUpdateTime;
				// No restart here, so each call adds the real time passed since the last frame.
				ps.Simulate(dt, true, false);
				lastUpdateTime = Time.realtimeSinceStartup;
			}
		}
	}
	
	public void Play(float duration)
	{
		// Play may run before Start, so the component is fetched here if needed.
		if (ps == null) ps = this.gameObject.GetComponent<ParticleSystem>();
		this.duration = duration;
		playStartTime = lastUpdateTime = Time.realtimeSinceStartup;
		isPlaying = true;
		ps.Simulate(0.0f, true, true);
	}
}
