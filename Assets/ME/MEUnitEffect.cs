/*
 * Base for effects applied to a target unit. The first Update records the start time and calls
 * Start, and each later Update calls Perform. Once the duration has elapsed the effect is marked
 * ended. On the next Update it runs End and removes itself from the target. A duration of zero or
 * less never expires by time.
 */
using UnityEngine;

public abstract class MEUnitEffect 
{
	public bool started;
	public bool ended;

    public MEUnit source;
    public MEUnit target;

    public float duration;
    public float power = 1f;
    public float startTime = float.MinValue;

    public bool harmful = true;

    public MEUnitEffect(float power, float duration, bool harmful)
    {
        this.power = power;
        this.duration = duration;
        this.harmful = harmful;
    }

    public virtual string icon
    {
        get
        {
            return string.Empty;
        }
    }

    public void Update()
	{
        if (!started)
        {
            this.startTime = Time.time;
            this.Start();
            started = true;
        }

        if (ended)
        {
            this.End();
			target.RemoveEffect(this);
            return;
        }
		else
		{
            this.Perform();
            // With duration 1 started at t=10, Perform runs at t=11.0 and then marks the effect
            // ended; End and removal come on the next frame.
            if (this.duration > 0f && Time.time - this.startTime >= this.duration)
            {
                ended = true;
            }
        }
    }

    /// <summary>
    /// Restarts the duration window, extending a running effect.
    /// </summary>
    public void ResetTime()
    {
        this.startTime = Time.time;
    }

    public virtual void Start()
    {
    }

	public virtual void Perform()
	{
	}
	
	public virtual void End()
	{
	}

    public virtual void ApplyAddStats()
    {
    }

    public virtual void ApplyMultStats()
    {
    }
}
