using UnityEngine;
using System.Collections.Generic;

public class MEMap : MonoBehaviour {
	//a path that passes this close to a third waypoint goes through it, so it is not a direct link
	float _wayPointPassRadius = 2f;
	
	//world scale: one world unit per tile, tile (x,y) centred at world (x,-y) (map y grows downwards);
	//units lie at z -1 to -2, lower rows nearer the camera (in front), ground markers at -0.5, projectiles at -6
	float _unitLayerZ = -1f;
	float _unitLayerZPerRow = 0.01f;
	
	MapDefinition definition;
	MEMapPath pathFinder;
	
	public List<WayPoint> startWayPoints;
	public List<WayPoint> allWayPoints;
	public List<List<Vector2>> mapPaths;
	
	/// <summary>
	/// Order matters: mapPaths must exist before distances are built. startWayPoints[0] and [1] are
	/// also the first two entries of allWayPoints.
	/// </summary>
	public void Build(MapDefinition mapDefinition) {
		definition = mapDefinition;
		pathFinder = new MEMapPath(definition);
		
		startWayPoints = definition.startWayPoints;
		allWayPoints = new List<WayPoint>();
		allWayPoints.AddRange(startWayPoints);
		allWayPoints.AddRange(definition.moveWayPoints);
		
		Build_MapPaths();
		Build_DistFromFactionStart(0);
		Build_DistFromFactionStart(1);
	}
	
	public MapDefinition GetDefinition() {
		return definition;
	}
	
	//paths between waypoints that no third waypoint lies on
	void Build_MapPaths() {
		mapPaths = new List<List<Vector2>>();
		for (int i=0; i<allWayPoints.Count; i++) {
			for (int j=0; j<allWayPoints.Count; j++) {
				// Both directions are searched, so a link is stored once each way. Paths the
				// finder returns as null are skipped.
				if (i == j) continue;
				var path = FindPath(allWayPoints[i].mapPosition, allWayPoints[j].mapPosition);
				if (path == null || PassesOtherWayPoint(path, i, j)) continue;
				mapPaths.Add(path);
			}
		}
	}
	
	/// <summary>
	/// True when any path point lies within _wayPointPassRadius of a waypoint other than the two
	/// ends.
	/// </summary>
	bool PassesOtherWayPoint(List<Vector2> path, int from, int to) {
		for (int k=0; k<allWayPoints.Count; k++) {
			if (k == from || k == to) continue;
			foreach (Vector2 p in path) {
				if ((p - allWayPoints[k].mapPosition).magnitude <= _wayPointPassRadius) return true;
			}
		}
		return false;
	}
	
	//length (path tile count, as UnitManager counts it) of the shortest way along mapPaths from the faction's start
	void Build_DistFromFactionStart(int faction) {
		foreach (WayPoint wp in allWayPoints) {
			wp.distFromFactionStart[faction] = float.MaxValue;
		}
		startWayPoints[faction].distFromFactionStart[faction] = 0f;
		
		// Relaxes every path until no distance shrinks. Waypoints not reachable from the start
		// keep float.MaxValue. Example: a 12-point path from the start gives 12, and a further
		// 9-point path gives 21.
		bool changed = true;
		while (changed) {
			changed = false;
			foreach (List<Vector2> path in mapPaths) {
				WayPoint s = allWayPoints[FindWPIndexByPos(path[0])];
				WayPoint e = allWayPoints[FindWPIndexByPos(path[path.Count-1])];
				if (s.distFromFactionStart[faction] == float.MaxValue) continue;
				// Cost is the number of path points, not PathRealLength.
				float dist = s.distFromFactionStart[faction] + path.Count;
				if (dist < e.distFromFactionStart[faction]) {
					e.distFromFactionStart[faction] = dist;
					changed = true;
				}
			}
		}
	}
	
	public List<Vector2> FindPath(Vector2 from, Vector2 to, float terrainCostFactor = 1f) {
		return pathFinder.Find(from, to, terrainCostFactor);
	}
	
	public float PathRealLength(List<Vector2> path) {
		float length = 0f;
		for (int i=1; i<path.Count; i++) {
			length += (path[i] - path[i-1]).magnitude;
		}
		return length;
	}
	
	/// <summary>
	/// Vector2 == compares within a tiny tolerance. Returns -1 when nothing matches.
	/// </summary>
	public int FindWPIndexByPos(Vector2 mapPosition) {
		for (int i=0; i<allWayPoints.Count; i++) {
			if (allWayPoints[i].mapPosition == mapPosition) return i;
		}
		return -1;
	}
	
	public int FindWPIndexByName(string name) {
		for (int i=0; i<allWayPoints.Count; i++) {
			if (allWayPoints[i].name == name) return i;
		}
		return -1;
	}
	
	public bool IsHiddenWayPoint(int index) {
		return allWayPoints[index].isHidden;
	}
	
	public Vector2 IDToPos(int id) {
		return definition.IDToPos(id);
	}
	
	public int PosToID(Vector2 pos) {
		return definition.PosToID(pos);
	}
	
	//a position belongs to the tile whose centre is nearest
	public bool IsAllowedAtPos(Vector2 mapPos) {
		// Mathf.Round sends halves to the even number. Range is checked on the rounded tile, so x
		// -0.4 becomes tile 0 and passes, while -0.6 fails.
		var tilePos = new Vector2(Mathf.Round(mapPos.x), Mathf.Round(mapPos.y));
		if (tilePos.x < 0 || tilePos.x >= definition.width) return false;
		if (tilePos.y < 0 || tilePos.y >= definition.height) return false;
		// Only the first layer decides passability.
		return definition.currentTerrainPassableTiles.Contains(definition.tiles[0][PosToID(tilePos)]);
	}
	
	/// <summary>
	/// Map y grows downward, so it is negated for world space. RealToMap undoes this and drops z.
	/// </summary>
	public Vector3 MapToReal(Vector2 mapPos, float z = 0f) {
		return new Vector3(mapPos.x, -mapPos.y, z);
	}
	
	public Vector2 RealToMap(Vector3 realPos) {
		return new Vector2(realPos.x, -realPos.y);
	}
	
	public void PlaceInUnitLayer(GameObject go, Vector2 mapPos, float yOffset = 0f) {
		// Example: row 10 gives z -1.1 and row 50 gives -1.5, so lower rows draw in front.
		var pos = MapToReal(mapPos, _unitLayerZ - mapPos.y * _unitLayerZPerRow);
		// Applied in world space after the flip, so a positive offset moves up on screen.
		pos.y += yOffset;
		go.transform.position = pos;
	}
}
