using System;
using UnityEngine;  


/// <summary>
/// Very basic bar for showing level upgrade progress on the right of the screen.
/// </summary>
public class LevelUpgradesHandler : MonoBehaviour 
{	
	// On the right of the screen.
	
	public UIFilledSprite armorBar;
	public UIFilledSprite spawnBar;
	public UIFilledSprite attackBar;

	public UILabel armorLevel;
	public UILabel spawnLevel;
	public UILabel attackLevel;
	
	public int faction;

	private MELevelUpgrades levelUpgrades;
	
	// Use this for initialization
	void Start () 
	{
		// The faction index must exist in LevelEngine.instance.factions.
		levelUpgrades = LevelEngine.instance.factions[faction].levelUpgrades;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Values are read again every frame, so the bars follow upgrades without any event wiring.
		UpdateArmor();
		UpdateAttack();
	}
		
	private void UpdateArmor()
	{
		armorLevel.text = levelUpgrades.GetArmor().level.ToString();
		armorBar.fillAmount = levelUpgrades.GetArmor().Progress();
	}
		
	private void UpdateAttack()
	{
		attackLevel.text = levelUpgrades.GetAttack().level.ToString();
		attackBar.fillAmount = levelUpgrades.GetAttack().Progress();
	}
}
