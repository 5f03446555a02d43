/*
 * Runs one capturable point of interest on the map: it builds the point's sprite and flag, moves
 * the flag as factions push units against it, and pays out while the player holds it.
 * ApplyConquest is the only code here that changes the flag, owner and owned state, and it raises
 * the taken and lost events on the level engine. UpdateFlag and UpdateTick then read that state,
 * to draw the flag and to pay resources. ChangeType rebuilds the sprite and flag for a new type,
 * and the type string selects the art, text and supply bonus.
 */
using System;
using UnityEngine;

//Points of Interest
public class MEPOI {
	/// <summary>
	/// When false, ApplyConquest drops any positive flag change made by the enemy faction, so the
	/// AI can lower a flag but never raise one.
	/// </summary>
	bool _allowAIControl = false;

	/// <summary>
	/// Flag movement per unit before the per-second cap, so ten units give a raw force of 4.
	/// </summary>
	float _forcePerUnit = 0.4f;

	//maximum rate that units can influence a POI's ownership
	float _maxForcePerSecond = 1.0f;

	/// <summary>
	/// Every negative flag change is divided by this, so lowering a flag is ten times slower than
	/// raising it.
	/// </summary>
	float _flagDownReductionFactor = 10f;

	public float controlRadius = 4.5f;

	public string type;
	
	/// <summary>
	/// The first conquest of an unowned point sets this, and it returns to unowned when the flag
	/// reaches 0; owned becomes true only when the flag reaches 1.
	/// </summary>
	public int owner = (int)Factions.UNOWNED;
	public bool owned = false;
	public bool everOwnedByPlayer = false;
	
	//0-1 - 1 being owned by the faction denoted by owner
	public float flagPosition = 0f;
	public Vector2 mapPosition;
	
	public float conquestingUnitsCount = 0;
	public int conquestingFaction = (int)Factions.UNOWNED;

	public float resourcesPerSecond = 1f;
	
	public tk2dAnimatedSprite poiSprite;
	tk2dAnimatedSprite flagSprite;

	/// <summary>
	/// Base local offset of the flag from the point's sprite; UpdateFlag adds the flag height on
	/// top of it.
	/// </summary>
	private Vector3 flagTranslation = new Vector3(0,0,-1);
	
	MELibrary library;
	MEMap map;
	LevelEngine levelEngine;

	public bool selected = false;
	
	public MEPOI(POIManager poiManager, string type, Vector2 mapPosition) {
		library = poiManager.levelEngine.library;
		map = poiManager.levelEngine.map;
		this.mapPosition = mapPosition;
		this.type = type;
		levelEngine = poiManager.levelEngine;
		owner = (int)Factions.UNOWNED;
		
		Init_poiSprite ();
	}
	
	public static string _campName = "camp";
	public static string _largeCampName = "commandPost";
	public static string _pharosName = "pharos";

	public Vector2 GetPOICenter() {
		// Same -1.5 y offset that AnimateText uses to place its text.
		return new Vector2(mapPosition.x,mapPosition.y-1.5f);
    }

	void Init_poiSprite() {
		// Destroying the old sprite first lets ChangeType rebuild it; an unknown type leaves the
		// id empty, so the animation looked up is just "POI".
		if (poiSprite != null) {
			GameObject.DestroyImmediate(poiSprite.gameObject);
		}
		string animSpriteId = string.Empty;
		if (type == "camp") animSpriteId = "goldMine";
		else if (type == "pharos") animSpriteId = "blacksmith";
		else if (type == "commandPost") animSpriteId = "armory";

		var poiAnim = library.GetPOIAnimation(animSpriteId + "POI");
		poiSprite = tk2dAnimatedSprite.AddComponent(new GameObject(), poiAnim, 0);
		poiSprite.Library = poiAnim;
		poiSprite.Build();
		poiSprite.transform.localScale = new Vector3(0.9f,0.9f,1);
		poiSprite.transform.parent = map.transform;
		map.PlaceInUnitLayer(poiSprite.gameObject, mapPosition);
		poiSprite.Play("Idle");
		// The flag must exist before UpdateFlag, which moves and animates flagSprite.
		Init_poiFlag();
		UpdateFlag();
	}
	
	void Init_poiFlag() {
		if (flagSprite != null) GameObject.DestroyImmediate(flagSprite.gameObject);
		flagSprite = UnityEngine.Object.Instantiate(LevelEngine.instance.library.POIFlagPrefab) as tk2dAnimatedSprite;

		flagTranslation = new Vector3(-0.54f,0.4f,-1f); //scale dependent

		flagSprite.gameObject.AttachAndNormalize(poiSprite.gameObject);
		flagSprite.gameObject.transform.Translate(flagTranslation);
	}
	
