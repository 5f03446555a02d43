/*
 * Turns EasyTouch gestures and the mouse wheel into camera scrolling and zoom, unit selection,
 * move and attack orders, rally points and point-of-interest actions for the battle screen.
 * Handlers subscribe in OnEnable and unsubscribe in OnDisable, and Start fetches the unit and POI
 * managers from LevelEngine. A tap walks a fixed priority chain: control-key rally, pending map
 * callback, unit, POI, treasure chest, then a move order for the current selection. Other scripts
 * can claim the next map or unit click through static callbacks that all instances share. Screen
 * positions become map positions through the camera and the level map's RealToMap.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class GamePlayUI : MonoBehaviour {
	public CameraControl gameCamera;
	public POIUpgradeHandler upgradePrefab;
	private UnitManager unitManager;
	private POIManager poiManager;
	
	/// <summary>
	/// A callback is called with cancel=true when another callback replaces it; on a normal call,
	/// returning true clears it and false keeps it for the next click.
	/// </summary>
	public delegate bool MapClickCallback(bool cancel, Vector2 mapPosition);
	public delegate bool UnitClickCallback(bool cancel, MEUnit unit);
	
	private static MapClickCallback mapClickCallback = null;
	private static UnitClickCallback unitClickCallback = null;
	
	private float pinchLength = 0;
	
	/// <summary>
	/// Any pending callback of either kind is cancelled before the new pair is stored, and one
	/// argument is always null, so setting a map callback also drops a pending unit callback and
	/// the other way round.
	/// </summary>
	private static void SetCallbacks(MapClickCallback map, UnitClickCallback unit)
	{
		if(mapClickCallback != null) mapClickCallback(true, Vector2.zero);
		if(unitClickCallback != null) unitClickCallback(true, null);
		
		mapClickCallback = map;
		unitClickCallback = unit;
	}

	public static void SetMapClickCallback(MapClickCallback callback)
	{
		SetCallbacks(callback, null);
	}
	/// <summary>
	/// Clears only when the given delegate equals the stored one, so a caller cannot remove a
	/// callback set elsewhere; no cancel call is made here.
	/// </summary>
	public static void RemoveMapClickCallback(MapClickCallback callback)
	{
		if(mapClickCallback == callback) {
			mapClickCallback = null;
		}
	}
	
	public static void SetUnitClickCallback(UnitClickCallback callback)
	{
		SetCallbacks(null, callback);
	}
	public static void RemoveUnitClickCallback(UnitClickCallback callback)
	{
		if(unitClickCallback == callback) {
			unitClickCallback = null;
		}
	}
	
	private float _zoomFactor = 1;
	/// <summary>
	/// Multiplies the finger's total travel when scrolling, so a 40 pixel swipe asks for a 60 unit
	/// camera offset.
	/// </summary>
	private float _scrollFactor = 1.5f;
	/// <summary>
	/// Starting at float.MinValue makes RecentTap2Fingers return false until a two-finger tap has
	/// happened.
	/// </summary>
	private float lastTap2Fingers = float.MinValue;
	private Vector2 swipeStartPosition = Vector2.zero;
	private Vector3 swipeStartCameraPosition = Vector3.zero;
	private bool validScrollInProgress = false;
	
	void Start () {
		unitManager = LevelEngine.instance.GetUnitManager();
		poiManager = LevelEngine.instance.GetPOIManager();
		// Static fields persist across scene loads, so callbacks left from an earlier level are
		// dropped here without a cancel call.
		mapClickCallback = null;
		unitClickCallback = null;
	}

	void OnEnable () {
		EasyTouch.On_Swipe += OnSwipe;
		EasyTouch.On_SwipeStart += OnSwipeStart;
		EasyTouch.On_SwipeEnd += OnSwipeEnd;
		EasyTouch.On_PinchIn += OnPinchIn;
		EasyTouch.On_PinchOut += OnPinchOut;
		EasyTouchExt.On_TapOrDoubleTap += OnTapOrDoubleTap;
		EasyTouch.On_LongTapStart += OnLongTap;
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchDown += OnTouchDown;
	}

	void OnDisable () {
		EasyTouch.On_Swipe -= OnSwipe;
		EasyTouch.On_SwipeStart -= OnSwipeStart;
		EasyTouch.On_SwipeEnd -= OnSwipeEnd;
		EasyTouch.On_PinchIn -= OnPinchIn;
		EasyTouch.On_PinchOut -= OnPinchOut;
		EasyTouchExt.On_TapOrDoubleTap -= OnTapOrDoubleTap;
		EasyTouch.On_LongTapStart -= OnLongTap;
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchDown -= OnTouchDown;
	}
	
	private void Tap2FingersStart(Gesture gest)
	{
		pinchLength = 0;
	}
	
	private void Tap2Fingers(Gesture gest)
	{
		// pinchLength sums pinch deltas since the two-finger touch began; more than 35 of travel
		// means the fingers moved, so no rally is set.
		if(pinchLength > 35) return; // this is an attempt to distinguish fake 2 finger taps
		
		SetRallyAtGesturePosition(gest.position);
		
		lastTap2Fingers = Time.time;
	}
	
	private void SetRallyAtGesturePosition(Vector2 pos)
	{
		// ScreenToWorldPoint returns a Vector3, and assigning it to a Vector2 drops z.
		Vector2 gestWorldPos = gameCamera.camera.ScreenToWorldPoint(pos);
		Vector2 gestMapPos = LevelEngine.instance.map.RealToMap(gestWorldPos);
		// The flag and the sound follow only when SetPlayerRallyPath accepts the map position.
		if(unitManager.SetPlayerRallyPath(gestMapPos)) {
			unitManager.UpdateRallyFlag();
			SoundPlayer.instance.PlaySound("Battle", "SetRally");
		}
	}
	
	private bool RecentTap2Fingers()
	{
		// A 0.3 second window: after a tap at 10.0, a check at 10.25 gives true and a check at
		// 10.4 gives false.
		if(Time.time - lastTap2Fingers > 0.3f) {
			return false;
		} else return true;
	}
	
	private void OnTouchStart(Gesture gest)
	{
		if(gest.pickObject != LevelEngine.instance.shiftGameObject) return;
		DeselectUnits();		
	}
	
	private void OnTouchDown(Gesture gest)
	{
		// While the shift state is on, every touch-down frame adds the player's non-tower unit
		// under the finger, so dragging across units adds each of them.
		if(LevelEngine.ShiftState()) {  // toggle units with shift
			MEUnit unit = RayCastUnit(gest.position);
			if(unit != null && unit.faction == 0 && unit.stats.unitClass != MEUnitClass.Tower) { unitManager.AddUnitToSelection(unit); }
		}
	}
	
	private void OnSwipeStart(Gesture gest)
	{
		// Multi-finger swipes leave validScrollInProgress unchanged, so OnSwipe does not scroll
		// for them.
		if(gest.touchCount > 1) return;

		swipeStartPosition = gest.position;
		swipeStartCameraPosition = gameCamera.GetCameraPosition();
		validScrollInProgress = true;
	}
	
	private void OnSwipeEnd(Gesture gest)
	{
		validScrollInProgress = false;
	}
	
	private void OnSwipe(Gesture gest)
	{
		if(gest.touchCount > 1) return;
		if(LevelEngine.ShiftState()) return;// issue, when using shift+swipe to move camera, there's jumping because the delta gets fucked up

		if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
			gameCamera.ZoomCamera(-gest.deltaPosition.x);
		} else if(validScrollInProgress) {
			// The position is rebuilt from the camera and finger positions saved at swipe start,
			// not from per-frame deltas. With a start at (100,100) and the finger now at
			// (140,100), the offset is (-60,0) from the saved camera position.
			gameCamera.SetRelativeCameraPos(swipeStartCameraPosition, -(gest.position - swipeStartPosition)*_scrollFactor);
		}
	}
	
	private void OnPinchIn(Gesture gest)
	{
		if(LevelEngine.ShiftState()) return;
		
		gameCamera.ZoomCamera(-gest.deltaPinch * _zoomFactor);
		// Both pinch directions add deltaPinch, so pinchLength measures total pinch movement for
		// Tap2Fingers.
		pinchLength += gest.deltaPinch;
	}
	
	private void OnPinchOut(Gesture gest)
	{
		if(LevelEngine.ShiftState()) return;
		
		gameCamera.ZoomCamera(gest.deltaPinch * _zoomFactor);
		pinchLength += gest.deltaPinch;
	}
	
	private void CheckShiftDeselect(Gesture gest)
	{
		if(gest.pickObject != LevelEngine.instance.shiftGameObject) return;
		DeselectUnits();
	}
	
	/// <summary>
	/// Each branch that handles the tap resets the extension's double-tap tracking before
	/// returning.
	/// </summary>
	private void OnTapOrDoubleTap(Gesture gest, bool isDouble)
	{
		if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
			SetRallyAtGesturePosition(gest.position);
			EasyTouchExt.ResetSmartDoubleTap();
			return;
		}
		
		
		// Taps on picked objects are left to those objects' own handlers, such as CloseButton and
		// EnemyUnitInfoNotif.
		if(gest.pickObject != null) return;
		if(gest.touchCount > 1) return;
		// A pending map callback takes the tap before any unit hit test.
		if(mapClickCallback != null) {
			RaiseMapClickCallback(gest.position);
			EasyTouchExt.ResetSmartDoubleTap(); 
			return;
		}
		
		MEUnit unit = RayCastUnit(gest.position);
		// cast also nonplayertowers
		if(unit != null && unit.faction == 0 && unit.stats.unitClass == MEUnitClass.Tower && unitClickCallback == null) {
			unit = RayCastNonPlayerTower(gest.position); // this call here is imperfection because the result could be null, meaning a player tower, which we would like to avoid
		}
		bool shiftState = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		// A shift tap on empty ground is consumed with no move order.
		if(unit != null || shiftState) {
			if(unit != null) {
				ClickedOnUnit(unit, shiftState);
			}
			EasyTouchExt.ResetSmartDoubleTap(); 
			return;
		}
		
		MEPOI poi = RayCastPOI(gest.position);
		if(poi != null) {
			POIClicked(poi);
			EasyTouchExt.ResetSmartDoubleTap(); 
			return;
		}
		
		// open chest at tap
		TreasureChest chest = null;
		chest = RayCastTreasureChest(gest.position);
		if(chest != null) {
			LevelEngine.instance.Event_OpenChest(chest);
			EasyTouchExt.ResetSmartDoubleTap(); 
			return;
		}
		
		ClickedMoveOrder(gest.position, false);
		EasyTouchExt.ResetSmartDoubleTap(); 
	}
	
	public void POIChoose(MEPOI poi, bool closable = false)
	{
		// Each call creates a new upgrade panel and hands it to the info pane before it gets its
		// POI.
		POIUpgradeHandler puh = Instantiate(upgradePrefab) as POIUpgradeHandler;
		LevelEngine.instance.infoPane.SetContent(puh.gameObject, true, true, true, closable);
		puh.SetPOI(poi);
	}
	
	public void POIClicked(MEPOI poi)
	{
		// Player-owned camps open the upgrade panel, other player-owned POIs ignore the tap, and
		// POIs the player does not own send the selection toward them.
		if(poi.isOwnedByPlayer() && poi.type == "camp") {
			POIChoose(poi, false);
		} else
		if(!poi.isOwnedByPlayer()) {
			MoveToPOI(poi);
		}
	}
	
	/// <summary>
	/// Tries every cell in a square of side 2*deltaSearch+1 around target and scores each reachable
	/// one by real path length plus twice its distance from target, so near cells beat slightly
	/// shorter paths. With deltaSearch 1 there are 9 cells, and an offset of (1,1) adds about 2.83.
	/// result changes only on an improvement, and false means no cell was reachable.
	/// </summary>
	public bool FindClosestPassableTarget(Vector2 from, Vector2 target, int deltaSearch, ref Vector2 result)
	{
		float length = float.MaxValue;
		for(float i=-deltaSearch; i<=deltaSearch; i++)
			for(float j=-deltaSearch; j<=deltaSearch; j++)
		{
			Vector2 newTarget = new Vector2(target.x +i, target.y +j);
			
			System.Collections.Generic.List<Vector2> path = unitManager.map.FindPath(from, newTarget, 0);
			if(path != null) {
				float newLength = unitManager.map.PathRealLength(path) + (target-newTarget).magnitude*2;
				if(newLength < length) {
					length = newLength;
					result = newTarget;
				}
			}
		}
		
		if(length < float.MaxValue) {
			return true;
		} else return false;
	}
	
	public void MoveToPOI(MEPOI poi)
	{
		if(unitManager.GetSelectedUnits().Count < 1) return;
		
		Vector2 selectPos = unitManager.GetSelectedUnits()[0].mapPosition;
		// The ID round trip snaps the POI position to its map cell.
		int id = unitManager.map.PosToID(poi.mapPosition);
		Vector2 target = unitManager.map.IDToPos(id);
		Vector2 result = Vector2.zero;
		bool hasResult = false;

		// The radius widens from 1 to 3 and stops at the first one with any reachable cell; radius
		// 3 costs 49 FindPath calls. Paths are measured from the first selected unit only.
		for(int i=1; i<=3; i++)
		{
			if(FindClosestPassableTarget(selectPos, target, i, ref result)) {
				hasResult = true;
				break;
			}
		}
		if(hasResult) unitManager.MoveSelectedUnitsTo(result, false);
	}
	
	public static void ShowPOIInfo(MEPOI poi)
	{
		string text = poi.GetDisplayName();
		if(poi.isOwnedByPlayer()) text += ", you control it!";
		else text += ", not controlled by you!";
		string descr = poi.GetDescription();
		
		InfoPane.ShowText(text+"\n"+descr, 3);
	}
	
	private MEPOI RayCastPOI(Vector2 screenPos)
	{
		Ray ray = gameCamera.camera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		Physics.Raycast(ray.origin, ray.direction*100, out hit);
		// On a miss, hit keeps its default value and its transform is null.
		if(hit.transform != null) {
			return poiManager.FindPOIBySpriteObject(hit.transform.gameObject);
		}
		return null;
	}
	
	private TreasureChest RayCastTreasureChest(Vector2 screenPos)
	{
		Ray ray = gameCamera.camera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		Physics.Raycast(ray.origin, ray.direction*100, out hit);
		if(hit.transform != null) {
			return hit.transform.gameObject.GetComponent<TreasureChest>();
		}
		return null;
	}
	
	private void UpdateInfoPane()
	{
		int selectedCount = unitManager.GetSelectedUnits().Count;
		// An empty selection hides the pane; a home tower as first selected unit shows the rally
		// hint.
		if(selectedCount == 0) {
			LevelEngine.instance.infoPane.HidePane();
		} else {
			MEUnit unit = unitManager.GetSelectedUnits().First();
			if(unit.baseStats.unitType == "HomeTowerFriendly") {
				InfoPane.ShowText("Tap the map to set rally point!\n"+
					"You can set rally anytime with long tap!"
					, 3);
			}
		}
	}
	
	private void DeselectUnits()
	{
		unitManager.DeselectAll(true);
	}
	
	private void RaiseMapClickCallback(Vector2 screenPos)
	{
		Vector2 worldPos = gameCamera.camera.ScreenToWorldPoint(screenPos);
		Vector2 mapPos = LevelEngine.instance.map.RealToMap(worldPos);
		// The map callback is cleared only when it returns true.
		if(mapClickCallback(false, mapPos)) {
			mapClickCallback = null;
		}
	}
	
	private void RaiseUnitClickCallback(MEUnit unit)
	{
		if(unitClickCallback(false, unit)) {
			unitClickCallback = null;
		}
	}
	
	private void OnLongTap(Gesture gest)
	{
		if(gest.pickObject != null) return;
		
		MEUnit unit = RayCastUnit(gest.position);
		// A long tap selects only the player's non-tower unit under the finger; otherwise it
		// forces a move for an existing selection, or else sets the rally point.
		if(unit != null && unit.faction == 0 && unit.stats.unitClass != MEUnitClass.Tower) { 
			unitManager.SelectSingleUnit(unit); 
		} else if(unitManager.GetSelectedUnits().Count > 0) {
			ClickedMoveOrder(gest.position, true);	// On long tap with selected units issue move order outside of the cuttoff range
		} else {
			SetRallyAtGesturePosition(gest.position);
		}
	}
	
	private MEUnit RayCastUnit(Vector2 screenPos)
	{
		Ray ray = gameCamera.camera.ScreenPointToRay(screenPos);
		RaycastHit hit = new RaycastHit();
		// Only the nearest hit is checked, so a unit behind another collider is not found.
		Physics.Raycast(ray.origin, ray.direction*100, out hit);
		if(hit.transform != null) {
			return unitManager.FindUnitBySpriteObject(hit.transform.gameObject);
		}
		return null;
	}
	
	private MEUnit RayCastNonPlayerTower(Vector2 screenPos)
	{
		Ray ray = gameCamera.camera.ScreenPointToRay(screenPos);
		RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction*100);
		// Returns the first hit, in array order, that is not one of the player's towers.
		foreach(RaycastHit hit in hits) {
			if(hit.transform != null) {
				MEUnit unit = unitManager.FindUnitBySpriteObject(hit.transform.gameObject);
				if(unit != null) {
					if(unit.faction != 0 || unit.stats.unitClass != MEUnitClass.Tower) {
						return unit;
					}
				}
			}
		}
		
		return null;
	}	
	
	
	private void ClickedOnUnit(MEUnit unit, bool toggle)
	{
		// A pending unit callback takes precedence. The player's towers are never selected by a
		// tap, and units of other factions become the target of the selected units.
		if(unitClickCallback != null) {
			RaiseUnitClickCallback(unit);
			return;
		}
		
		if(unit.faction == 0) {
			if(unit.stats.unitClass != MEUnitClass.Tower) {
				if(toggle) {
					unitManager.ToggleUnitSelection(unit);
				} else {
					unitManager.DeselectAll(false);
					unitManager.HandleSelection(unit);
				}
			}
		} else {
			ClickedTargetOrder(unit);
		}
	}
	
	private void ClickedTargetOrder(MEUnit unit)
	{
		unitManager.OrderSelectedUnitsTarget(unit);
	}
	
	private void ClickedMoveOrder(Vector2 screenPos, bool force)
	{
		if(unitManager.GetSelectedUnits().Count == 0) return; // allow for deselection by neargo touch
		
		// derive track point
		Vector2 worldPos = gameCamera.camera.ScreenToWorldPoint(screenPos);
		Vector2 mapPos = LevelEngine.instance.map.RealToMap(worldPos);
		// Movement is forced when the selected units are chasing or fighting and
		// IsLogicalForceMove agrees, or when the shift state is on.
		if(unitManager.AreChasingOrFighting(unitManager.GetSelectedUnits()) && unitManager.IsLogicalForceMove(unitManager.GetSelectedUnits(), mapPos)) {
			force = true;
		}
		
		if(LevelEngine.ShiftState()) {
			force = true;
		}
		
		if(!force) {
			unitManager.MoveSelectedUnitsTo(mapPos, force);
		} else {
			unitManager.MoveSelectedUnitsTo(mapPos, force);
		}
	}
	
	private void Update() {
		float delta = Input.GetAxis("Mouse ScrollWheel");
		if(delta != 0) {
			// One wheel step of 0.1 asks for a zoom of 3.
			gameCamera.ZoomCamera(delta * 30);
		}		
	}
	
	IEnumerator DelayedDeselect() {
		// WaitForSeconds runs on scaled time, so the delay stretches or stops with Time.timeScale.
		yield return new WaitForSeconds(0.4f);
		DeselectUnits();
	}
}
