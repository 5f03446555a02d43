using UnityEngine;

public class EnemyUnitInfoGrid : MonoBehaviour {
	public EnemyUnitInfoNotif enemyUnitInfoNotifPrefab;
	private UIGrid myGrid;
	
	void Start () {
		
	}
	
	public void AddNotif(MEUnit unit) {
		// 0. Get grid
		myGrid = gameObject.GetComponent<UIGrid>();
		
		// 1. Instantiate bloc of menu
		EnemyUnitInfoNotif euin = Instantiate(enemyUnitInfoNotifPrefab) as EnemyUnitInfoNotif;
		
		// 2. Attach to parent with normalized scale
		euin.gameObject.AttachAndNormalize(gameObject);
		
		// The unit is set after parenting, before the grid lays out.
		euin.SetUnit(unit);
		// finally reposition the grid
		myGrid.repositionNow = true;
	}
}
