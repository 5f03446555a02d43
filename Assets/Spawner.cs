/*
 * Timed unit spawner for one faction at one waypoint. Update fires once per SpawnInterval, which
 * divides the base interval by the level's spawn bonus (faction 1 only) and by spawnSpeedBonus.
 * Faction 1 takes each unit, its direction and any messages from the next step of its spawn
 * definition, while other factions repeat spawningUnit. The faction's path choice at the spawn
 * waypoint is read before a spawn and written back after it.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Spawner
{
    public MEFaction faction;
    private float _spawnInterval = 8f;
    private float lastSpawn = float.MinValue;
    private float lastWayPointChange = float.MinValue;
    private float _wayPointChangeInterval = 8f;
    private UnitManager unitManager;
    public float spawnSpeedBonus;
    private MESpawnDefinition spawnDefinition;
    private Vector2 spawnPosition;
    private int spawnPositionWPIndex;
    public string spawningUnit;

    public Spawner(MEFaction faction, MESpawnDefinition spawnDefinition, Vector2 spawnPosition)
    {
        this.faction = faction;
        this.spawningUnit = string.Empty;
        this.spawnDefinition = spawnDefinition;
        this.spawnPosition = spawnPosition;
        this.unitManager = faction.levelEngine.GetUnitManager();
        this.spawnPositionWPIndex = this.unitManager.map.FindWPIndexByPos(spawnPosition);
        if ( faction.faction == 1 )
        {
            float additionalSpawnBonus = 0.0f;
            if (this.spawnDefinition != null)
            {
                additionalSpawnBonus = this.spawnDefinition.spawnBonus;
            }
            else
            {
                throw new System.Exception("Not supposed to happen, spawnDefinition == null");
            }
            // Faction 1 spawns faster with a level bonus: 8 / (1 + 1) = 4 seconds.
            this._spawnInterval = this._spawnInterval / (1 + additionalSpawnBonus);
        }
    }

    public Vector2 GetPosition()
    {
        return this.spawnPosition;
    }

	public void SetSpawnRate (float rate)
	{
		// Replaces the base interval outright, discarding the constructor's bonus division;
		// spawnSpeedBonus still applies on top.
		_spawnInterval = rate;
	}

	public float GetSpawnRate ()
	{
		return _spawnInterval;
	}

    public float SpawnInterval()
    {
        // For example, a base of 4 with spawnSpeedBonus 0.25 gives 4 / 1.25 = 3.2 seconds.
        return this._spawnInterval / (1f + this.spawnSpeedBonus);
    }

    public float TimeToSpawn()
    {
        // Before the first spawn, lastSpawn is float.MinValue, so this value is hugely negative.
        return this.SpawnInterval() - (Time.time - this.lastSpawn);
    }

    int GetSpawnPointPathIndex()
    {
        return this.unitManager.factions[this.faction.faction].wayPointDirections[this.spawnPositionWPIndex];
    }

    void SetSpawnPointPathIndex(int pathIndex)
    {
        this.unitManager.factions[this.faction.faction].wayPointDirections[this.spawnPositionWPIndex] = pathIndex;
    }

    public void Update()
    {
        if (this.TimeToSpawn() <= 0f)
        {
            // The first due tick only starts the clock, so the first unit appears one full
            // interval after Update begins running.
            if (this.lastSpawn == float.MinValue)
            {
                this.lastSpawn = Time.time;
                return;
            }
            this.lastSpawn = Time.time;
            // An empty spawningUnit still resets the timer but spawns nothing. For faction 1 it
            // only has to be non-empty, since the unit comes from the definition.
            if (this.spawningUnit != string.Empty)
            {
                int currentWaypointDirection = this.GetSpawnPointPathIndex();
                if (this.faction.faction == 1)
                {
                    if (spawnDefinition == null) 
                    {
                        throw new System.Exception("Not supposed to happen, spawnDefinition == null");
                    }
                    this.Spawn_LevelDefinition();
                }
                else
                {
                    this.unitManager.AddUnit(this.spawningUnit, this.faction.faction, this.spawnPosition, 1f);
                }
                // Restores the entry read above, so a path change made while spawning does not
                // persist at this waypoint.
                this.SetSpawnPointPathIndex(currentWaypointDirection);
            }
        }
    }

    void Spawn_LevelDefinition()
    {
        MELevelWaveStep spawningUnitDefinition = this.spawnDefinition.GetNext();
        this.WayPointByDirection(this.faction.faction, spawningUnitDefinition.direction);
        // A step of type "none" spawns no unit but still applies its direction, messages and UI
        // shine.
        if (spawningUnitDefinition.unitType != "none")
        {
            // The unit's level is the step's level plus the global AIMonsterPower.
            MEUnit unit = this.unitManager.AddUnit(spawningUnitDefinition.unitType, this.faction.faction, this.spawnPosition, spawningUnitDefinition.level + LevelEngine.AIMonsterPower);
            if (spawningUnitDefinition.objectiveScore > 0f)
            {
                unit.SetObjectiveScore(spawningUnitDefinition.objectiveScore);
                this.faction.RegisterNewObjective(unit);
            }
            if ( spawningUnitDefinition.WPOrders != null )
            {
                unit.WPOrders = spawningUnitDefinition.WPOrders;
                this.unitManager.InitUnitMove(unit);
            }
        }
        if (!string.IsNullOrEmpty(spawningUnitDefinition.notification))
        {
            // Pausing messages are skipped entirely in HardcoreMode, while non-pausing ones show
            // as a gold banner in every mode.
            if (spawningUnitDefinition.notificationPause)
            {
                if (!LevelEngine.HardcoreMode)
                {
                    SoundPlayer.instance.PlaySound("Battle", "TutorialWindowAppear", 1f, false);
                    LevelEngine.instance.pauseMessage.Show(spawningUnitDefinition.notification);
                }
            }
            else
            {
                SoundPlayer.instance.PlaySound("Battle", "MessageAppear", 1f, false);
                LevelEngine.instance.globalNotifications.AddNotification(spawningUnitDefinition.notification, new Color(1f, 0.7764706f, 0f, 1f));
            }
        }
        if (!string.IsNullOrEmpty(spawningUnitDefinition.uiShine) && !LevelEngine.HardcoreMode)
        {
            LevelEngine.instance.globalNotifications.AttachShineToUI(spawningUnitDefinition.uiShine);
        }
    }

    void WayPointByDirection(int faction, float direction)
    {
        Vector2 spawnPointVal = this.spawnPosition;
        // Matches the position exactly; IndexOf gives -1 when no waypoint sits at the spawn point.
        int spawnPointIndex = (from a in this.unitManager.map.allWayPoints select a.mapPosition).ToList<Vector2>().IndexOf(spawnPointVal);
        Quaternion rotationVal = Quaternion.AngleAxis(direction, Vector3.forward);
        // Turns the vector (0,-1) anticlockwise by direction degrees: 0 aims at spawn + (0,-1),
        // and 90 at spawn + (1,0).
        Vector2 targetedWayPos = (Vector2)(rotationVal * -Vector2.up);
        LevelEngine.instance.Order_SetWayPointDirection(faction, spawnPointIndex, spawnPointVal + targetedWayPos);
    }

    public void SetRandomWayPoint(int faction)
    {
        // Throttled to one change per 8 seconds, however often it is called.
        if (Time.time - this.lastWayPointChange > this._wayPointChangeInterval)
        {
            this.lastWayPointChange = Time.time;
            Vector2 spawnPointVal = this.spawnPosition;
            int spawnPointIndex = (from a in this.unitManager.map.allWayPoints select a.mapPosition).ToList<Vector2>().IndexOf(spawnPointVal);
            List<Vector2> targetList = new List<Vector2>();
            foreach (List<Vector2> currentPath in this.unitManager.map.mapPaths)
            {
                // Candidates are the end points of every map path that starts at this spawn
                // position; one is picked at random.
                if (spawnPointVal == currentPath[0])
                {
                    targetList.Add(currentPath[currentPath.Count - 1]);
                }
            }
            int targetIndex = Random.Range(0, targetList.Count);
            this.unitManager.levelEngine.Order_SetWayPointDirection(faction, spawnPointIndex, targetList[targetIndex]);
        }
    }
}
