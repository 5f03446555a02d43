/*
 * Spawns player units from numbered slots by spending a shared resource pool, limited by a supply
 * cap. Resources start at 40 and stay clamped to 0..100. Supply is the live faction-0 unit count,
 * checked against a cap built from POI and hero bonuses. Spawn itself checks nothing, so IsReady
 * is the gate for cost, supply and slot existence.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSpawnerResource
{
    private Vector2 mapPosition;
    private float currentResources;
    private Dictionary<int, SpawnSlot> slots = new Dictionary<int, SpawnSlot>();
    // Constants
    public static float _startingResources = 40f;
    public static float _maxResources = 100f;
    public static float _initialSupply = 6f;

    public PlayerSpawnerResource(Vector2 mapPosition)
    {
        this.mapPosition = mapPosition;
        currentResources = _startingResources;
    }

    public Vector2 GetPosition()
    {
        return this.mapPosition;
    }

    public int GetCurrentSupply()
    {
        return LevelEngine.instance.GetUnitManager().GetUnitCount(0);
    }

    public int GetMaxSupply()
    {
        // The cap is 6 plus the POI and hero bonuses, truncated: 6 + 2 + 1.5 = 9.5 gives 9.
        float maxSupply = _initialSupply + LevelEngine.instance.GetPOIManager().GetSupplyBonus();

        MEHero hero = LevelEngine.instance.GetHero( 0 );
        if (hero != null)
        {
            maxSupply += hero.stats.heroCommandBonus;
        }
        return (int)maxSupply;
    }

    public void RegisterUnit(int slot, string unitType)
    {
        MEUnitStats baseStats = LevelEngine.instance.unitDefinition.units[unitType].baseStats;
		// The player's upgrade level for this unit type becomes the level that every unit from
		// this slot spawns at.
		float level = LevelEngine.instance.playerState.GetUpgradeLevel(unitType);
        SpawnSlot spawnSlot = new SpawnSlot() 
        { 
            unitType = unitType, 
            spawnCost = baseStats.spawnCost,
            level = level
        };
        // Registering the same slot twice throws, since Dictionary.Add rejects duplicate keys.
        slots.Add(slot, spawnSlot);
    }

    public int GetSlotCount()
    {
        return this.slots.Count;
    }

    public void Spawn(int slot)
    {
        LevelEngine.instance.GetUnitManager().AddUnit(this.slots[slot].unitType, 0, mapPosition, slots[slot].level);
        this.AddResources(-this.slots[slot].spawnCost);
    }

    public void AddResources(float amount)
    {
        // Negative amounts spend. The result is clamped, so spending 50 from 30 leaves 0, and
        // adding 30 to 90 leaves 100.
        this.currentResources += amount;
        if (this.currentResources < 0f)
        {
            this.currentResources = 0f;
        }
        if (this.currentResources > _maxResources)
        {
            this.currentResources = _maxResources;
        }
    }

    public float GetResources()
    {
        return this.currentResources;
    }

    public bool IsReadySupply()
    {
        if (this.GetCurrentSupply() < this.GetMaxSupply())
        {
            return true;
        }
        return false;
    }

    public bool IsReady(int slot)
    {
        // Ready only when the slot exists, the pool covers its cost and supply is below the cap.
        if (!this.slots.ContainsKey(slot))
        {
            return false;
        }
        if (this.GetResources() < this.slots[slot].spawnCost)
        {
            return false;
        }
        if (this.GetCurrentSupply() >= this.GetMaxSupply())
        {
            return false;
        }
        return true;
    }

    public float GetCost(int slot)
    {
        if (this.slots.ContainsKey(slot))
        {
            return this.slots[slot].spawnCost;
        }
        // -1 marks an unregistered slot.
        return -1f;
    }

    public class SpawnSlot
    {
        public string unitType;
        public float spawnCost;
		public float level = 1f;
    }
}
