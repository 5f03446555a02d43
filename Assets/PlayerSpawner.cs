/*
 * Spawns player units (faction 0, level 1) from numbered slots at a fixed map position. Each
 * slot's spawnCost serves as a cooldown in seconds, measured from that slot's last spawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSpawner
{
    private Vector2 mapPosition;
    private Dictionary<int, SpawnSlot> slots = new Dictionary<int, SpawnSlot>();

    public PlayerSpawner(Vector2 mapPosition)
    {
        this.mapPosition = mapPosition;
    }

    public void RegisterUnit(int slot, string unitType)
    {
        MEUnitStats baseStats = LevelEngine.instance.unitDefinition.units[unitType].baseStats;
        SpawnSlot spawnSlot = new SpawnSlot() 
        { 
            unitType = unitType, 
            spawnCost = baseStats.spawnCost 
        };
        slots.Add(slot, spawnSlot);
    }

    public void Spawn(int slot)
    {
        LevelEngine.instance.GetUnitManager().AddUnit(this.slots[slot].unitType, 0, mapPosition, 1f);
        this.ActivateCooldown(slot);
    }

    public void ActivateCooldown(int slot)
    {
        this.slots[slot].lastSpawnTime = Time.time;
    }

    public void ResetCooldown(int slot)
    {
        // float.MinValue makes the elapsed time in CDRemainingPct enormous, so the slot reads
        // ready at once; new slots start this way too.
        this.slots[slot].lastSpawnTime = float.MinValue;
    }

    public float CDRemainingPct(int slot)
    {
        // Returns the fraction of cooldown left: with spawnCost 10 and 4 seconds elapsed it is 1 -
        // 0.4 = 0.6, and it is 0 once 10 seconds have passed.
        float elapsedSinceLastSpawn = Time.time - this.slots[slot].lastSpawnTime;
        if (elapsedSinceLastSpawn >= this.slots[slot].spawnCost)
        {
            return 0f;
        }
        return 1f - (elapsedSinceLastSpawn / this.slots[slot].spawnCost);
    }

    public bool IsReady(int slot)
    {
        if (this.CDRemainingPct(slot) == 0f)
        {
            return true;
        }
        return false;
    }

    public class SpawnSlot
    {
        public string unitType;
        public float spawnCost;
        public float lastSpawnTime = float.MinValue;
    }
}
