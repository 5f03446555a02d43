/*
 * Holds one unit's tuning values and derives combat figures and upgrade costs from them. Stat sets
 * are combined field by field: Multiply scales every numeric field and the colour, and Add sums
 * another set into this one. Neither clamps its results, so chances and resistances can exceed
 * their caps until ApplyCaps runs. InitModelData overwrites a few layout and timing fields for
 * specific model names. Clone gives an independent copy, because every field is a value type or an
 * immutable string.
 */
using UnityEngine;

public class MEUnitStats
{
	public string unitType = string.Empty;
	
	public MEUnitClass unitClass = MEUnitClass.None;
	
	/// <summary>
	/// The two collision radii, like every float field here, are scaled by Multiply and summed by
	/// Add.
	/// </summary>
	public float _friendlyCollisionRadius;
	
	public float _enemyCollisionRadius;
	
	public float aggroRadius;
	
	public float attackRange;
	
	public float attackDamage;
	
	public float attackSpeed;
	
	public float aoeRadius;
	
	public float aoeDamageMaxFactor;
	
	public float aoeDamageMinFactor;
	
	public float maxHealth;
	
	public float healthRegenPerTick;
	
	public float moveSpeed;
	
	public float inertia;
	
	public float armor;
	
	public float healthBarOffset;
	
	public float modelScale;
	
	public float walkDurationAtNormalSpeed;
	
	public float attackDurationAtNormalSpeed;
	
	public float attackDealDamageTimePoint;
		
	public bool melee = true;
	
	public MEDamageType damageType = MEDamageType.Physical;
	
	public string modelName = string.Empty;
	
	public float projectileSpeed;
	
	public float projectileScale;
	
	public string projectileModel = string.Empty;
	
	public bool projectileNeedsTarget = true;
	
	public float projectileYOffset;
	
	public float projectileXOffset;
		
	public float dazeChance;
	
	public float critChance;
	
	public float burnChance;
	
	/// <summary>
	/// Defaults to opaque white. Multiply and Add change all four channels, alpha included, and do
	/// not clamp them, so a sum of two white colours has channels of 2.
	/// </summary>
	public Color modelColor = new Color(1f, 1f, 1f, 1f);
	
	public bool movable = true;
	
	public bool sentient = true;
	
	/// <summary>
	/// Upper limits used only by ApplyCaps. The resistance cap of 0.9 is below the chance cap of 1.
	/// </summary>
	private float _resistanceCap = 0.9f;
	
	private float _effectChanceCap = 1f;
	
	public float physicalResistance;
	
	public float elementalResistance;
	
	public float spiritualResistance;
	
	public float siegeResistance;
		
	public float xpWorth;
	
	public string unlockBattle = string.Empty;
	
	public string buffType = string.Empty;
	
	public bool aggressive = true;
	
	public float spawnCost;
	
	public string impactFX = string.Empty;
	
	public float unlockCost;
	
	public bool suicides;
		
	public string displayName = string.Empty;
	
	public string shortDescription = string.Empty;
	
	public string attributeList = string.Empty;
	
	public string upgradeDescription = string.Empty;
	
	public string upgradeStats = string.Empty;
		
	public bool buffer;
	
	public float heroXPBonus;
	
	public float heroCommandBonus;
	
	public float heroResourcePerTick;
		
	/// <summary>
	/// Inverts attackSpeed, so the value is read as seconds per attack: attackSpeed 2 gives 0.5
	/// attacks per second. An attackSpeed of 0 yields float infinity rather than an exception.
	/// </summary>
	public float GetAttacksPerSec()
	{
		return 1f / this.attackSpeed;
	}

	/// <summary>
	/// Builds on GetBaseDPS. Burn adds attackDamage weighted by burnChance, and crit then scales
	/// the whole running total. Example: damage 10, speed 2 gives 5; burnChance 0.5 adds 5 for 10;
	/// critChance 0.25 adds 2.5 for 12.5.
	/// </summary>
	public float GetEffectiveDPS()
	{
		float dps = this.GetBaseDPS();
		dps += this.attackDamage * this.burnChance;
		dps += dps * this.critChance;
		return dps;
	}

	/// <summary>
	/// Damage divided by seconds per attack. Multiply scales attackDamage and attackSpeed by the
	/// same factor, so it leaves this ratio unchanged.
	/// </summary>
	public float GetBaseDPS()
	{
		return this.attackDamage / this.attackSpeed;
	}

	/// <summary>
	/// MemberwiseClone copies each field. Strings are immutable and Color is a struct, so changing
	/// the copy never affects this instance.
	/// </summary>
	public MEUnitStats Clone()
	{
		return (MEUnitStats)base.MemberwiseClone();
	}

	/// <summary>
	/// Units follow a quadratic curve: level 1 costs 40, level 2 costs 40 + 1*(10+5) = 55, and
	/// level 3 costs 40 + 2*(10+10) = 80. Every other class pays a linear 750 per level, so level 2
	/// costs 1500.
	/// </summary>
	public float GetUpgradeCost(float level)
	{
		if (this.unitClass == MEUnitClass.Unit)
		{
			return 40f + (level - 1f) * (10f + (level - 1f) * 5f);
		}
		return level * 750f;
	}

