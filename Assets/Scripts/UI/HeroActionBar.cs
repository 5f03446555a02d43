using UnityEngine;


/// <summary>
/// This is for the Hero abilities that are in the lower left corner.
/// The Hero has a capacity for how many abilities at the start of the level.
/// We've been spreading out the abilities so that future levels can have more or less of them.
/// Plus - over time, the unlockables may come over to the right pane, et al... Want them to have some
/// visual separation.
/// </summary>
public class HeroActionBar : MonoBehaviour 
{
	public HeroAbilityHandler abilityPrefab;
	// Use this for initialization
	void Start ()
	{
		// Get the hero
		MEHero hero = LevelEngine.instance.GetHero(0);
		foreach (var ability in hero.abilities)
		{
			AddAbility(ability);
		}
		
	}


	/// <summary>
	/// Add an Ability to our action bar.
	/// </summary>
	/// <param name="ability">Ability.</param>
	private void AddAbility(MEHeroAbility ability)
	{
		// Instantiate in case we want to play with the model being shared
		HeroAbilityHandler newAbility = Instantiate(abilityPrefab) as HeroAbilityHandler;
		// Parents the instance under this bar before it is positioned, so localPosition is
		// relative to the bar.
		newAbility.gameObject.AttachAndNormalize(gameObject);
		// Slot position comes from ability.id, not from list order. Id 0 sits at 0 and id 2 at
		// -190, so ids decide the gaps and overlaps.
		newAbility.gameObject.transform.localPosition = new Vector3(0,-95 * ability.id, 0);
		newAbility.Init(ability);
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
