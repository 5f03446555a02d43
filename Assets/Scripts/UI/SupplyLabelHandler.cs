using UnityEngine;

/// <summary>
/// Handle the "223/300" Supply label that is in the bottom of thegame plays screen.
/// </summary>
public class SupplyLabelHandler : MonoBehaviour
{
	private UILabel label;
	private PlayerSpawnerResource spawner;
	
	void Start()
	{
		label = GetComponent<UILabel>();
		// Always reads faction 0. A UILabel must sit on this object.
		spawner = LevelEngine.instance.factions[0].playerSpawner;
	}
	
	void Update()
	{
		// For example, 223 current and 300 max gives "223/300". The text is rebuilt every frame.
		label.text = string.Format("{0}/{1}", spawner.GetCurrentSupply(), spawner.GetMaxSupply());
	}
}
