/*
 * Tests map loading. One test loads a shipped level map through MapLoader, builds an MEMap from it
 * and checks the start waypoints, the pathfinding and that each waypoint can reach and be reached
 * by both factions. The other test feeds MapLoader small three-tile maps built by MapXml. It
 * checks that a valid map loads and that maps without a second start, without a unit level, or
 * with a different tileset image are rejected with their messages.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	[Fact]
	public void ShippedMapJoinsTheStartsWithWalkablePaths()
	{
		PlayerLoop.Reset();
		MapDefinition def = MapLoader.LoadMap(((TextAsset)Resources.Load("Levels/Level29_Map", typeof(TextAsset))).text);
		MEMap map = new GameObject("map").AddComponent<MEMap>();
		map.Build(def);

		// The two start waypoints come first in allWayPoints, in player order, and
		// startWayPoints[0] and [1] give the ends of the path below.
		Assert.Equal(new[] { "player1Start", "player2Start" }, map.allWayPoints.Take(2).Select(w => w.name));
		Vector2 from = map.startWayPoints[0].mapPosition, to = map.startWayPoints[1].mapPosition;
		var path = map.FindPath(from, to);
		Assert.Equal(from, path.First());
		Assert.Equal(to, path.Last());
		for (int i = 1; i < path.Count; i++) {
			Assert.True(map.IsAllowedAtPos(path[i]), "unwalkable tile on the path: " + path[i]);
			// Each step must be shorter than 1.5, so the path only moves to neighbouring tiles: a
			// straight step is 1 and a diagonal about 1.41.
			Assert.True((path[i] - path[i - 1]).magnitude < 1.5f);
		}
		// past the middle of the last row's tiles is off the map
		Assert.Null(map.FindPath(from, new Vector2(from.x, def.height - 0.4f)));
		// every waypoint but the enemy's start leads somewhere for each faction, and is reachable from its start
		foreach (WayPoint wp in map.allWayPoints) {
			// Every waypoint must be the first point of some map path and have a finite distance
			// from both factions' starts.
			Assert.Contains(map.mapPaths, p => p[0] == wp.mapPosition);
			Assert.True(wp.distFromFactionStart[0] < float.MaxValue && wp.distFromFactionStart[1] < float.MaxValue);
		}
	}

	const string tile = "<tile gid=\"1\"/>";
	static string MapXml(string tileset, string waypoints, string unit)
	{
		// Builds a 3-by-1 map of 32-pixel tiles, all gid 1, so the x values 0, 32 and 64 used by
		// the objects line up with the three tiles.
		return "<map width=\"3\" height=\"1\" tilewidth=\"32\" tileheight=\"32\"><tileset>" + tileset + "</tileset><layer><data>" + tile + tile + tile +
			"</data></layer><objectgroup name=\"layerWaypoints\">" + waypoints + "</objectgroup><objectgroup name=\"layerPOI\">" + unit + "</objectgroup></map>";
	}

	[Fact]
	public void MapLoaderRefusesBrokenMaps()
	{
		string starts = "<object name=\"player1Start\" type=\"wayPoint\" x=\"0\" y=\"0\"/><object name=\"player2Start\" type=\"wayPoint\" x=\"64\" y=\"0\"/>";
		string guard = "<object name=\"player2\" type=\"mapUnit\" x=\"32\" y=\"0\"><properties><property name=\"unit\" value=\"OrcShield\"/>{0}</properties></object>";
		// The guard with a level property loads as the only map unit, so each failing case below
		// differs from a valid map by one missing or wrong part.
		Assert.Single(MapLoader.LoadMap(MapXml("", starts, string.Format(guard, "<property name=\"level\" value=\"2\"/>"))).mapUnits);

		Assert.Equal("player1Start and player2Start waypoints must be defined!",
			Assert.Throws<Exception>(() => MapLoader.LoadMap(MapXml("", starts.Replace("player2Start", "wpA"), ""))).Message);
		Assert.Equal("map unit missing level",
			Assert.Throws<UnityException>(() => MapLoader.LoadMap(MapXml("", starts, string.Format(guard, "")))).Message);
		Assert.Equal("Invalid tileset used in map!",
			Assert.Throws<Exception>(() => MapLoader.LoadMap(MapXml("<image source=\"Lava_Terrain.png\"/>", starts, ""))).Message);
	}
}