	/// <summary>
	/// Worked example: 10 units over 1 second give force 4 and 4 per second, capped to 1, so the
	/// flag rises by 1; for an opposing faction the change becomes -1, then -0.1 after the
	/// reduction factor.
	/// </summary>
	public void ApplyConquest(int faction, float units, float duration) {
		var force = units * _forcePerUnit;
		
		var forcePerSecond = force / duration;
		if (forcePerSecond > _maxForcePerSecond) forcePerSecond = _maxForcePerSecond;
		var changeInFlagPosition = forcePerSecond * duration;
		
		// Claiming an unowned point makes the pusher's change positive; if that change is then
		// blocked and the flag stays at 0, the final block resets owner to unowned.
		if (owner == (int)Factions.UNOWNED) {
			owner = faction;
		}
		
		if (faction != owner) changeInFlagPosition = -changeInFlagPosition;
		if (changeInFlagPosition < 0f) changeInFlagPosition /= _flagDownReductionFactor;

		bool ok = true;
		if (faction == (int)Factions.ENEMY && changeInFlagPosition > 0f && !_allowAIControl) ok = false; //can be overridden for testing purposes

		// A blocked change leaves the flag where it is, but both threshold checks below still run.
		if (ok) flagPosition += changeInFlagPosition;
		
		//CHANGE OWNER - POSITIVE
		if (flagPosition >= 1f) {
			flagPosition = 1f;
			
			if (!owned) {
				owned = true;
				
				if (faction == (int)Factions.PLAYER) {
					everOwnedByPlayer = true;
					
					// UpdateTick measures from lastTick, so the first payout comes a full interval
					// after capture.
					lastTick = Time.time; //hack, so doesn't tick immediately
					
				}
				levelEngine.Event_POITaken(this);
			}
		}
		
		//CHANGE OWNER - NEGATIVE
		if (flagPosition <= 0f) {
			flagPosition = 0f;
			
			if (owned) {
				// The event gets the losing owner before owner is cleared.
				levelEngine.Event_POILost(this, owner);
			}
			owner = (int)Factions.UNOWNED;
			owned = false;
		}
	}
	   
	public void AnimateText(string text, Color color, float yOffset = 0f) {
        //move along with POI
		var posOff = new Vector2(0, -1.5f + yOffset);
		var pos = map.MapToReal((mapPosition + posOff), -10000f);
		var vText = MEVisualFX.CreateVisual<VisualFXText>(null, pos, 3f);
		vText.SetText(text, color, new Vector2(6.5f, 6.5f));
		vText.moving = true;
		vText.moveSpeed = 1f;
	}
	
	public void UpdateFlag() {
		// A flag position from 0 to 1 maps to a height from 0 to 1.1, so 0.5 gives 0.55; clips are
		// replayed only when they change, so the animation does not restart on every call.
		var flagHeight = flagPosition * 1.1f;
		var posAdd = new Vector3(0, flagHeight, 0);
		var pos = flagTranslation + posAdd;
		flagSprite.transform.localPosition = pos;
		if (owned && owner == (int)Factions.PLAYER) {
			if (flagSprite.CurrentClip == null || flagSprite.CurrentClip.name != "Owned") {
				flagSprite.Play("Owned");
			}
		}
		else {
			if (flagSprite.CurrentClip == null || flagSprite.CurrentClip.name != "NotOwned") {
				flagSprite.Play("NotOwned");
			}
		}
	}
	
	public void SetSelected(bool selected) {
		this.selected = selected;
		if (selected) {
			poiSprite.color = new Color(0.5f,0.5f,1,1);
		} else {
			poiSprite.color = new Color(1,1,1,1);
		}
	}
	
	/// <summary>
	/// Only a player-owned pharos pays: every _hopeTick seconds it adds _hopePerTick to the
	/// player's spawner and floats the amount as text.
	/// </summary>
	public void UpdateTick() {
		if (!isOwnedByPlayer()) return;
		if (type == _pharosName && Time.time-lastTick >= _hopeTick) {
			lastTick = Time.time;
			levelEngine.factions[(int)Factions.PLAYER].playerSpawner.AddResources(_hopePerTick);
			AnimateText("" + _hopePerTick.ToString() + "\u008E", Color.white, 1f);
		}
	}
	
	public bool isOwnedByPlayer() {
		if (owned && owner == (int)Factions.PLAYER) return true;
		return false;
	}
	
	public void ChangeType(string newType) {
		type = newType;
		Init_poiSprite();
	}
	
	private float _hopePerTick=2f;
	private float _hopeTick=5f; //hope ticks at 5s
	
	/// <summary>
	/// Time.time minus float.MaxValue is negative, so nothing ticks until a player capture sets
	/// this.
	/// </summary>
	float lastTick = float.MaxValue;
	
	public string GetDescription() {
		string description = string.Empty;
		if (type == _campName) {
			description="Provides supply, can be upgraded";
        }
        else if (type == _pharosName) {
			description="Provides hope regen and supply";
		}
		else if (type == _largeCampName) {
			description="Provides more supply";
		}
		return description;
	}
	
	public string GetDisplayName() {
		string displayName=string.Empty;
		if (type == _campName) {
			displayName="Camp";
		}
		else if (type == _pharosName) {
			displayName="Pharos";
		}
		else if (type == _largeCampName) {
			displayName="Command Post";
		}
		return displayName;
	}
	
	public float GetPlayerSupplyBonus() {
		// A command post gives 4, a pharos gives 1, and a camp or any other type gives 0.
		if (!isOwnedByPlayer()) return 0f; //dont give bonus if not owned
		if (type == _campName) {
			return 0f;
		}
		else if (type == _pharosName) {
			return 1f;
		}
		else if (type == _largeCampName) {
			return 4f;
		}
		return 0f;
	}
}
