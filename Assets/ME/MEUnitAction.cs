/*
 * Base for timed unit actions driven by Update each frame. The first call records the start time
 * and the unit's mode and calls Start. Each call then refreshes timePassed and runs Perform until
 * it returns true. EndAction calls End, restores the saved mode and starts any chained action.
 * EndAction can also be called directly to cut an action short.
 */
using UnityEngine;

public abstract class MEUnitAction 
{
    public MEUnit unit;

    public float timePassed;
    public bool started;
    public bool ended;
    public bool forceEnd = false;
    public float timeStarted = float.MinValue;

    public MEUnitAction chainedAction;
    public MEUnit.Mode modeAfterEnd;
    protected LevelEngine levelEngine;

    public abstract void Start();

    public abstract bool Perform();

    public abstract void End();

    public void SetUnit(MEUnit unit)
    {
        this.unit = unit;
        // unit.unitManager must already be set when the unit is assigned.
        this.levelEngine = unit.unitManager.levelEngine;
    }

    public void Update()
    {
        if (this.unit == null) return;
        if (this.ended) return;

        if (this.started == false)
        {
            this.timeStarted = Time.time;
            this.timePassed = 0.0f;
            // Captured on the first update and restored on end, so mode changes made during the
            // action are undone.
            this.modeAfterEnd = this.unit.mode;
            this.Start();
            this.started = true;
        }

        timePassed = Time.time - timeStarted;

        this.ended = this.Perform();

        if (this.ended)
        {
            this.EndAction();
        }
    }

    public void EndAction()
    {
        if (this.unit == null) return;

        // End runs only if Start ran; an action ended before its first update skips both.
        if (this.started)
        {
            timePassed = Time.time - timeStarted;
            forceEnd = true;
            this.End();
        }

        this.ended = true;
        this.unit.mode = modeAfterEnd;

        if (chainedAction != null) unit.StartAction(chainedAction, false);
    }

    public virtual void ApplyAddStats()
    {
    }

    public virtual void ApplyMultStats()
    {
    }
}
