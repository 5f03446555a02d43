/// <summary>
/// Holds the level's points of interest, built once from the map definition, and advances them
/// through Update. The order is fixed: recount the units inside each POI's radius at most every 0.2
/// s, apply conquest over the elapsed time, tick each POI, then re-sum the player's supply bonus at
/// most every 0.2 s. It also tracks a single selected POI.
/// </summary>
public class POIManager
{
	public LevelEngine levelEngine;
	public System.Collections.Generic.List<MEPOI> poiList;
	private float supplyBonus;

	public MEPOI selectedPOI;
	private float lastUpdateTime = float.MinValue;
	private float lastSupplyRecalc = float.MinValue;
	private float _supplyRecalcInterval = 0.2f;
	private float lastUnitCounted = float.MinValue;
	private float _unitCountInterval = 0.2f;

	public POIManager(LevelEngine levelEngine)
	{
		this.levelEngine = levelEngine;
		poiList = new System.Collections.Generic.List<MEPOI>();
		
		foreach (POIDefinition def in levelEngine.map.GetDefinition().pointsOfInterest) {
			MEPOI poi = new MEPOI(this, def.name, def.mapPosition);
			poiList.Add(poi);
		}
	}

	public void Update()
	{
		UpdateConquest();
		UpdatePOIs();
		UpdateSupplyBonus();
	}

	private void UpdateSupplyBonus()
	{
		// Between recalculations, GetSupplyBonus returns the last sum.
		if(UnityEngine.Time.time - lastSupplyRecalc > _supplyRecalcInterval) {
			lastSupplyRecalc = UnityEngine.Time.time;
			supplyBonus = 0;
			foreach(MEPOI poi in poiList) {
				supplyBonus += poi.GetPlayerSupplyBonus();
			}
		}
	}

	public float GetSupplyBonus()
	{
		return supplyBonus;
	}

	private void UpdatePOIs()
	{
		foreach(MEPOI poi in poiList) {
			poi.UpdateTick();
		}
	}

	private void UpdateConquest()
	{
		if(UnityEngine.Time.time - lastUnitCounted > _unitCountInterval) {
			foreach(MEPOI poi in poiList) {
				UpdateConquestingUnitsCount(poi);
			}
			lastUnitCounted = UnityEngine.Time.time;
		}
					
		// The first call only records the time, so elapsed time is never measured from
		// float.MinValue.
		if(lastUpdateTime == float.MinValue) {
			lastUpdateTime = UnityEngine.Time.time;
			return;
		} else
		foreach(MEPOI poi in poiList) {
			UpdateConquest(poi, UnityEngine.Time.time-lastUpdateTime);
		}
		lastUpdateTime = UnityEngine.Time.time;
	}
	
	private void UpdateConquest(MEPOI poi, float deltaTime)
	{
		if(poi.conquestingUnitsCount > 0) {
			poi.ApplyConquest(poi.conquestingFaction, poi.conquestingUnitsCount, deltaTime);
			poi.UpdateFlag();
		}
	}
	
	/// <summary>
	/// Units within controlRadius are counted, using a controlRadius+1 cutoff query as a prefilter.
	/// Three faction 1 units give count 3 for faction 1. Any second faction sets count 0 but keeps
	/// the first faction, and no units give count 0 with faction -1.
	/// </summary>
	private void UpdateConquestingUnitsCount(MEPOI poi)
	{
		int faction = -1;
		float result = 0;
		
		UnitManager unitManager = levelEngine.GetUnitManager();
		foreach(MEUnit unit in unitManager.GetUnitsInCutoffRadius(poi.GetPOICenter(), poi.controlRadius+1)) {
			if( (unit.mapPosition - poi.GetPOICenter()).magnitude <= poi.controlRadius ) {
				if(faction == -1) {
					faction = unit.faction;
				}
				if(faction != unit.faction) {
					result = 0;
					break;
				} else {
					result ++;
				}
			}
		}
		poi.conquestingUnitsCount = result;
		poi.conquestingFaction = faction;
	}
	
	public MEPOI FindPOIBySpriteObject(UnityEngine.GameObject obj)
	{
		foreach(MEPOI poi in poiList) {
			if(poi.poiSprite.gameObject == obj) {
				return poi;
			}
		}
		return null;
	}

	public void SelectPOI(MEPOI poi)
	{
		DeselectAll();
		poi.SetSelected(true);
		selectedPOI = poi;
	}

	public void DeselectAll()
	{
		if(selectedPOI != null) {
			selectedPOI.SetSelected(false);
			selectedPOI = null;
		}
	}
}
