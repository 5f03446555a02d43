/*
 * Sets up one side of a level. An AI side gets spawners: one per spawn entry of the level
 * definition, or a single default spawner when no definition is loaded. A human side gets a
 * resource spawner and a hero placed at its start waypoint. The faction also accumulates objective
 * health and score, which IsVictory compares against the winning threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MEFaction
{
	public LevelEngine levelEngine;
	public int faction;
	public bool isAI;

	public MELevelUpgrades levelUpgrades;
	public MEHero hero;
	public PlayerSpawnerResource playerSpawner;

	public List<Spawner> spawners = new List<Spawner>();

	public float objectiveHealthTotal;
	public float objectiveHealthCurrent;

	public float objectiveScore;
	public float objectiveScoreToWin = 1.0f;

	public MEUnit homeBase;


	public MEFaction(LevelEngine levelEngine, int faction, bool isAI)
	{
		this.levelEngine = levelEngine;
		this.faction = faction;
		this.isAI = isAI;
		if (this.isAI)
		{
			if (levelEngine.levelDefinition != null)
			{
				AddAllAISpawners();
			}
			else
			{
				// Without a level definition the AI falls back to one spawner at its own start
				// waypoint, spawning "Orc".
				spawners.Add(new Spawner(this, null, levelEngine.map.startWayPoints[faction].mapPosition));
				spawners[0].spawningUnit = "Orc";
			}
		}
		else
		{
			this.playerSpawner = new PlayerSpawnerResource(levelEngine.map.startWayPoints[faction].mapPosition);
			hero = PlayerState.instance.GetActiveWarlord().CreateInstance(levelEngine.GetUnitManager(), faction);
			levelEngine.GetUnitManager().AddUnit(hero, levelEngine.mapDefinition.startWayPoints[faction].mapPosition);
			hero.StartAction(new HeroAction_Spawn(1.0f, false));
		}

		// Created last because the MELevelUpgrades constructor reads levelEngine from this
		// faction.
		levelUpgrades = new MELevelUpgrades(this);
	}

	public float GetObjectiveHealthPct()
	{
		// Guards a faction with no registered objectives. Otherwise, for example, 150 current of
		// 300 total gives 0.5.
		if (objectiveHealthTotal == 0)
			return 0f;
		return objectiveHealthCurrent/objectiveHealthTotal;
	}

	public void RegisterNewObjective(MEUnit unit)
	{
		objectiveHealthTotal += unit.stats.maxHealth;
	}

	public void AddObjectiveScore(MEUnit unit)
	{
		objectiveScore += unit.GetObjectiveScore();
	}
	
	public bool IsVictory()
	{
		if (objectiveScore >= objectiveScoreToWin)
			return true;
		return false;
	}

	void AddAllAISpawners()
	{
		foreach (MESpawnDefinition sd in levelEngine.levelDefinition.spawns)
		{
			// Takes the first waypoint with the matching name. A name with no match aborts faction
			// setup with an exception.
			WayPoint wp = levelEngine.map.allWayPoints.Where(a => a.name == sd.waypointName).FirstOrDefault();
			if (wp == null)
				throw new Exception("spawnDefinition has invalid waypointName: "+sd.waypointName);
			Spawner s = new Spawner(this, sd, wp.mapPosition);
			s.spawningUnit = "OrcShield";
			spawners.Add(s);
		}
	}
}
