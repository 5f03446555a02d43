/*
 * Special action that teleports the unit next to a target, leaving a motion-blur trail. It then
 * strikes the target five times, a quarter second apart, at double base DPS, and ends early if the
 * target dies.
 */
using UnityEngine;

public class HeroAction_Nemesis : MEUnitAction
{
	private MEUnit target;
	private Vector2 startPos;
	private tk2dSpriteAnimationClip oldClip;
	private int attackCount = 0;
	
	private int _attacks		= 5;
	private float _attackTime	= 0.25f;
	private float _dpsMultiplier 	= 2.0f;
	
	/// <summary>
	/// Starting at MinValue makes the first Perform attack immediately.
	/// </summary>
	private float lastAttack = float.MinValue;
	
	public HeroAction_Nemesis(MEUnit target)
	{
		this.target = target;
	}

	public override void Start()
	{
		unit.mode = MEUnit.Mode.SpecialAction;
		unit.StopMove();
		oldClip = unit.gameObject.CurrentClip;
		
		startPos = unit.mapPosition;
		MoveToTarget();
		// Runs after MoveToTarget so the trail spans the old and new positions. If the target was
		// already dead the unit did not move, so the distance is 0 and no ghosts are made.
		MotionBlur.Init(unit, startPos, unit.mapPosition);
		
		unit.gameObject.Play("Nemesis");

		
		unit.PlayModelSound("NemesisFX");
		unit.PlayModelSound("NemesisVO");
	}
	
	public void MoveToTarget()
	{
		if(!target.IsAlive())
		{
			return;
		}
		Vector2 pos = unit.unitManager.FindClosestValidPos(unit, target.mapPosition);
		unit.mapPosition = pos;
		if(!unit.IsInAttackRange(target))
		{
			Debug.Log("NEMESIS: Can't place nearby, placing on top!");
			// If the closest valid spot is not within attack range, the unit is placed on the
			// target's own position instead.
			unit.mapPosition = target.mapPosition;
		}
		unit.FaceTowards(target.mapPosition);
	}

	public override bool Perform()
	{
		if(!target.IsAlive())
		{
			return true;
		}
		
		if(Time.time - lastAttack > _attackTime)
		{
			// The count is checked only when an attack is due, so the action ends one interval
			// after the fifth strike.
			if(attackCount >= _attacks)
			{
				return true;
			}
			
			unit.ApplyDamage(target, unit.stats.GetBaseDPS() * _dpsMultiplier, MEDamageType.Physical);
			
			unit.PlayModelSound("MeleeClang");

			lastAttack = Time.time;
			attackCount ++;
		}
		
		return false;
	}

	public override void End()
	{
		unit.gameObject.Play(oldClip, 0);
	}
}
