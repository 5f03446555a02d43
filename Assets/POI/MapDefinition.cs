/*
 * Holds one loaded map: its grid size, its tile layers and its waypoints, points of interest and
 * units. Tile ids are row-major indices, converted to and from tile positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapDefinition {
	//gids of the walkable ground tiles of each terrain tileset (first layer)
	public Dictionary<string, int[]> terrainTilesetPassableTiles = new Dictionary<string, int[]>() {
		{ "Wilderness_Terrain", new int[] { 1, 2, 3, 4, 5, 6, 7, 8 } },
		{ "Snow_Terrain", new int[] { 1, 2, 3, 4, 5, 6, 7, 8 } },
		{ "GrassDirt2_Terrain", new int[] { 1, 2, 3, 4, 5, 6, 7, 8 } },
		{ "Swamp_Terrain", new int[] { 1, 2, 3, 4, 5, 6, 7, 8 } },
	};
	/// <summary>
	/// MEMap.IsAllowedAtPos checks the first layer's gid at a tile against this set.
	/// </summary>
	public HashSet<int> currentTerrainPassableTiles;
	
	public int width;
	public int height;
	public int tileWidth;
	public int tileHeight;
	public int tileSpacing;
	public int tileMargin;
	
	/// <summary>
	/// One gid list per layer, indexed by the row-major tile id from PosToID.
	/// </summary>
	public List<List<int>> tiles;
	public List<string> layerTilesets;
	
	public List<WayPoint> startWayPoints;
	public List<WayPoint> moveWayPoints;
	public List<POIDefinition> pointsOfInterest;
	public Vector2 defaultPlayerRallyPoint;
	public List<MapUnitDefinition> mapUnits;
	
	/// <summary>
	/// Row-major: with width 20, id 45 gives (45 % 20, 45 / 20) = (5, 2).
	/// </summary>
	public Vector2 IDToPos(int id) {
		return new Vector2(id % width, id / width);
	}
	
	//a position belongs to the tile whose centre is nearest
	public int PosToID(Vector2 pos) {
		// Example with width 20: (5.4, 1.6) rounds to tile (5, 2), giving 2 × 20 + 5 = 45.
		return (int)Mathf.Round(pos.y) * width + (int)Mathf.Round(pos.x);
	}
}

public class MapUnitDefinition {
	public Vector2 mapPosition;
	public int faction;
	public string name;
	public float objectiveScore;
	public Dictionary<string,string> WPOrders;
	public float level;
	public float hcLevel;
}

public class POIDefinition {
	public string name;
	public Vector2 mapPosition;
}

public class WayPoint {
	public string name;
	public Vector2 mapPosition;
	public bool isHidden;
	/// <summary>
	/// Index 0 is the player faction and index 1 the enemy; MEMap fills both slots when it builds.
	/// </summary>
	public float[] distFromFactionStart = new float[2];
}
