/*
 * Scene-wide registry of shared art, fonts, particle effects and prefabs, reached through the
 * static instance that Awake sets. Sprite animations and tileset collections are loaded from
 * Resources on first request and cached by name in two dictionaries, so later calls return the
 * same object. Level data is loaded fresh on every call and never cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class MELibrary : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it stays null until this component has woken; a second instance waking
    /// later would replace the first.
    /// </summary>
    public static MELibrary instance = null;

    public tk2dSpriteAnimation projectilesAnimation;
    public tk2dSpriteCollectionData miscPropsCollection;

    // BMF Fonts
    public tk2dFont font;
    public UIFont bigFont;

    // Particle systems
    public ParticleSystem fxBlood;
    public ParticleSystem fxFireHit;
    public ParticleSystem fxShadowHit;
    public ParticleSystem fxEvilDeath;
    public ParticleSystem fxGoodDeath;
    public ParticleSystem fxHeroLevelUp;
    public ParticleSystem fxFireBomb;
    public ParticleSystem fxSmokeBlast;
    public ParticleSystem fxHeal;
    public ParticleSystem fxHealSingle;
    public ParticleSystem fxInfuseFlames;
    public ParticleSystem fxInfuseFlamesBlast;
    public ParticleSystem fxIlmarisEdict;
    public ParticleSystem fxIlmarisEdictEffect;
    public ParticleSystem fxTowerExplode;
    public ParticleSystem fxMagicBuff;
    public ParticleSystem fxSlamHit;
    public ParticleSystem fxTimeWarp;
    public ParticleSystem fxMendStone;
    public GameObject fxPurifyingLight;

    public ParticleSystem UIFxShine;

    public tk2dClippedSprite healthBarPrefab;
    public LineRenderer visualPathPrefab;
    public UnitChoose unitChoosePrefab;
    public TargetUnit targetUnitPrefab;
    public MapMarker mapMarkerPrefab;
    public tk2dAnimatedSprite unitSelectPrefab;
    public tk2dAnimatedSprite POIFlagPrefab;
    public RangeIndicator rangeIndicatorPrefab;

    /// <summary>
    /// Keyed by name alone, so GetUnitAnimation and GetPOIAnimation called with the same name share
    /// whichever entry was loaded first.
    /// </summary>
    Dictionary<string, tk2dSpriteAnimation> animationLibrary = new Dictionary<string, tk2dSpriteAnimation>();
    Dictionary<string, tk2dSpriteCollectionData> tilesetLibrary = new Dictionary<string, tk2dSpriteCollectionData>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The first time a name is asked for, loads path + name + "Animation" as a GameObject and
    /// caches its tk2dSpriteAnimation. For name "X" with path "Units/X/", that is
    /// "Units/X/XAnimation". Every later call returns the cached entry.
    /// </summary>
    public tk2dSpriteAnimation GetAnimationFromLibrary(string name, string path)
    {
        if (!this.animationLibrary.ContainsKey(name))
        {
            GameObject resFile = Resources.Load(path + name + "Animation") as GameObject;
            tk2dSpriteAnimation animation = resFile.GetComponent<tk2dSpriteAnimation>();
            this.animationLibrary.Add(name, animation);
        }
        return this.animationLibrary[name];
    }

    public tk2dSpriteAnimation GetUnitAnimation(string name)
    {
        string path = "Units/" + name + "/";
        return this.GetAnimationFromLibrary(name, path);
    }

    public tk2dSpriteAnimation GetPOIAnimation(string name)
    {
        string path = "POI/";
        return this.GetAnimationFromLibrary(name, path);
    }

    public tk2dSpriteCollectionData GetTilesetCollection(string name)
    {
        if (!this.tilesetLibrary.ContainsKey(name))
        {
            // Loads name + "Collection" through tk2d's resource lookup; the result is stored even
            // if it is null.
            tk2dSpriteCollectionData spriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(name + "Collection");
            this.tilesetLibrary.Add(name, spriteCollection);
        }
        return this.tilesetLibrary[name];
    }

    public MELevelData GetLevelData(string mapName)
    {
        // Builds a new object on every call from Levels/<mapName>_Map, _Units and _Definition;
        // Resources.Load yields null for any file that is missing.
        return new MELevelData()
        {
            mapData = Resources.Load("Levels/" + mapName + "_Map", typeof(TextAsset)) as TextAsset,
            unitDefinition = Resources.Load("Levels/" + mapName + "_Units", typeof(TextAsset)) as TextAsset,
            levelDefinition = Resources.Load("Levels/" + mapName + "_Definition", typeof(TextAsset)) as TextAsset
        };
    }
}