	/// <summary>
	/// Scales the numeric fields and every channel of modelColor by f. Strings, bools and enums are
	/// left unchanged. Chances and resistances can rise past their caps here, for example
	/// critChance 0.6 * 2 = 1.2, so ApplyCaps is needed afterwards to bound them.
	/// </summary>
	public void Multiply(float f)
	{
		this._friendlyCollisionRadius *= f;
		this._enemyCollisionRadius *= f;
		this.aggroRadius *= f;
		this.attackRange *= f;
		this.attackDamage *= f;
		this.attackSpeed *= f;
		this.maxHealth *= f;
		this.healthRegenPerTick *= f;
		this.aoeRadius *= f;
		this.aoeDamageMaxFactor *= f;
		this.aoeDamageMinFactor *= f;
		this.moveSpeed *= f;
		this.inertia *= f;
		this.armor *= f;
		this.healthBarOffset *= f;
		this.modelScale *= f;
		this.walkDurationAtNormalSpeed *= f;
		this.attackDurationAtNormalSpeed *= f;
		this.attackDealDamageTimePoint *= f;
		this.modelColor = new Color(this.modelColor.r * f, this.modelColor.g * f, this.modelColor.b * f, this.modelColor.a * f);
		this.projectileSpeed *= f;
		this.projectileScale *= f;
		this.dazeChance *= f;
		this.critChance *= f;
		this.burnChance *= f;
		this.physicalResistance *= f;
		this.elementalResistance *= f;
		this.spiritualResistance *= f;
		this.siegeResistance *= f;
		this.xpWorth *= f;
		this.spawnCost *= f;
		this.unlockCost *= f;
		this.projectileYOffset *= f;
		this.projectileXOffset *= f;
		this.heroXPBonus *= f;
		this.heroCommandBonus *= f;
		this.heroResourcePerTick *= f;
	}

	/// <summary>
	/// Sums the same numeric fields and colour channels as Multiply. The type, class, names, flags
	/// and other strings stay as this instance's own values, not a's. Results are not capped.
	/// </summary>
	public void Add(MEUnitStats a)
	{
		this._friendlyCollisionRadius += a._friendlyCollisionRadius;
		this._enemyCollisionRadius += a._enemyCollisionRadius;
		this.aggroRadius += a.aggroRadius;
		this.attackRange += a.attackRange;
		this.attackDamage += a.attackDamage;
		this.attackSpeed += a.attackSpeed;
		this.maxHealth += a.maxHealth;
		this.healthRegenPerTick += a.healthRegenPerTick;
		this.aoeRadius += a.aoeRadius;
		this.aoeDamageMaxFactor += a.aoeDamageMaxFactor;
		this.aoeDamageMinFactor += a.aoeDamageMinFactor;
		this.moveSpeed += a.moveSpeed;
		this.inertia += a.inertia;
		this.armor += a.armor;
		this.healthBarOffset += a.healthBarOffset;
		this.modelScale += a.modelScale;
		this.walkDurationAtNormalSpeed += a.walkDurationAtNormalSpeed;
		this.attackDurationAtNormalSpeed += a.attackDurationAtNormalSpeed;
		this.attackDealDamageTimePoint += a.attackDealDamageTimePoint;
		this.modelColor = new Color(this.modelColor.r + a.modelColor.r, this.modelColor.g + a.modelColor.g, this.modelColor.b + a.modelColor.b, this.modelColor.a + a.modelColor.a);
		this.projectileSpeed += a.projectileSpeed;
		this.projectileScale += a.projectileScale;
		this.dazeChance += a.dazeChance;
		this.critChance += a.critChance;
		this.burnChance += a.burnChance;
		this.physicalResistance += a.physicalResistance;
		this.elementalResistance += a.elementalResistance;
		this.spiritualResistance += a.spiritualResistance;
		this.siegeResistance += a.siegeResistance;
		this.xpWorth += a.xpWorth;
		this.spawnCost += a.spawnCost;
		this.unlockCost += a.unlockCost;
		this.projectileXOffset += a.projectileXOffset;
		this.projectileYOffset += a.projectileYOffset;
		this.heroXPBonus += a.heroXPBonus;
		this.heroCommandBonus += a.heroCommandBonus;
		this.heroResourcePerTick += a.heroResourcePerTick;
	}

