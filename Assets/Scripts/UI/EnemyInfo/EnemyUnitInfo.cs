/*
 * Modal unit description panel. Start parents it under the UICamera object and pauses the game
 * with timeScale 0, and the close button's message restores timeScale 1 and destroys the panel.
 */
using UnityEngine;

public class EnemyUnitInfo : MonoBehaviour {
	public UnitUIModel unitModel;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel attribLabel;
	
	private static float _minY = 100; // minimum displayed model height
	private static float _maxY = 200; // maximum displayed model height
	
	void Start () {
		// 1. Attach to the Camera of type UICamera
		UICamera parent = FindObjectOfType(typeof(UICamera)) as UICamera; 
		gameObject.AttachAndNormalize(parent.gameObject);
		
		// 2. Stop game
		Time.timeScale = 0;
		
		// 3. Reposition
		gameObject.transform.localPosition = new Vector3(0,0,-50);
	}
	
	public void ShowUnit(MEUnit unit) {
		// A null unit leaves the labels and model unchanged.
		if(unit != null) {
			nameLabel.text = unit.baseStats.displayName;
			descriptionLabel.text = unit.baseStats.shortDescription;
			attribLabel.text = unit.baseStats.attributeList;
			unitModel.SetModel(unit.stats.modelName);
			
			ResizeUnit(unit);
		}
	}
	
	private void ResizeUnit(MEUnit unit) {
		float unitHeight = unitModel.GetSpriteBounds().size.y;
		
		Debug.Log(string.Format("Bounds: {0:0.00}, ModelScale: {1:0.00}", unitHeight, unit.stats.modelScale));
		// The target height is sprite height × 50 × modelScale, clamped to 100–200, and the scale
		// is target divided by sprite height. A height of 2 at scale 1 gives 100 and a zoom of 50;
		// a height of 5 gives 250, clamped to 200, and a zoom of 40.
		float ideal = unitHeight * 50 * unit.stats.modelScale;
		ideal = Mathf.Min(_maxY, ideal);
		ideal = Mathf.Max(_minY, ideal);
		float zoom = ideal / unitHeight;
		unitModel.gameObject.transform.localScale = new Vector3(zoom, zoom, 1);
	}
	
	private void OnCloseButtonClicked(GameObject obj) {
		Time.timeScale = 1;
		Destroy(gameObject);
	}	
}
