/*
 * Finds a lowest-cost path across the map grid with A*, where a tile is walkable when its layer-0
 * value is in the map's passable list. The constructor builds the passable lookup first. It then
 * precomputes each tile's up to eight neighbour moves, each with a base step cost and an extra
 * cost that grows with the number of blocked tiles around the target. Find resets search state,
 * seeds the heap with the start tile, and expands the lowest estimate until the end tile comes out
 * or the heap empties. It then follows arrivedFrom links back to build the path. The tile array
 * and heap are reused across calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MEMapPath
{	
	/// <summary>
	/// Straight steps cost 1 and diagonals √2, so step costs match the Euclidean distance used as
	/// the estimate.
	/// </summary>
	private const float _movecost = 1.0f;
	private const float _diagcost = 1.4142135f;
	
	/// <summary>
	/// Added once per blocked orthogonal neighbour; the diagonal figure below is added per blocked
	/// diagonal neighbour. One blocked side plus one blocked corner adds 0.4 + 0.8944272 ≈ 1.294
	/// before scaling.
	/// </summary>
	private const float _extraCost = 0.4f;
	private const float _extraCostDiag = 0.8944272f;
	
	private MapDefinition map;
	
	private Vector2 start;
	private Vector2 end;
	
	private int startID;
	private int endID;
	
	/// <summary>
	/// Indexed by tile value; true means passable, and values past the end count as blocked.
	/// </summary>
	private bool[] allowedTiles;
	/// <summary>
	/// Scales the extra terrain cost; 0 makes the search purely geometric.
	/// </summary>
	private float terrainCostFactor = 1.0f;
	
	/// <summary>
	/// status is 0 for unvisited, 1 for open and 2 for closed; moves, moveCost and moveTerrainCosts
	/// are parallel, with only the first moveCount entries in use.
	/// </summary>
	private struct Tile {
		public int status;
		
		public float costSoFar;
		public float costEstimate;
		
		public int arrivedFrom;
		
		public int x;
		public int y;
		
		public int moveCount;
		public int[] moves;
		public float[] moveCost;
		public float[] moveTerrainCosts;
	}
	
	/// <summary>
	/// Keyed by tile id, prioritised by costEstimate. A tile whose cost improves is pushed again
	/// while its older entry stays in the heap.
	/// </summary>
	BinaryHeap open = new BinaryHeap();
	
	Tile[] tiles;
	
	public MEMapPath(MapDefinition map)
	{
		this.map = map;
		tiles = new Tile[map.width*map.height];
		
		// Must run before InitTileMoves, because TryAddTileMove consults allowedTiles.
		RegisterPassableTiles(map.currentTerrainPassableTiles.ToList());
		
		InitTileMoves();
	}
	
	void InitTileMoves()
	{
		for (int i=0; i<tiles.Length; i++)
		{
			Vector2 pos = map.IDToPos(i);
			tiles[i].x = (int)pos.x;
			tiles[i].y = (int)pos.y;
			FindTileMoves(ref tiles[i]);
		}
	}
	
	/// <summary>
	/// For example, width 10 and (3,2) gives id 23, the same layout as the tiles array.
	/// </summary>
	int xyToID(int x, int y)
	{
		return y * map.width + x;
	}
	
	void FindTileMoves(ref Tile tile)
	{
		tile.moves = new int[8]; 
		tile.moveTerrainCosts = new float[8];
		tile.moveCost = new float[8];
		tile.moveCount = 0;
		
		int x = tile.x;
		int y = tile.y;
		
		TryAddTileMove(ref tile, x+1, y  , _movecost);
		TryAddTileMove(ref tile, x-1, y  , _movecost);
		TryAddTileMove(ref tile, x  , y+1, _movecost);
		TryAddTileMove(ref tile, x  , y-1, _movecost);
		TryAddTileMove(ref tile, x+1, y+1, _diagcost);
		TryAddTileMove(ref tile, x+1, y-1, _diagcost);
		TryAddTileMove(ref tile, x-1, y+1, _diagcost);
		TryAddTileMove(ref tile, x-1, y-1, _diagcost);

	}
	
	/// <summary>
	/// Skips off-map or impassable targets. The terrain cost stored is that of the target tile, so
	/// entering a tile that hugs walls costs more.
	/// </summary>
	void TryAddTileMove(ref Tile tile, int x, int y, float moveCost)
	{
		if (x < 0 || x >= map.width) return;
		if (y < 0 || y >= map.height) return;
		
		int id = xyToID(x,y);
		
		if (!IsAllowedTile(map.tiles[0][id])) return;
		
		int moveIndex = tile.moveCount;
		tile.moves[moveIndex] = id;
		tile.moveTerrainCosts[moveIndex] = ExtraTerrainCost(x,y);
		tile.moveCost[moveIndex] = moveCost;
		tile.moveCount++;
	}
	
	void RegisterPassableTiles(List<int> passableTiles)
	{
		// LINQ Max throws on an empty list; values above 10000 are rejected.
		int max = passableTiles.Max();
		if (max > 10000) throw new System.Exception("Too high tile index in passabletiles!");
		// For example, passable {0,3} gives [true,false,false,true].
		allowedTiles = new bool[max+1];
		for (int i=0; i<=max; i++)
		{
			if (passableTiles.Contains(i))
			{
				allowedTiles[i] = true;
			}
			else
			{
				allowedTiles[i] = false;
			}
		}
	}
	
	bool IsAllowedTile(int tile)
	{
		if (tile >= allowedTiles.Length) return false;
		return allowedTiles[tile];
	}
	
	/// <summary>
	/// Only status needs resetting: TryAdd reads costSoFar only from open tiles and overwrites all
	/// other fields when a tile opens. Start and end ids come from the fields Find sets just
	/// before.
	/// </summary>
	void InitSearch()
	{
		for (int i=0; i<tiles.Length; i++)
		{
			tiles[i].status = 0;
		}
		
		open.Clear();
		
		startID = map.PosToID(start);
		endID = map.PosToID(end);
	}
	
	/// <summary>
	/// Returns tile positions from start to end inclusive, or null when the end is impassable or
	/// unreachable; the start tile's passability is not checked.
	/// </summary>
	public List<Vector2> Find(Vector2 start, Vector2 end, float terrainCostFactor)
	{
		this.start = start;
		this.end = end;
		this.terrainCostFactor = terrainCostFactor;
		
		if (!IsPassableAtPos(end))
		{
			return null;
		}
		
		InitSearch();

		tiles[startID].status = 1;
		tiles[startID].costSoFar = 0.0f;
		tiles[startID].arrivedFrom = -1;
		tiles[startID].costEstimate = Distance(start.x, start.y, end.x, end.y);
		AddToOpen(startID);

		int current = -1;
		while (true)
		{
			current = GetBestOpen();
			if (current == -1) break;
			// Stopping when the end is dequeued is enough, because extra terrain costs are never
			// negative and straight-line distance therefore never overestimates. If start equals
			// end, the result is that single tile.
			if (current == endID) break;
			
			// Closing before expansion stops neighbours from re-opening the current tile.
			tiles[current].status = 2;
			AddNeighbours(current);
		}
		
		if (current == -1) 
		{
			return null;
		}
		
		return Backtrack();
	}
	
	/// <summary>
	/// Follows arrivedFrom from the end until the start's -1, then reverses. A chain 23→13→3 yields
	/// [pos 3, pos 13, pos 23].
	/// </summary>
	List<Vector2> Backtrack()
	{
		List<Vector2> pathList = new List<Vector2>();
		
		int current = endID;
		
		while (current != -1)
		{
			pathList.Add(map.IDToPos(current));
			current = tiles[current].arrivedFrom;
		}
		
		pathList.Reverse();
		
		return pathList;
	}
	
	void AddNeighbours(int tileID)
	{
		for (int i=0; i<tiles[tileID].moveCount; i++)
		{
			int neighbourID = tiles[tileID].moves[i];
			if (tiles[neighbourID].status != 2)
			{
				TryAdd(ref tiles[tileID], ref tiles[neighbourID], i, tileID, neighbourID);
			}
		}
	}
	
	bool IsPassableAtPos(Vector2 mapPos)
	{
		mapPos = new Vector2(Mathf.Round(mapPos.x), Mathf.Round(mapPos.y)); //a position belongs to the tile whose centre is nearest
		if (mapPos.x < 0 || mapPos.x >= map.width) return false;
		if (mapPos.y < 0 || mapPos.y >= map.height) return false;
		
		int id = map.PosToID(mapPos);
		
		if (!IsAllowedTile(map.tiles[0][id])) return false;
		return true;
	}
	
	/// <summary>
	/// Step cost is base plus scaled terrain. A diagonal into a tile with one blocked side at
	/// factor 2 costs 1.4142 + 0.4×2 = 2.2142.
	/// </summary>
	void TryAdd(ref Tile src, ref Tile targ, int move, int sourceID, int targetID)
	{
		float cost = src.moveCost[move] + src.moveTerrainCosts[move]*terrainCostFactor;
		
		bool better = false;
		if (targ.status == 1)
		{
			if (src.costSoFar + cost < targ.costSoFar)
				better = true;
		}
		
		// Only strictly cheaper routes replace an open tile's parent; ties keep the first one
		// found.
		if (targ.status == 0 || (targ.status == 1 && better))
		{
			targ.arrivedFrom = sourceID;
			targ.costSoFar = src.costSoFar + cost;
			targ.costEstimate = targ.costSoFar + Distance(targ.x, targ.y, end.x, end.y);
			AddToOpen(targetID);
			targ.status = 1;
		}
	}
	
	int GetBestOpen()
	{
		if (open.IsEmpty()) return -1;
		return open.Dequeue();
	}
	
	void AddToOpen(int id)
	{
		open.Enqueue(id, tiles[id].costEstimate);
	}
	
	/// <summary>
	/// Off-map neighbours count as blocked. Corner (0,0) with all in-map neighbours open has two
	/// orthogonal and three diagonal neighbours off-map: 0.8 + 2.683 ≈ 3.483.
	/// </summary>
	float ExtraTerrainCost(int x, int y)
	{
		float cost = 0f;
		cost += NonPassableTile(x, y-1) * _extraCost;
		cost += NonPassableTile(x, y+1) * _extraCost;
		cost += NonPassableTile(x+1, y) * _extraCost;
		cost += NonPassableTile(x-1, y) * _extraCost;
		cost += NonPassableTile(x-1, y-1) * _extraCostDiag;
		cost += NonPassableTile(x-1, y+1) * _extraCostDiag;
		cost += NonPassableTile(x+1, y-1) * _extraCostDiag;
		cost += NonPassableTile(x+1, y+1) * _extraCostDiag;
		return cost;
	}
	
	float NonPassableTile(int x, int y)
	{
		if (x < 0 || x >= map.width) return 1f;
		if (y < 0 || y >= map.height) return 1f;
		int id = map.PosToID(new Vector2(x,y));
		if (IsAllowedTile(map.tiles[0][id])) return 0f;
		return 1f;
	}
	
	float Distance(float ax, float ay, float bx, float by)
	{
		float dx = Mathf.Abs(ax-bx);
		float dy = Mathf.Abs(ay-by);
		return Mathf.Sqrt(dx*dx + dy*dy);
	}
	
}
