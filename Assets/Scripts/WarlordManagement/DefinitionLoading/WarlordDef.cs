/*
 * Builds the game's hard-coded warlord catalogue. It also loads campaign acts and battles from an
 * XML text resource into CampaignActDef and CampaignBattleDef lists, and drives the menus that
 * show them. ActFlag places a flag per act on the map and opens the campaign window on tap;
 * ActWindow fills its labels and passes the act to BattleMenu, which builds one BattleChoice per
 * battle and starts the chosen one. BattleMenuModeSelector toggles normal (0) and hardcore (1) and
 * writes the choice to MEOutOfGame.difficultyMode. CampaignManager.LoadDefinitions must run before
 * IndexOfAct, which the battle menu relies on, because campaignActs stays null until then.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

public static class EnumerableExtension{
	/// <summary>
	/// Returns the item with the smallest key using a strict less-than, so ties keep the first one;
	/// for keys 3, 1, 1 it returns the second item. An empty source, or one whose keys are all
	/// float.MaxValue or NaN, yields default(TSource).
	/// </summary>
	public static TSource MinBy<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector) {
         float min = float.MaxValue;
		 TSource r = default(TSource);
		 foreach(TSource item in source){
			float key = selector(item);
			if(key < min){
				min = key;
				r = item;
			}
		 }
		 return r;
	}
}
public class WarlordDefinition {
	public string id;
	public string name;
	public string unlockText;
	public string unlockBattle;
	public string className;
	public string desc;
	public int itemStorageSlot;
	public int displayOrder;
	/// <summary>
	/// Factory that builds the hero for a given UnitManager and owner number.
	/// </summary>
	public Func<UnitManager,int, MEHero> CreateInstance;
	public List<WarlordAbilityDefinition> abilities;
}

public class WarlordAbilityDefinition{
	public string id;
	public string name;
	public string desc;
	/// <summary>
	/// Parameterless factory; each call returns a new ability object.
	/// </summary>
	public Func<MEHeroAbility> CreateInstance;
}

public static class WarlordDef {
	/// <summary>
	/// Filled once by the static constructor before first use, keyed by each definition's id.
	/// </summary>
	public static Dictionary<string, WarlordDefinition> warlords;
	static WarlordDef() {
		Dictionary<string, WarlordDefinition> definitions = new Dictionary<string, WarlordDefinition>();
		// Dictionary.Add throws on a duplicate key, so a repeated id would make the static
		// constructor fail and every later access to WarlordDef throw TypeInitializationException.
		// In each ability list the first MEHeroAbility argument matches the entry's position, 0 to
		// 2.
		definitions.Add("Beunor", new WarlordDefinition(){
			id = "Beunor",
			name = "Beunor",
			unlockText = "Act I",
			unlockBattle = "c1-5",
			className = "Ranger",
			desc = "As the last descendant of the Champions of the Firstmold, Beunor was born with the burden of glorified battles fought and won during Aldfarnian's darkest age. Sacrificing his destiny to protect the Ilsenthar throne, wherever Beunor goes the winds follow with songs of his heroic endeavours.",
			itemStorageSlot = 200,
			displayOrder = 1,
			CreateInstance = (UnitManager um, int owner) => new HeroBeunor(um, owner),
			abilities = new List<WarlordAbilityDefinition>(){
				new WarlordAbilityDefinition(){id = "BladeFury", name = "Blade Fury", desc = "Slashes his blades damaging all nearby enemies",
					CreateInstance = () => new MEHeroAbility(0, "BladeFury", 5f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "Resolve", name = "Resolve", desc = "Beunor and nearby allies are healed and gain increased movement and attack speed",
					CreateInstance = () => new MEHeroAbility(1, "Resolve", 21f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "Nemesis", name = "Nemesis", desc = "Engages in one-on-one combat with selected target, delivering a series of deadly blows",
					CreateInstance = () => new MEHeroAbility(2, "Nemesis", 17f, AbilityTarget.TargetsUnit){range = 7f}}
			}
		});
		definitions.Add("Ilmari", new WarlordDefinition(){
			id = "Ilmari",
			name = "Ilmari",
			unlockText = "Act I",
			unlockBattle = "c1-5",
			className = "Wizard of Light",
			desc = "Expelled from arcane studies at an early age due to a lack of discipline, Ilmari did not grudge against Aldfarne, but has instead challenged it, to become a wizard powerful in manipulating forces of light and fire. When Aldfarne began to fear him, he risked himself and helped the people fend off the northern fiends. Ilmari won over the people and is now a hero of time.",
			itemStorageSlot = 300,
			displayOrder = 2,
			CreateInstance = (UnitManager um, int owner) => new HeroIlmari(um, owner),
			abilities = new List<WarlordAbilityDefinition>(){
				new WarlordAbilityDefinition(){id = "InfuseFlames", name = "Infuse Flames", desc = "Infuses his staff with essence of flames, making attacks explode on impact and damage nearby foes",
					CreateInstance = () => new MEHeroAbility(0, "InfuseFlames", 9f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "PurifyingLight", name = "Purifying Light", desc = "Removes harmful effects from nearby allies and provides magical and physical resistance",
					CreateInstance = () => new MEHeroAbility(1, "PurifyingLight", 19f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "IlmarisEdict", name = "Ilmari's Edict", desc = "Damages, stuns and makes targetted foe very vulnerable to all attacks",
					CreateInstance = () => new MEHeroAbility(2, "IlmarisEdict", 17f, AbilityTarget.TargetsUnit){range = 8f}}
			}
		});
		definitions.Add("Morrhos", new WarlordDefinition(){
			id = "Morrhos",
			name = "Morrhos",
			unlockText = "Act II",
			unlockBattle = "c2-5",
			className = "Warrior King",
			desc = "'Will of the Mountain' Morrhos courageously stood against the enemy when others succumbed, and single-handedly trashed the Troll army assaulting Helogrim. He became a living legend. With only pride thicker than his skull, Morrhos roared his oath to freedom and took off to roam the land, fighting evil wherever he finds it.",
			itemStorageSlot = 400,
			displayOrder = 3,
			CreateInstance = (UnitManager um, int owner) => new HeroMorrhos(um, owner),
			abilities = new List<WarlordAbilityDefinition>(){
				new WarlordAbilityDefinition(){id = "Slam", name = "Slam", desc = "Slams his shield and weapon damaging and dazing all nearby foes",
					CreateInstance = () => new MEHeroAbility(0, "Slam", 8f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "BodyOfStone", name = "Body of Stone", desc = "Morrhos and nearby allies gain increased armor greatly. Melee units' attack damage is increased",
					CreateInstance = () => new MEHeroAbility(1, "BodyOfStone", 19f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "WillOfTheMountain", name = "Will of the Mountain", desc = "Summons the will of the mountain, increasing his resistance to all damage and making him much stronger",
					CreateInstance = () => new MEHeroAbility(2, "WillOfTheMountain", 26f, AbilityTarget.TargetsNone)}
			}
		});
		definitions.Add("Aleana", new WarlordDefinition(){
			id = "Aleana",
			name = "Aleana",
			unlockText = "Act III",
			unlockBattle = "c3-5",
			className = "Huntress",
			desc = "Suffered to see her family slaughtered by the Greenskins at the gates of Aldz Ingarn, Aleana returned to Aldfarne and dedicated her life to the art of bounty hunting. When fate decided to clash Aleana against her wrongdoers , she got her revenge, saving many lives in the process. For her marvelous feat, she was blessed with the title of Warlord.",
			itemStorageSlot = 500,
			displayOrder = 4,
			CreateInstance = (UnitManager um, int owner) => new HeroAleana(um, owner),
			abilities = new List<WarlordAbilityDefinition>(){
				new WarlordAbilityDefinition(){id = "Multishot", name = "Multishot", desc = "Shoots several arrows simultaneously at closest foes.",
					CreateInstance = () => new MEHeroAbility(0, "Multishot", 6f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "ElvenDiscipline", name = "Elven Discipline", desc = "Aleana and nearby allies gain increased critical chance. Ranged units' attack range is increased.",
					CreateInstance = () => new MEHeroAbility(1, "ElvenDiscipline", 19f, AbilityTarget.TargetsNone)},
				new WarlordAbilityDefinition(){id = "DeadlyAim", name = "Deadly Aim", desc = "Long range deadly shot dealing high damage and dazing selected target.",
					CreateInstance = () => new MEHeroAbility(2, "DeadlyAim", 17f, AbilityTarget.TargetsUnit){range = 12f}}
			}
		});
		// Assigning the finished local only at the end means the public field never refers to a
		// half-built dictionary.
		warlords = definitions;
	}
}

/// <summary>
/// Map flag for one campaign act; InitFromAct must run first because Update reads mapHolder and
/// myAct.
/// </summary>
public class ActFlag : UnityEngine.MonoBehaviour {
	public CampaignActDef myAct;
	public UISprite mySprite;
	public float posX;
	public float posY;
	public UnityEngine.GameObject mapHolder;
	void Start(){
	}
	void OnEnable(){
		// Subscribing here and unsubscribing in OnDisable keeps inactive or destroyed flags from
		// receiving tap events.
		EasyTouch.On_SimpleTap += this.SimpleTap;
	}
	void OnDisable(){
		EasyTouch.On_SimpleTap -= this.SimpleTap;
	}
	void Update(){
		// Recomputes position every frame from the act's stored coordinates times the map holder's
		// scale, so the flag follows map zoom; posX 100 with scale.x 1.5 gives localPosition.x
		// 150.
		UnityEngine.Vector3 scale = this.mapHolder.transform.localScale;
		this.gameObject.transform.localPosition = new UnityEngine.Vector3(scale.x * this.posX, scale.y * this.posY, 0.0f);
	}
	public void InitFromAct(CampaignActDef cad, PlayerState.ActState state, UnityEngine.GameObject mapHolder){
		this.mapHolder = mapHolder;
		this.myAct = cad;
		this.posX = this.myAct.posX;
		this.posY = this.myAct.posY;
		// Locked, Completed and CompletedHardcore get their own sprites; Active and any other
		// state fall through to the active flag.
		if(state == PlayerState.ActState.Locked){
			this.mySprite.spriteName = "FlagLocked";
		}
		else if(state == PlayerState.ActState.Completed){
			this.mySprite.spriteName = "FlagDone";
		}
		else if(state == PlayerState.ActState.CompletedHardcore){
			this.mySprite.spriteName = "FlagDoneHardcore";
		}
		else{
			this.mySprite.spriteName = "FlagActive";
		}
		// Only Completed and Active flags get a highlight id; it matches the id cleared in
		// SimpleTap.
		if(state == PlayerState.ActState.Completed || state == PlayerState.ActState.Active){
			Highlight highlight = this.GetComponent<Highlight>();
			if(highlight != null){
				highlight.id = "_ActFlag_" + cad.id;
				highlight.UpdateState();
			}
		}
		// The fixed scale is set before StartTween, which reads it, so an active flag pulses
		// between 110 and 132.
		this.mySprite.transform.localScale = new UnityEngine.Vector3(110.0f, 110.0f, 1.0f);
		this.gameObject.SetActive(true);
		if(state == PlayerState.ActState.Active){
			this.StartTween();
		}
	}
	void StartTween(){
		// Reuses an existing TweenScale so repeated initialisation does not add extra components.
		TweenScale tween = this.gameObject.GetComponent<TweenScale>();
		if(tween == null){
			tween = this.gameObject.AddComponent<TweenScale>();
		}
		tween.from = this.gameObject.transform.localScale;
		tween.to = this.gameObject.transform.localScale * 1.2f;
		tween.style = UITweener.Style.PingPong;
		tween.method = UITweener.Method.EaseIn;
		tween.duration = 0.4f;
		tween.delay = 0.4f;
		tween.Play(true);
		tween.Reset();
	}
	void SimpleTap(Gesture gest){
		// EasyTouch sends every tap to all subscribers, so each flag ignores taps whose picked
		// object is not its own sprite.
		if(gest.pickObject != this.mySprite.gameObject){
			return;
		}
		HighlightManager.Clear("_ActFlag_" + this.myAct.id);
		MEOutOfGame.instance.OpenCampaignWindow(this.myAct);
	}
}
public class ActWindow : UnityEngine.MonoBehaviour {
	CampaignActDef myAct;
	public UILabel actName;
	public UILabelPrintText actStory;
	public UISprite artworkSprite;
	public BattleMenu battleMenu;
	void Start(){
	}
	public void SetAct(CampaignActDef act){
		this.myAct = act;
		this.UpdateActData();
	}
	/// <summary>
	/// Requires myAct, which SetAct sets; the artwork sprite name is the act id plus "Artwork",
	/// e.g. "act1" becomes "act1Artwork".
	/// </summary>
	public void UpdateActData(){
		this.actName.text = this.myAct.actName;
		this.actStory.text = this.myAct.storyLine;
		this.artworkSprite.spriteName = this.myAct.id + "Artwork";
		this.battleMenu.InitFromAct(this.myAct);
	}
	public void OnCloseButtonClicked(){
		// Only deactivates the window, so its BattleMenu and choices stay alive until the next
		// InitFromAct rebuilds them.
		this.gameObject.SetActive(false);
	}
}
public class BattleChoice : UnityEngine.MonoBehaviour {
	bool selected = false;
	public UILabel titleLabel;
	public UILabel completedLabel;
	public UISprite selectedSprite;
	public int index;
	PlayerState.BattleState state;
	void Start(){
	}
	void OnEnable(){
		// Single and double taps both go to OnSimpleTap, which ignores the isDouble flag.
		EasyTouchExt.On_TapOrDoubleTap += this.OnSimpleTap;
	}
	void OnDisable(){
		EasyTouchExt.On_TapOrDoubleTap -= this.OnSimpleTap;
	}
	void OnSimpleTap(Gesture gest, bool isDouble){
		if(gest.pickObject != this.gameObject){
			return;
		}
		// Calls OnChoiceClicked on components of this object and its ancestors. BattleMenu reads
		// the BattleChoice component, while BattleMenuModeSelector checks the object's name;
		// without a receiver nothing happens.
		this.gameObject.SendMessageUpwards("OnChoiceClicked", this.gameObject, UnityEngine.SendMessageOptions.DontRequireReceiver);
	}
	public void SetTitle(string title){
		this.titleLabel.text = title;
	}
	public void SetSelected(bool selected){
		// Keeps the flag and the visibility of the selection sprite in step.
		this.selected = selected;
		this.selectedSprite.gameObject.SetActive(selected);
	}
	public bool Selected(){
		return this.selected;
	}
	public void SetState(PlayerState.BattleState state){
		this.state = state;
		// Completed is green, Active is yellow and starts a pulse, and every other state is gray.
		if(state == PlayerState.BattleState.Completed){
			this.titleLabel.color = UnityEngine.Color.green;
		}
		else if(state == PlayerState.BattleState.Active){
			this.titleLabel.color = UnityEngine.Color.yellow;
			this.StartTween();
		}
		else{
			this.titleLabel.color = UnityEngine.Color.gray;
		}
	}
	public PlayerState.BattleState GetState(){
		return this.state;
	}
	void StartTween(){
		// Pulses the title label between its current scale and 1.05 times it over 0.4 seconds,
		// reusing any existing TweenScale.
		TweenScale tween = this.titleLabel.gameObject.GetComponent<TweenScale>();
		if(tween == null){
			tween = this.titleLabel.gameObject.AddComponent<TweenScale>();
		}
		tween.from = this.titleLabel.gameObject.transform.localScale;
		tween.to = this.titleLabel.gameObject.transform.localScale * 1.05f;
		tween.style = UITweener.Style.PingPong;
		tween.method = UITweener.Method.Linear;
		tween.duration = 0.4f;
		tween.Reset();
		tween.Play(true);
	}
	public void SetCompleted(int state){
		// BattleMenu passes 2 for a hardcore completion, 1 for a normal one and 0 otherwise.
		// Values other than 0, 1 and 2 leave the label unchanged.
		if(state == 0){
			this.completedLabel.text = string.Empty;
		}
		else if(state == 1){
			this.completedLabel.text = "\u0093";
		}
		else if(state == 2){
			this.completedLabel.text = "\u0094";
		}
	}
}
public class BattleMenu : UnityEngine.MonoBehaviour {
	public UIGrid grid;
	public BattleChoice battleChoicePrefab;
	public UILabel battleInfo;
	public BattleMenuModeSelector battleMenuModeSelector;
	public UIPanel battleInfoPanel;
	/// <summary>
	/// Built in the same order as myAct.battles, so a choice's index is also its battle's index;
	/// UpdateBattleInfo and OnIconButtonClicked rely on this.
	/// </summary>
	private List<BattleChoice> choices = new List<BattleChoice>();
	public int currentSelected = -1;
	public CampaignActDef myAct;
	void Start(){
	}
	void ClearChoices(){
		foreach(BattleChoice item in this.choices){
			// Destroy takes effect at the end of the frame, but the list is cleared at once so
			// indexes restart at 0.
			UnityEngine.Object.Destroy(item.gameObject);
		}
		this.choices.Clear();
	}
	public void InitFromAct(CampaignActDef act){
		this.myAct = act;
		int count = 0;
		// Reset before the rebuild so SelectChoice does not try to deselect an index from the old,
		// cleared list.
		this.currentSelected = -1;
		int firstActive = -1;
		this.ClearChoices();
		foreach (CampaignBattleDef battle in this.myAct.battles){
			BattleChoice battleChoice = UnityEngine.Object.Instantiate(this.battleChoicePrefab) as BattleChoice;
			battleChoice.SetTitle(battle.battleName);
			battleChoice.index = count;
			CampaignManager campaignManager = MEOutOfGame.instance.campaignManager;
			// The battle's state depends on its act's position in the campaign, found through
			// CampaignManager.IndexOfAct.
			PlayerState.BattleState battleState = MEOutOfGame.instance.playerState.GetBattleState(battle.id, campaignManager.IndexOfAct(act.id), campaignManager);
			battleChoice.SetState(battleState);
			PlayerData_Battle playerBattle = MEOutOfGame.instance.playerState.GetPlayerBattle(battle.id);
			if(playerBattle.completedHardcore){
				battleChoice.SetCompleted(2);
			}
			else if(playerBattle.completed){
				battleChoice.SetCompleted(1);
			}
			else{
				battleChoice.SetCompleted(0);
			}
			// Remembers only the first Active battle; with states Completed, Active, Locked it
			// stores 1.
			if(firstActive == -1 && battleState == PlayerState.BattleState.Active){
				firstActive = count;
			}
			this.choices.Add(battleChoice);
			count++;
			GameObjectExt.AttachAndNormalize(battleChoice.gameObject, this.grid.gameObject);
		}
		// Asks the grid to lay out the newly attached choices.
		this.grid.repositionNow = true;
		// Selects the first active battle, or the last one when none is active. With no battles
		// count is 0, so SelectChoice(-1) indexes choices with -1 and throws.
		if(firstActive != -1){
			this.SelectChoice(firstActive);
		}
		else{
			this.SelectChoice(count - 1);
		}
	}
	public void SelectChoice(int index){
		// Deselects the previous choice first so only one selection sprite is visible; index must
		// be valid for choices.
		if(this.currentSelected != -1){
			this.choices[this.currentSelected].SetSelected(false);
		}
		this.currentSelected = index;
		this.choices[this.currentSelected].SetSelected(true);
		this.UpdateBattleInfo();
	}
	void UpdateBattleInfo(){
		CampaignBattleDef battle = this.myAct.battles[this.currentSelected];
		this.battleInfo.text = battle.battleName + "\n\nYour High Score: " + MEOutOfGame.instance.playerState.GetPlayerBattle(battle.id).score.ToString();
		// The hardcore option is offered only once this battle counts as completed.
		if(MEOutOfGame.instance.playerState.BattleCompleted(battle)){
			this.battleMenuModeSelector.SetHardcoreState(true);
		}
		else{
			this.battleMenuModeSelector.SetHardcoreState(false);
		}
		// Turning the panel off and on runs OnDisable and OnEnable again on the panel's
		// components.
		this.battleInfoPanel.gameObject.SetActive(false);
		this.battleInfoPanel.gameObject.SetActive(true);
	}
	public void OnChoiceClicked(UnityEngine.GameObject go){
		BattleChoice choice = go.GetComponent<BattleChoice>();
		// Locked battles cannot be selected and play no sound.
		if(choice.GetState() == PlayerState.BattleState.Locked){
			return;
		}
		this.SelectChoice(choice.index);
		SoundPlayer.instance.PlaySound("UI", "MissionButtonTap", 1f, false);
	}
	public void OnIconButtonClicked(IconButton btn){
		HighlightManager.Clear("_ActWindow_Fight");
		// Hides the parent object and clears the fight highlight before the battle starts.
		this.gameObject.transform.parent.gameObject.SetActive(false);
		CampaignBattleDef battle = this.myAct.battles[this.currentSelected];
		MEOutOfGame.instance.StartBattle(battle);
	}
}
public class BattleMenuModeSelector : UnityEngine.MonoBehaviour {
	public BattleChoice modeNormal;
	public BattleChoice modeHardcore;
	public UISprite battleInfoBG;
	public UnityEngine.ParticleSystem hcModeFX;
	public UnityEngine.GameObject hardcoreLock;
	/// <summary>
	/// Starts at -1 so the first SetMode call always applies its mode.
	/// </summary>
	private int mode = -1;
	private UnityEngine.Color _colorNormal = UnityEngine.Color.white;
	private UnityEngine.Color _colorHC = UnityEngine.Color.red;
	public UILabel hcLabel;
	bool hardcoreEnabled = false;
	void Start(){
		// Applies the stored difficulty without a colour tween.
		this.SetMode(MEOutOfGame.difficultyMode, false);
	}
	void OnEnable(){
		this.UpdateHighlightState();
	}
	void UpdateHighlightState(){
		// The highlight id differs depending on whether hardcore can currently be chosen.
		Highlight highlight = this.GetComponentInChildren<Highlight>();
		if(highlight != null){
			if(!this.hardcoreEnabled){
				highlight.id = "modeselector.hardcore.disabled";
			}
			else{
				highlight.id = "modeselector.hardcore";
			}
			highlight.UpdateState();
		}
	}
	UnityEngine.Color GetModeColor(int mode){
		if(mode == 0){
			return this._colorNormal;
		}
		// Every mode other than 0, including the initial -1, uses the hardcore colour.
		return this._colorHC;
	}
	void OnChoiceClicked(UnityEngine.GameObject go){
		// Switches only when the mode would change; hardcore also needs hardcoreEnabled and the
		// unlocked feature.
		if(go.name == "ModeNormal" && this.mode != 0){
			this.SetMode(0, true);
			SoundPlayer.instance.PlaySound("UI", "SelectModeNormal", 1f, false);
		}
		else if(this.hardcoreEnabled && go.name == "ModeHardcore" && this.mode != 1 && PlayerState.instance.FeatureUnlocked("HardcoreMode")){
			this.SetMode(1, true);
			SoundPlayer.instance.PlaySound("UI", "SelectModeHardcore", 1f, false);
			HighlightManager.Clear("modeselector.hardcore");
		}
	}
	public void SetHardcoreState(bool state){
		this.hardcoreEnabled = state;
		// A locked feature overrides the requested state, so hardcore stays off until it is
		// unlocked.
		if(!PlayerState.instance.FeatureUnlocked("HardcoreMode")){
			this.hardcoreEnabled = false;
		}
		if(!this.hardcoreEnabled){
			// Disabling hardcore forces normal mode without a tween and greys the hardcore label.
			this.SetMode(0, false);
			this.modeHardcore.titleLabel.color = UnityEngine.Color.gray;
			this.hardcoreLock.SetActive(true);
		}
		else{
			this.modeHardcore.titleLabel.color = new UnityEngine.Color(0.70980394f, 0.10980392f, 0.10980392f);
			this.hardcoreLock.SetActive(false);
		}
		this.UpdateHighlightState();
	}
	public void SetMode(int mode, bool tween){
		// A no-op when the mode is unchanged; otherwise the new mode is also written to
		// MEOutOfGame.difficultyMode.
		if(this.mode != mode){
			int previousMode = this.mode;
			this.mode = mode;
			MEOutOfGame.difficultyMode = this.mode;
			if(mode == 0){
				this.modeHardcore.SetSelected(false);
				this.modeNormal.SetSelected(true);
			}
			else{
				this.modeHardcore.SetSelected(true);
				this.modeNormal.SetSelected(false);
				this.hcModeFX.gameObject.SetActive(true);
				this.hcModeFX.Play(true);
				this.battleInfoBG.color = UnityEngine.Color.red;
			}
			// With a tween the background fades from the previous mode's colour; without one it is
			// set at once. SetMode(0, true) from -1 fades from red to white.
			if(tween){
				this.StartTween(previousMode, mode);
			}
			else{
				this.battleInfoBG.color = this.GetModeColor(mode);
			}
		}
	}
	public void StartTween(int mode1, int mode2){
		// TweenColor.Begin starts the tween, and setting from and to afterwards makes it start
		// from the old mode's colour rather than the current one.
		TweenColor tween = TweenColor.Begin(this.battleInfoBG.gameObject, 0.7f, this.GetModeColor(mode2));
		tween.from = this.GetModeColor(mode1);
		tween.to = this.GetModeColor(mode2);
		tween.method = UITweener.Method.EaseOut;
		tween.Play(true);
	}
}
public class CampaignBattleDef {
	public string id;
	public string battleName;
	public string mapName;
	public float difficultyLevel;
	public float aiMonsterPower;
	public string battleStory;
	public float HardcoreAIMonsterPower;
	public int indexInAct;
	public CampaignActDef myAct;
	public string firstTimeWinLoot = string.Empty;
}
public class CampaignActDef {
	public string id;
	public string actName;
	public float posX;
	public float posY;
	public string artworkTexture;
	public string storyLine;
	public List<CampaignBattleDef> battles;
	public int actIndex;
	/// <summary>
	/// Linear search returning the first matching index, or -1 when none matches.
	/// </summary>
	public int IndexOfBattle(string battleID){
		for(int i = 0; i < this.battles.Count; i++)
		{
			if(this.battles[i].id == battleID){
				return i;
			}
		}
		return -1;
	}
}
public class CampaignManager {
	public List<CampaignActDef> campaignActs;
	/// <summary>
	/// Resources path without a file extension, as Resources.Load expects.
	/// </summary>
	private string _campaignDefFileName = "Campaign/CampaignDef";
	private string _localFileName = "CampaignDef.xml";
	/// <summary>
	/// Returns the first act with the id, or -1; campaignActs must already be loaded.
	/// </summary>
	public int IndexOfAct(string actID){
		for(int i = 0; i < this.campaignActs.Count; i++){
			if(this.campaignActs[i].id == actID){
				return i;
			}
		}
		return -1;
	}
	public void LoadDefinitions(){
		// If the resource is missing, the "as" cast yields null and reading asset.text throws.
		UnityEngine.TextAsset asset = UnityEngine.Resources.Load(this._campaignDefFileName, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
		this.LoadCampaign(asset.text);
	}
	void LoadCampaign(string data){
		// XDocument.Parse throws on malformed XML. The list is replaced before parsing acts, so a
		// failure in LoadAct leaves it holding only the acts loaded so far.
		XDocument doc = XDocument.Parse(data);
		this.campaignActs = new List<CampaignActDef>();
		// Finds act elements at any depth under campaignDef; their order gives actIndex, so
		// campaignActs[i].actIndex equals i.
		IEnumerable<XElement> actElements = doc.Descendants("campaignDef").Descendants("act");
		int n = 0;
		foreach (XElement actElement in actElements){
			this.campaignActs.Add(this.LoadAct(actElement, n));
			n++;
		}
	}
	CampaignActDef LoadAct(XElement el, int index){
		CampaignActDef act = new CampaignActDef();
		XMLReader.ReadAttribute(el, "id", ref act.id);
		XMLReader.ReadAttribute(el, "actName", ref act.actName);
		XMLReader.ReadAttribute(el, "posX",ref act.posX);
		XMLReader.ReadAttribute(el, "posY",ref act.posY);
		XMLReader.ReadAttribute(el, "artworkTexture", ref act.artworkTexture);
		XMLReader.ReadAttribute(el, "storyLine", ref act.storyLine);
		act.actIndex = index;
		// Collects battle elements at any depth inside this act, in document order.
		IEnumerable<XElement> battleElements = el.Descendants("battle");
		act.battles = new List<CampaignBattleDef>();
		int n = 0;
		foreach (XElement battleElement in battleElements){
			act.battles.Add(this.LoadBattle(battleElement, act, n));
			n++;
		}
		return act;
	}
	CampaignBattleDef LoadBattle(XElement el, CampaignActDef act, int index){
		CampaignBattleDef battle = new CampaignBattleDef();
		XMLReader.ReadAttribute(el, "id", ref battle.id);
		XMLReader.ReadAttribute(el, "battleName", ref battle.battleName);
		XMLReader.ReadAttribute(el, "mapName",ref battle.mapName);
		XMLReader.ReadAttribute(el, "difficultyLevel",ref battle.difficultyLevel);
		XMLReader.ReadAttribute(el, "aiMonsterPower",ref battle.aiMonsterPower);
		XMLReader.ReadAttribute(el, "firstTimeWinLoot",ref battle.firstTimeWinLoot);
		XMLReader.ReadAttribute(el, "battleStory",ref battle.battleStory);
		XMLReader.ReadAttribute(el, "HardcoreAIMonsterPower",ref battle.HardcoreAIMonsterPower);
		// The field starts at 0, so any battle left with difficultyLevel 0 aborts the whole
		// campaign load with an exception naming the battle.
		if(battle.difficultyLevel == 0f){
			throw new System.Exception("Invalid difficulty level for battle :" + battle.id);
		}
		// Back-link to the act and the battle's position within it.
		battle.myAct = act;
		battle.indexInAct = index;
		return battle;
	}
}
public class HardcoreLockLabel : UnityEngine.MonoBehaviour {
	private UILabel myLabel;
	void Awake(){
		// Cached in Awake so it is ready before OnEnable runs.
		this.myLabel = this.GetComponent<UILabel>();
	}
	void OnEnable(){
		// Explains which condition blocks hardcore: once the feature is unlocked, the battle still
		// needs a normal completion.
		if(PlayerState.instance.FeatureUnlocked("HardcoreMode")){
			this.myLabel.text = "Finish on normal first!";
		}
		else{
			this.myLabel.text = "Unlocks after 4-1";
		}
	}
}
public class ChooseLevel : UnityEngine.MonoBehaviour {
	public ChooseLevelWindow chooseLevelWindowPrefab;
	void Start(){
	}
	void OnIconButtonClicked(IconButton ib){
		// Each click creates a new window; this component does not check for an existing one.
		UnityEngine.Object.Instantiate(this.chooseLevelWindowPrefab);
	}
}
public class ChooseLevelWindow : UnityEngine.MonoBehaviour {
	public UIGrid levelGrid;
	public LevelChooseButton chooseButtonPrefab;
	void Start(){
		// Parents the window under the camera of the first UIRoot and sets z to -100 after
		// resetting its scale.
		this.transform.parent = UIRoot.list[0].GetComponentInChildren<UnityEngine.Camera>().transform;
		this.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
		this.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -100f);
		// Offers every level up to one past the highest defeated one; maxLevelDefeated 3 gives
		// buttons 1 to 4, and 0 gives a single button.
		int maxLevel = MEOutOfGame.instance.playerState.data.maxLevelDefeated + 1;
		for(int n = 1; n <= maxLevel; n++){
			LevelChooseButton button = UnityEngine.Object.Instantiate(this.chooseButtonPrefab) as LevelChooseButton;
			button.levelLabel.text = n.ToString();
			GameObjectExt.AttachAndNormalize(button.gameObject, this.levelGrid.gameObject);
			// The level number travels in nID so OnIconButtonClicked can read it back.
			button.GetComponent<IconButton>().nID = n;
		}
		this.levelGrid.Reposition();
	}
	void OnIconButtonClicked(IconButton ib){
		// Stores the chosen level for the game to use and closes the window by destroying it.
		MEOutOfGame.nextLevelToPlay = (int)ib.nID;
		UnityEngine.Object.Destroy(this.gameObject);
	}
}
public class LevelChooseButton : UnityEngine.MonoBehaviour {
	public UILabel levelLabel;
}
