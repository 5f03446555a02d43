// Blank art in place of the game's missing art: sprite collections hold sprite names only, and animations
// carry the clip names the code plays, each with a few blank frames at its fps; sounds are silent clips.
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

static class Art
{
	static readonly string[] unitClips = { "Idle", "Walk", "Attack", "Whirlwind", "Resolve", "Nemesis", "InfuseFlames",
		"PurifyingLight", "IlmarisEdict", "Slam", "BodyOfStone", "WillOfTheMountain", "Multishot", "ElvenDiscipline", "DeadlyAim" };

	// the Resources prefabs that hold animations: every unit model and unit type, and the points of interest
	public static void Register()
	{
		var units = XDocument.Parse(((TextAsset)Resources.Load("UnitDefinitionCommon", typeof(TextAsset))).text).Descendants("unit");
		foreach (string model in units.SelectMany(u => new[] { (string)u.Attribute("modelName"), (string)u.Attribute("name") }).Where(m => m != null).Distinct())
			Resources.Register("Units/" + model + "/" + model + "Animation", Animation(model, unitClips).gameObject);
		foreach (string poi in new[] { "goldMine", "blacksmith", "armory" })
			Resources.Register("POI/" + poi + "POIAnimation", Animation(poi, "Idle").gameObject);
		// the music and weather ambience of each map tileset
		foreach (string tileset in new[] { "Wilderness", "Snow", "GrassDirt2", "Swamp" })
			foreach (string sound in new[] { "Score", "Weather.Clear", "Weather.Snow", "Weather.Rain" })
				Resources.Register("Sound/T." + tileset + ".Terrain/T." + tileset + ".Terrain_" + sound + "_1", new AudioClip());
	}

	public static tk2dSpriteCollectionData Collection(GameObject go, params string[] spriteNames)
	{
		var c = go.AddComponent<tk2dSpriteCollectionData>();
		c.spriteNames.AddRange(spriteNames);
		return c;
	}

	// a prefab holding an animation whose clips loop when they are Idle, Walk or Fly, and otherwise play once
	public static tk2dSpriteAnimation Animation(string name, params string[] clips)
	{
		GameObject go = PlayerLoop.NewPrefab(name + "Animation");
		var anim = go.AddComponent<tk2dSpriteAnimation>();
		var collection = Collection(go, clips.SelectMany(c => Enumerable.Range(0, 4).Select(i => name + "_" + c + "_" + i)).ToArray());
		anim.clips = clips.Select((c, ci) => new tk2dSpriteAnimationClip {
			name = c,
			fps = 8,
			wrapMode = c == "Idle" || c == "Walk" || c.EndsWith("Fly") || c == "Owned" || c == "NotOwned" ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once,
			frames = Enumerable.Range(0, 4).Select(i => new tk2dSpriteAnimationFrame { spriteCollection = collection, spriteId = ci * 4 + i }).ToArray()
		}).ToArray();
		return anim;
	}
}
