using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UnitInfo : MonoBehaviour 
{
	public UILabel unitName;
	public UILabel unitDescription;
	
	public UnitStatList statList;
	
	List<string> defaultStats = new List<string>(){
		"maxHealth",
		"armor",
		"attackDamage"
	};
	
	public Action OnCloseButtonClicked;
	
	// Use this for initialization
	void Start () {
		
	}
	
	public UnitUIModel unitUIModel;
	
	public void ShowUnit(MEUnitStats unitStats){

        // Reparents under the camera of the first UIRoot. At least one UIRoot with a child camera
        // must exist.
        transform.parent = UIRoot.list[0].GetComponentInChildren<Camera>().transform;
		
		// set container scale
		transform.localScale = new Vector3(1f, 1f, 1f);
		
		// set container position
		transform.localPosition = new Vector3(0f, 0f, -100f);
		
		// instantiate the model from prefab
		unitUIModel.SetModel(unitStats.modelName);
		
		// scale according to unitstat scaling
		unitUIModel.gameObject.transform.localScale = new Vector3(80f*unitStats.modelScale, 80f*unitStats.modelScale, 1f);
		
		unitName.text = unitStats.displayName;		
		// Combine default stats with the unit specific, upgradeable stats
		List<string> allStats = new List<string>(defaultStats);
		// Default stats come first. Duplicates with upgradeStats are not removed.
		allStats.AddRange(unitStats.upgradeStats.ParseSimpleList());
		
		statList.ShowStats(unitStats, allStats);
		
		unitDescription.text = unitStats.shortDescription;
	}
	
	void OnIconButtonClicked(IconButton ib){
		// Destroy takes effect at the end of the frame, so the callback below still runs.
		Destroy(gameObject);
		
		if (OnCloseButtonClicked != null){
			OnCloseButtonClicked();
		}
	}
}
