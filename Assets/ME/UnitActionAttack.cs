/*
 * Plays one attack whose length is attackSpeed × attackDurationAtNormalSpeed. The sound cue fires
 * 0.3 s before the hit point, and the hit lands at fraction attackDealDamageTimePoint of the
 * length. The action ends when the length elapses or the target is gone. A buffer unit with
 * buffType "heal" heals its target. Melee units deal direct plus area damage, and ranged units
 * spawn a projectile. Suicide units die after striking.
 */
using UnityEngine;

public class UnitActionAttack : MEUnitAction
{
	private bool damageDealt = false;
	private bool soundPlayed = false;
	private float duration;

    private float _soundAheadDamageTime = 0.3f;

	public override void Start()
	{
		// For example, 1.5 × 1.0 gives 1.5 s; a hit point of 0.5 lands at 0.75 s, with the sound
		// at 0.45 s.
		duration = unit.stats.attackSpeed * unit.stats.attackDurationAtNormalSpeed;
        unit.StartClip("Attack");
	}
	
	public override bool Perform()
	{
		// A missing target ends the action at once; End still runs because Start already ran.
		if (unit.attackTarget == null) return true;

        // If the hit point comes earlier than 0.3 s, the threshold is negative and the sound plays
        // on the first frame.
        if (!soundPlayed && timePassed >= duration * unit.stats.attackDealDamageTimePoint - _soundAheadDamageTime)
		{
            if (unit.stats.melee)
            {
                unit.PlaySwooshClang();
            }
            else
            {
                unit.PlayRangeShoot();
            }
			soundPlayed = true;
		}
		
		// The flags make the sound and the hit happen once, however many frames pass.
		if (!damageDealt && timePassed >= duration * unit.stats.attackDealDamageTimePoint)
		{
			ExecuteAttack();
			damageDealt = true;
		}
		
		if (timePassed >= duration) return true;
		return false;
	}


    /// <summary>
    /// Shared by all attacks. At the hit point a target may be this far beyond attackRange and
    /// still be struck. Past that, nothing happens, and a suicide unit does not die.
    /// </summary>
    public static float _fleeDistanceTolerance = 1.0f;

    private void ExecuteAttack()
	{
		if (unit.stats.buffer)
		{
            if (unit.stats.buffType == "heal")
            {
                if (unit.attackTarget.IsAlive())
                {
                    unit.attackTarget.AddHealth(unit.stats.attackDamage);
                    unit.CreateImpactFX(unit.attackTarget, Vector3.zero);
                }
            }
            else
            {
                // Any buff type other than "heal" throws.
                throw new System.Exception("buff type not implemented");
            }
		}
		else
		{
			DealDamage();
		}
	}
	
	private void DealDamage()
	{
		if (unit.AttackDistance(unit.attackTarget) > unit.stats.attackRange + _fleeDistanceTolerance)
        {
            return;
        }

        if (unit.stats.melee)
        {
            Vector2 targetTilePosition;
            // Suicide melee units skip the direct hit and centre the area damage on their own
            // tile.
            if (unit.stats.suicides == false)
            {
                unit.ApplyDamage(unit.attackTarget, unit.stats.attackDamage, unit.stats.damageType);
                targetTilePosition = unit.attackTarget.mapPosition;
            }
            else
            {
                targetTilePosition = unit.mapPosition;
            }
               
            unit.DealAOEDamageAtTarget(targetTilePosition);

            Vector3 pos = levelEngine.map.MapToReal(new Vector2(targetTilePosition.x, targetTilePosition.y-0.5f), -10000f);

            unit.CreateImpactFX(null, pos);
        }
        else
        {               
            unit.unitManager.AddProjectile(unit, unit.attackTarget);
        }
        
		if (unit.stats.suicides == true)
		{
			unit.Die (true);
		}
	}
	
	public override void End()
	{
        unit.StartClip ("Idle");

        if (unit.stats.buffer)
        {
            // Buffer units drop their target after each attack.
            unit.attackTarget = null;
        }
	}
}
