/*
 * A notification entry that plays a sound on Start. Tapping it opens an EnemyUnitInfo panel for
 * the unit passed to SetUnit, plays a click sound and destroys itself. Without SetUnit, the panel
 * shows nothing.
 */
using UnityEngine;

public class EnemyUnitInfoNotif : MonoBehaviour {
	private MEUnit unitToShow = null;
	public EnemyUnitInfo enemyUnitInfoPrefab;
	
	void Start () {
		SoundPlayer.instance.PlaySound("Battle", "EnemyUnitInfo");
	}
	
	void OnEnable () {
		EasyTouchExt.On_TapOrDoubleTap += OnSimpleTap;
	}
	
	void OnDisable () {
		EasyTouchExt.On_TapOrDoubleTap -= OnSimpleTap;
	}
	
	void OnSimpleTap (Gesture gest, bool isDouble) {
		if (gest.pickObject != gameObject) {
			return;
		}
		
		// 1. Show unit info
		EnemyUnitInfo euin = Instantiate(enemyUnitInfoPrefab) as EnemyUnitInfo;
		euin.ShowUnit(unitToShow);
		
		// 2. Play sound
		SoundPlayer.instance.PlaySound("Battle", "EnemyInfoClicked");
		
		// 3. Set destroy
		Destroy(gameObject);
	}
	
	public void SetUnit(MEUnit unit) {
		unitToShow = unit;
	}
}
