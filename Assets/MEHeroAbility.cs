/*
 * Hero ability carrying an id, the name that UseAbility dispatches on, its target kind, the chosen
 * target and its range.
 */
using UnityEngine;

public class MEHeroAbility : MEAbility
{
	public string name;
	public int id;
	public AbilityTarget abilityTarget;
	public MEUnit targettedUnit;
	public Vector2 targettedMap;
	public float range;

	public MEHeroAbility(int id,string name,float cd,AbilityTarget abilityTarget) : base(cd)
	{
		this.id = id;
		this.name = name;
		this.abilityTarget = abilityTarget;
	}
}
