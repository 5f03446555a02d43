/*
 * Runs timed area spells on the map. Each MEGlobalEffect subclass plays its visual and sound once
 * in Start. Then, on a half-second tick, it queries units near a map point and damages, heals or
 * dazes those that pass its faction and class filters. GlobalEffectManager holds the live effects,
 * calls Update on them every frame and drops those that have ended. Each spell takes the unit
 * manager from LevelEngine.instance in its constructor, so the level engine must exist before a
 * spell is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalEffectFireball : MEGlobalEffect
{
	static float _duration = 4.0f;
	
	/// <summary>
	/// Equals 4 / 0.5 = 8. The base damage is divided by this count, so each tick deals an eighth
	/// of it.
	/// </summary>
	static float _ticks = _duration / 0.5f; 
	static float _radius = 2.5f; 
	static float _damagePct = 0.25f; 
	static float _damageFixed = 20f;
	static float _damagePerLvl = 2f; 
	static float _burnDPSInitial = 5f; 
	static float _burnDPSPerLvl = 0.5f; 
	static float _burnDuration = 4f;

	Vector2 mapPosition;
	UnitManager unitManager;
	int owner;
	float power;

	public GlobalEffectFireball(int owner, Vector2 mapPosition, float power)
		: base(_duration)
    {
		this.mapPosition = mapPosition;
		this.unitManager = LevelEngine.instance.GetUnitManager();
		this.owner = owner;
		this.power = power;
    }

    public override void Start()
    {
		// Adding the damage visual fx
		Vector3 pos = LevelEngine.instance.map.MapToReal(mapPosition, -10000f);
		MEVisualFX.CreateVisual<VisualFXFireBomb>(null, pos, _duration);
		// Playing the sound
		SoundPlayer soundPlayer = LevelEngine.instance.soundPlayer;
		soundPlayer.PlaySound("Magic", "Fireball", 1.0f, false);
    }	
	
	public override void PerformTick()
	{
		float cutoffRadius = _radius + 1f; // 1f is the max unit radius
		IEnumerable<MEUnit> units = unitManager.GetUnitsInCutoffRadius(mapPosition, cutoffRadius);
		foreach(MEUnit unit in units)
		{
			// do not damage friendlies
			if (unit.faction == owner)
				continue;
			
			// Do not damage towers
			if (unit.stats.unitClass == MEUnitClass.Tower)
			    continue;

			// The query used a 3.5 cutoff, but only units whose position lies within 2.5 of the
			// cast point are hit.
			float dist = (mapPosition - unit.mapPosition).magnitude;
			if(dist <= _radius)
			{
				// do damage, take base damage by duration (rate of tick)
				float dmgPerTick = (_damageFixed + unit.stats.maxHealth*_damagePct + _damagePerLvl*power) / _ticks;
				unit.ReceiveDamage(dmgPerTick, MEDamageType.Elemental);				
				// apply effect
				float dps = (_burnDPSInitial + _burnDPSPerLvl * power);
				unit.AddEffect(new UnitEffectDOT(dps, MEDamageType.Elemental, _burnDuration), false);
			}
		}
	}
}
public class GlobalEffectHeal : MEGlobalEffect
{
	static float _duration = 4.0f;
	
	static float _radius = 3.5f;
	static float _healPerTick = 30f; // Amount of HP healed by one unit per tick
	static float _healPerTickLvlBonus = 1.5f; // Extra HP healed per tick for each difficulty level
	
	Vector2 mapPosition;
	UnitManager unitManager;
	int owner;

	public GlobalEffectHeal(int owner, Vector2 mapPosition)
		: base(_duration)
	{
		this.mapPosition = mapPosition;
		this.unitManager = LevelEngine.instance.GetUnitManager();
		this.owner = owner;
	}
	
	public override void Start()
	{
		// Adding the heal visual fx
		Vector3 pos = LevelEngine.instance.map.MapToReal(mapPosition, -10000f);
		MEVisualFX.CreateVisual<VisualFXHeal>(null, pos, _duration);
		// Playing the sound
		SoundPlayer soundPlayer = LevelEngine.instance.soundPlayer;
		soundPlayer.PlaySound("Magic", "Heal", 1.0f, false);
	}
	
	public override void PerformTick()
	{
		float cutoffRadius = _radius + 1f; // 1f is the max unit radius
		IEnumerable<MEUnit> units = unitManager.GetUnitsInCutoffRadius(mapPosition, cutoffRadius);
		foreach(MEUnit unit in units)
		{
			// Skip enemies
			if (unit.faction != owner)
				continue;
			
			// Do not heal towers
		    if (unit.stats.unitClass == MEUnitClass.Tower)
				continue;
			
			// Do not heal unsentient units
			if (!unit.stats.sentient)
				continue;
			
			float dist = (mapPosition - unit.mapPosition).magnitude;
			if(dist <= _radius)
			{
				// The bonus comes from LevelEngine.DifficultyLevel rather than a caster power. At
				// level 2 each tick heals 30 + 2*1.5 = 33.
				unit.AddHealth(_healPerTick + LevelEngine.DifficultyLevel * _healPerTickLvlBonus);
			}
		}
	}
}
public class GlobalEffectManager
{
	List<MEGlobalEffect> globalEffects = new List<MEGlobalEffect>();

	public GlobalEffectManager()
	{
	}

	public void AddEffect(MEGlobalEffect effect)
	{
		globalEffects.Add(effect);
		// Updating at once runs Start and, because lastTick starts at float.MinValue, the first
		// tick in the same call that adds the effect.
		effect.Update();
	}

	public void RemoveEffect(MEGlobalEffect effect)
	{
		// End is called only for an effect that has started and not yet ended. The effect is then
		// dropped without waiting for its duration.
		if (effect.started && !effect.ended)
			effect.End();
		globalEffects.Remove(effect);
	}

	public void Update()
	{
		// Ended effects are collected and removed after the loop, because removing from
		// globalEffects while enumerating it would throw.
		List<MEGlobalEffect> removeList = new List<MEGlobalEffect>();
		foreach (MEGlobalEffect ef in globalEffects)
		{
			ef.Update();
			if (ef.ended)
			{
				removeList.Add(ef);
			}
		}
		
		foreach (MEGlobalEffect ef in removeList)
		{
			globalEffects.Remove(ef);
		}
	}
}
public class GlobalEffectTimeWarp : MEGlobalEffect
{
	static float _duration = 20.0f;
	
	static float _radius = 3.7f;
	
	Vector2 mapPosition;
	UnitManager unitManager;
	int owner;
	
	public GlobalEffectTimeWarp(int owner, Vector2 mapPosition)
		: base(_duration)
	{
		this.mapPosition = mapPosition;
		this.unitManager = LevelEngine.instance.GetUnitManager();
		this.owner = owner;
	}
	
	public override void Start()
	{
		// Adding the time warp visual fx
		Vector3 pos = LevelEngine.instance.map.MapToReal(mapPosition, -10000f);
		MEVisualFX.CreateVisual<VisualFXTimeWarp>(null, pos, _duration);
		// Playing the sound
		SoundPlayer soundPlayer = LevelEngine.instance.soundPlayer;
		soundPlayer.PlaySound("Magic", "TimeWarp", 1.0f, false);
	}
	
	public override void PerformTick()
	{
		// The area centre is moved 0.7 along the map's y axis from the cast point. Both the query
		// and the distance test use this shifted centre.
		Vector2 mp = mapPosition + new Vector2(0, 0.7f);
		
		float cutoffRadius = _radius + 1f; // 1f is the max unit radius
		IEnumerable<MEUnit> units = unitManager.GetUnitsInCutoffRadius(mp, cutoffRadius);
		foreach(MEUnit unit in units)
		{
			// Skip friendlies
			if (unit.faction == owner)
				continue;
			
			// Do not affect towers
		    if (unit.stats.unitClass == MEUnitClass.Tower)
				continue;
			
			float dist = (mp - unit.mapPosition).magnitude;
			if(dist <= _radius)
			{
				unit.AddEffect(new UnitEffectDaze(5.0f, 2.0f, 1f), false);
			}
		}
	}
}
/// <summary>
/// Base for timed effects. Subclasses override Start, Perform, PerformTick and End, and owners only
/// call Update.
/// </summary>
public class MEGlobalEffect 
{
	public float duration = 0.0f;
	
	public bool started = false;
	public bool ended = false;
	
	public float startTime = float.MinValue;
	public float lastTick = float.MinValue;
	public float tickDuration = 0.5f;
	
	public MEGlobalEffect(float duration)
	{
		this.duration = duration;
	}
	
	/// <summary>
	/// On the first call it runs Start and records the start time. While not ended, each call runs
	/// Perform, runs PerformTick once more than tickDuration seconds have passed since the last
	/// tick, and calls End once elapsed time reaches duration.
	/// </summary>
	public void Update()
	{
		if (!started)
		{
			Start();
			this.started = true;
			startTime = Time.time;
		}
		
		if (!ended)
		{
			Perform();
			
			if (Time.time - lastTick > tickDuration)
			{
				PerformTick();
				lastTick = Time.time;
			}
			
			// A duration of zero or less never ends here, so such an effect keeps running until
			// RemoveEffect drops it.
			if (duration > 0 && Time.time - startTime >= duration)
			{
				End();
				ended = true;
			}
		}
	}
	
	public virtual void Start()
	{
	}
	public virtual void Perform()
	{
	}
	public virtual void PerformTick()
	{
	}
	public virtual void End()
	{
	}
}
