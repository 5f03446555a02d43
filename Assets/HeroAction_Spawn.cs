/*
 * Respawn action for a hero: Start hides the unit at the closest valid spot to its faction's start
 * waypoint and takes away control, Perform waits spawnDuration seconds, and End brings it back at
 * full health.
 */
using UnityEngine;

public class HeroAction_Spawn : MEUnitAction
{
	public float spawnDuration;
	public bool died;
	public HeroAction_Spawn(float duration,bool died)
	{
		spawnDuration = duration;
		this.died = died;
	}

	public override void ApplyAddStats ()
	{
		// Half-transparent white tint while this action's stats apply.
		unit.stats.modelColor = new Color(1,1,1,.5f);
	}

	public override void Start ()
	{
		unit.mode = MEUnit.Mode.NoControl;
		unit.RemoveHarmfulEffects();
	
		unit.unitManager.RemoveUnitFromSelection(unit);
	
		Vector2 start = unit.unitManager.levelEngine.mapDefinition.startWayPoints[unit.faction].mapPosition;
		unit.mapPosition = unit.unitManager.FindClosestValidPos(unit,start);
		unit.StopMove();
		unit.StartClip("Idle");

		unit.gameObject.gameObject.SetActive(false);
	}

	public override bool Perform ()
	{
		if(timePassed >= spawnDuration)
		{
			return true;
		}
			
		return false;
	}

	public override void End ()
	{
		unit.SetHealth(unit.stats.maxHealth);
		unit.gameObject.gameObject.SetActive(true);
		unit.SetPath(null);
		unit.unitManager.InitUnitMove(unit);

		// Keeps Path mode if InitUnitMove set it, otherwise the hero idles.
		if(unit.mode == MEUnit.Mode.Path)
		{
			modeAfterEnd = unit.mode;
		}
		else
		{
			modeAfterEnd = MEUnit.Mode.Idle;
		}
		(unit as MEHero).Arrived();
	}

}
