/*
 * Builds a MapDefinition from a map XML string: it checks tilesets, then reads map and tile sizes,
 * the tile layers, waypoints, points of interest and preplaced units, each in its own static step.
 * Every step writes into the same MapDefinition, and later steps depend on earlier ones. Object
 * positions are stored in pixels and divided by the tile size, so the size attributes must be read
 * first. Missing required data raises an exception, so a bad map fails the whole load and no
 * partial result is returned.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;

public class MapLoader {
	public MapLoader ()
	{
	}
	
	/// <summary>
	/// Order matters: LoadMap_Attribs sets tileWidth and tileHeight, which MakePos divides by in
	/// the waypoint, POI and unit steps.
	/// </summary>
	public static MapDefinition LoadMap(string mapXml) {
		var res = new MapDefinition();
		var doc = XDocument.Parse(mapXml);

		LoadMap_TileSetInfo(doc, res);
		LoadMap_Attribs(doc, res);
		LoadMap_TileAttribs(doc, res);
		LoadMap_Data(doc, res);
		LoadMap_WayPoints(doc, res);
		LoadMap_POI(doc, res);
		LoadMap_Units(doc, res);
		
		return res;
	}

	/// <summary>
	/// Each image source name is cut at its first dot, so "Wilderness_Terrain_spritesheet.png" must
	/// match a key "Wilderness_Terrain_spritesheet" in the passable-tiles dictionary.
	/// </summary>
	private static void LoadMap_TileSetInfo(XDocument doc, MapDefinition res) {
		//make sure the tileset actually exists in the game, as opposed to wildcarding it
		var tilesetImgElements = from n in doc.Descendants("tileset").Descendants("image") select n;		
		foreach (XElement el in tilesetImgElements) {
			var imgNameMaybe = el.Attribute("source").Value; //eg Wilderness_Terrain_spritesheet.png
			var imgNameDelimited = imgNameMaybe.Split('.');
			var imgName = imgNameDelimited[0]; //eg Wilderness_Terrain_spritesheet
			if (!res.terrainTilesetPassableTiles.ContainsKey(imgName)) {
				throw new Exception("Invalid tileset used in map!");
			}
		}
	}
	
	/// <summary>
	/// Reads every descendant of the waypoint layer, including property elements, so later lookups
	/// filter on element name "object".
	/// </summary>
	private static void LoadMap_WayPoints(XDocument doc, MapDefinition res) {
		var all = from n in doc.Descendants("objectgroup").Where(a => a.Attribute("name").Value == "layerWaypoints").Descendants()
				  select n;
		res.startWayPoints = new List<WayPoint>();
		
		var p1_start = LocElement(all, "wayPoint","player1Start");
		var p2_start = LocElement(all, "wayPoint","player2Start");
		if (p1_start == null || p2_start == null) {
			Debug.Log("Map has no starting positions!!!");
			throw new Exception("player1Start and player2Start waypoints must be defined!");
		}
		var wp = new WayPoint() {
			mapPosition = MakePos(res, p1_start, true),
			name = p1_start.Attribute("name").Value
		};
		wp.isHidden = IsHidden(p1_start);
		var wp2 = new WayPoint() {
			mapPosition = MakePos(res, p2_start, true),
			name = p2_start.Attribute("name").Value
		};
		// The second start is always hidden, while the first start reads its hidden property.
		wp2.isHidden = true;
		
		res.startWayPoints.Add(wp);
		res.startWayPoints.Add(wp2);
		
		res.moveWayPoints = new List<WayPoint>();
		var wayPointObjects = all.Where(a => a.Name == "object" && (a.Attribute("type").Value == "wayPoint")).ToList();
		foreach (XElement el in wayPointObjects) {
			var name = el.Attribute("name").Value;
			// Both starts are kept out of the move list because they are already in
			// startWayPoints.
			if (name == "player1Start" || name == "player2Start") continue;
			var moveWayPoint = new WayPoint() {
				isHidden = IsHidden(el),
				mapPosition = MakePos(res, el, true),
				name = el.Attribute("name").Value,
			};
			res.moveWayPoints.Add(moveWayPoint);
		}
	}

	/// <summary>
	/// Only the first property is checked, so "hidden" counts only when it is listed first.
	/// </summary>
	private static bool IsHidden(XElement wp) {
		var properties = wp.Descendants("properties").Descendants("property");
		var first = properties.FirstOrDefault();
		if (first == null) return false;
		if (first.Attribute("name").Value == "hidden" && first.Attribute("value").Value == "true") return true;
		return false;
	}
	
	private static void LoadMap_Units(XDocument doc, MapDefinition res) {
		res.mapUnits = new List<MapUnitDefinition>();
		// Units share the POI layer and are picked out by name player1 or player2 together with
		// type homeBase or mapUnit.
		var all = from n in doc.Descendants("objectgroup").Where(a => a.Attribute("name").Value == "layerPOI").Descendants("object")
				  select n;
		foreach (XElement el in all) {
			if (el.Name == "object" && (el.Attribute("name").Value == "player1" || el.Attribute("name").Value == "player2") && 
				(el.Attribute("type").Value == "homeBase" || el.Attribute("type").Value == "mapUnit")) { 
				res.mapUnits.Add(LoadMap_ReadUnit(el, res));
			}
		}
	}
	
	private static MapUnitDefinition LoadMap_ReadUnit(XElement el, MapDefinition res) {
		var u = new MapUnitDefinition();
		u.mapPosition = MakePos(res, el, false);
	
		// Any name other than player1 (so player2) maps to the enemy.
		if (el.Attribute("name").Value == "player1") u.faction = (int)Factions.PLAYER;
		else u.faction = (int)Factions.ENEMY;
		
		if (el.Attribute("type").Value == "homeBase") {
			if (u.faction == (int)Factions.PLAYER) u.name = "HomeTowerFriendly";
			else u.name = "HomeTowerEnemy";
			u.objectiveScore = 1f;
		}
		
		//unit={unitprefabname}
		var unitName = GetPropertyValue(el,"unit");
		// A "unit" property overrides the default home tower name.
		if (unitName != null) {
			u.name = unitName;
		}
		
		//objectiveScore={value}
		var objectiveScore = GetPropertyValue(el,"objectiveScore");
		if (objectiveScore != null) {
			// Invariant culture makes "1.5" parse the same on any system locale.
			u.objectiveScore = float.Parse(objectiveScore, CultureInfo.InvariantCulture);
		}
		
		//WPOrders=x
		var wpOrders = GetPropertyValue(el,"WPOrders");
		if (wpOrders != null) {
			u.WPOrders = WPOrders.ReadWPOrdersString(wpOrders);
		}
		
		// Level is mandatory, and a unit without it aborts the whole map load.
		var level = GetPropertyValue(el, "level");
		if (level != null) {
			u.level = float.Parse(level, CultureInfo.InvariantCulture);
		} else throw new UnityEngine.UnityException("map unit missing level");

		var hcLevel = GetPropertyValue(el, "hcLevel");
		if (hcLevel != null) {
			u.hcLevel = float.Parse(hcLevel, CultureInfo.InvariantCulture);
		}

		return u;
	}
	
	/// <summary>
	/// Returns the value of the first property with this name, or null if there is none.
	/// </summary>
	private static string GetPropertyValue(XElement el, string property) {
		var properties = el.Descendants("properties").Descendants("property");
		var p = (from n in properties
				 where (n.Attribute("name").Value == property)
				 select n).FirstOrDefault();
		if (p != null) return p.Attribute("value").Value;
		return null;
	}
	
	private static void LoadMap_POI(XDocument doc, MapDefinition res) {
		var all = from n in doc.Descendants("objectgroup").Where(a => a.Attribute("name").Value == "layerPOI").Descendants("object")
				  select n;
				  
		res.pointsOfInterest = new List<POIDefinition>();
		// Points of interest keep fractional positions, because roundToTile is false.
		var allPOIObjects = all.Where(a => a.Attribute("type").Value == "POI").ToList();
		foreach (XElement el in allPOIObjects) {
			var poi = new POIDefinition();
			poi.name = el.Attribute("name").Value;
			poi.mapPosition = MakePos(res, el, false);
			res.pointsOfInterest.Add(poi);
		}
				
		// Only the first default rally point counts; without one it falls back to zero.
		var rallyPointElement = all.Where(a => a.Attribute("type").Value == "defaultRallyPoint").FirstOrDefault();
		if (rallyPointElement != null) {
			res.defaultPlayerRallyPoint = MakePos(res, rallyPointElement, false);
		} else res.defaultPlayerRallyPoint = Vector2.zero;
	}
	
	private static XElement LocElement(IEnumerable<XElement> list, string type, string name) {
		return list.Where(a => (a.Name == "object" && (a.Attribute("type").Value == type) && (a.Attribute("name").Value == name))).FirstOrDefault();
	}
	
	/// <summary>
	/// Converts pixel coordinates to tile coordinates: x=100 with tileWidth 32 gives 3.125, or 3
	/// when rounding to the tile.
	/// </summary>
	private static Vector2 MakePos(MapDefinition res, XElement n, bool roundToTile) {
		var x = (float.Parse(n.Attribute("x").Value, CultureInfo.InvariantCulture) / res.tileWidth);
		var y = (float.Parse(n.Attribute("y").Value, CultureInfo.InvariantCulture) / res.tileHeight);
		if (roundToTile){
			x = Mathf.Floor(x);
			y = Mathf.Floor(y);
		}
		return new Vector2(x,y);
	}
	
	private static void LoadMap_Data(XDocument doc, MapDefinition res) {
		res.tiles = new List<List<int>>();
		res.layerTilesets = new List<String>();
		// Layers are read in document order; layerTilesets and tiles stay index-aligned, and a
		// layer without a tileset property gets an empty name.
		var layers = doc.Descendants("map").Descendants("layer").Select(l => l).ToList();
		foreach (XElement layer in layers) {
			var properties = layer.Descendants("properties").Descendants("property").FirstOrDefault();
			string tilesetName = string.Empty;
			if (properties != null) {
				var nameAttr = properties.Attribute("name");
				if (nameAttr != null && nameAttr.Value == "tileset") {
					tilesetName = properties.Attribute("value").Value;
				}
			}
			// Only the first layer sets the terrain passability, with "Wilderness_Terrain" as its
			// default tileset.
			if (res.tiles.Count == 0) { //layerBackground is first one
				if (string.IsNullOrEmpty(tilesetName)) {
					tilesetName = "Wilderness_Terrain";
				}
				if (!res.terrainTilesetPassableTiles.ContainsKey(tilesetName)) {
					throw new Exception("Passable tiles not defined for terrain tileset: " + tilesetName);
				}
				// The HashSet is a copy, so later edits to it leave the shared dictionary entry
				// unchanged.
				res.currentTerrainPassableTiles = new HashSet<int>(res.terrainTilesetPassableTiles[tilesetName]);
			}
			res.layerTilesets.Add(tilesetName);
			res.tiles.Add(LoadMap_Data_Layer(layer));
		}
	}
	
	private static List<int> LoadMap_Data_Layer(XElement layer) {
		var datas = layer.Descendants("data").Descendants("tile").Select(n => n).ToList();
		// One gid per tile element, in document order; a missing gid attribute throws.
		var graphicsTiles = datas.Select(a => int.Parse(a.Attribute("gid").Value)).ToList(); //gid = 'graphics id'
		
		return graphicsTiles;
	}

	private static void LoadMap_TileAttribs(XDocument doc, MapDefinition res) {
		// Only the first tileset's spacing and margin are used; each defaults to 0 when absent.
		var eles = doc.Descendants("map").Descendants("tileset").Where(n => (n.Name == "tileset")).Select(n => n.Attributes()).FirstOrDefault();
		if (eles == null) throw new UnityEngine.UnityException("tileset definition error");
		var dic = eles.ToDictionary(a => a.Name, a => a.Value);
		if (dic.ContainsKey("spacing")) {
			res.tileSpacing = int.Parse(dic["spacing"]);
		} else res.tileSpacing = 0;
		if (dic.ContainsKey("margin")) {
			res.tileMargin = int.Parse(dic["margin"]);
		} else res.tileMargin = 0;
	}
	
	//load width/height
	private static void LoadMap_Attribs(XDocument doc, MapDefinition res) {
		var eles = doc.Descendants().Where(n => (n.Name == "map")).Select(n => n.Attributes()).FirstOrDefault();
		if (eles == null) throw new UnityEngine.UnityException("map load error");
		// width, height, tilewidth and tileheight are required, and the dictionary indexer throws
		// if any is missing.
		var dic = eles.ToDictionary(a => a.Name, a => a.Value);
		res.width = int.Parse(dic["width"]);
		res.height = int.Parse(dic["height"]);
		res.tileWidth = int.Parse(dic["tilewidth"]);
		res.tileHeight = int.Parse(dic["tileheight"]);
	}
}