	/// <summary>
	/// Each if is independent and compares modelName exactly, with case mattering, so at most one
	/// block runs. A match overwrites the listed fields outright, replacing any value from Multiply
	/// or Add made earlier. A name with no block leaves every field as it was.
	/// </summary>
	public void InitModelData()
	{
		if (this.modelName == "HomeBase")
		{
			this.healthBarOffset = 1.7f;
		}
		if (this.modelName == "TowerFriendly")
		{
			this.healthBarOffset = 1.6f;
			this.projectileYOffset = 2f;
		}
		if (this.modelName == "TowerEnemy")
		{
			this.healthBarOffset = 1.8f;
			this.projectileYOffset = 1.85f;
		}
		if (this.modelName == "TowerEnemySiege")
		{
			this.healthBarOffset = 1.8f;
			this.projectileYOffset = 3.1f;
		}
		if (this.modelName == "TowerEnemyFire")
		{
			this.healthBarOffset = 1.8f;
			this.projectileYOffset = 3f;
		}
		if (this.modelName == "Archer")
		{
			this.attackDealDamageTimePoint = 0.4f;
		}
		if (this.modelName == "Wizard")
		{
			this.attackDurationAtNormalSpeed = 0.4f;
			this.attackDealDamageTimePoint = 0.75f;
			this.healthBarOffset = -0.25f;
		}
		if (this.modelName == "Dwarf")
		{
			this.attackDurationAtNormalSpeed = 0.4f;
			this.healthBarOffset = -0.6f;
		}
		if (this.modelName == "OrcShield")
		{
			this.modelScale = 1f;
			this.healthBarOffset = -0.65f;
		}
		if (this.modelName == "GoblinArcher")
		{
			this.attackDurationAtNormalSpeed = 1f;
			this.attackDealDamageTimePoint = 0.5f;
		}
		if (this.modelName == "Halfling")
		{
			this.modelScale = 0.9f;
		}
		if (this.modelName == "CaveTrollStonethrower")
		{
			this.attackDealDamageTimePoint = 0.3f;
			this.healthBarOffset = -0.6f;
		}
		if (this.modelName == "CaveTroll")
		{
			this.attackDealDamageTimePoint = 0.4f;
			this.attackDurationAtNormalSpeed = 0.6f;
			this.healthBarOffset = -0.9f;
		}
		if (this.modelName == "Beunor")
		{
			this.attackDurationAtNormalSpeed = 0.5f;
			this.healthBarOffset = 0.4f;
		}
		if (this.modelName == "IceElemental")
		{
			this.healthBarOffset = -0.8f;
		}
		if (this.modelName == "FireElemental")
		{
			this.healthBarOffset = -0.6f;
		}
		if (this.modelName == "WightLord")
		{
			this.healthBarOffset = -0.6f;
		}
		if (this.modelName == "Catapult")
		{
			this.attackDurationAtNormalSpeed = 0.6f;
			this.attackDealDamageTimePoint = 0.45f;
			this.projectileYOffset = 0.2f;
			this.projectileXOffset = 1f;
			this.healthBarOffset = -0.6f;
		}
		if (this.modelName == "ImpBomber")
		{
			this.attackDurationAtNormalSpeed = 1f;
			this.attackDealDamageTimePoint = 0.8f;
			this.healthBarOffset = -0.6f;
		}
		if (this.modelName == "Warlock")
		{
			this.healthBarOffset = -0.2f;
		}
		if (this.modelName == "Ogre")
		{
			this.healthBarOffset = -0.2f;
		}
		if (this.modelName == "Enslaver")
		{
			this.healthBarOffset = -0.7f;
		}
		if (this.modelName == "Ilmari")
		{
			this.healthBarOffset = -0.2f;
		}
		if (this.modelName == "Warg")
		{
			this.healthBarOffset = -0.4f;
		}
		if (this.modelName == "GoblinSpear")
		{
			this.healthBarOffset = -0.4f;
		}
		if (this.modelName == "OrcShaman")
		{
			this.healthBarOffset = -0.4f;
		}
		if (this.modelName == "Morrhos")
		{
			this.healthBarOffset = 0.2f;
		}
		if (this.modelName == "HumanSwordsman")
		{
			this.healthBarOffset = -0.4f;
		}
		if (this.modelName == "Aleana")
		{
			this.healthBarOffset = 0.5f;
		}
		if (this.modelName == "Dragon")
		{
			this.projectileYOffset = 2f;
			this.healthBarOffset = -0.7f;
		}
		if (this.modelName == "Lahmia")
		{
			this.healthBarOffset = -0.3f;
		}
		if (this.modelName == "TowerFriendlyStone")
		{
			this.projectileYOffset = 2.2f;
		}
		if (this.modelName == "TowerFriendlyFire")
		{
			this.projectileYOffset = 2.2f;
		}
	}

	/// <summary>
	/// Applies only an upper bound through Mathf.Min. A resistance of 1.2 becomes 0.9, and a
	/// burnChance of 1.5 becomes 1. Negative values pass through unchanged.
	/// </summary>
	public void ApplyCaps()
	{
		this.elementalResistance = Mathf.Min(this.elementalResistance, this._resistanceCap);
		this.spiritualResistance = Mathf.Min(this.spiritualResistance, this._resistanceCap);
		this.physicalResistance = Mathf.Min(this.physicalResistance, this._resistanceCap);
		this.siegeResistance = Mathf.Min(this.siegeResistance, this._resistanceCap);
		this.burnChance = Mathf.Min(this.burnChance, this._effectChanceCap);
		this.dazeChance = Mathf.Min(this.dazeChance, this._effectChanceCap);
		this.critChance = Mathf.Min(this.critChance, this._effectChanceCap);
	}
}
