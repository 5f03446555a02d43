/*
 * Models one unit on the battlefield. It holds the unit's stats, health, timed effects and current
 * action, plus a tk2d sprite with a health bar and an effects text attached. UpdateLogic is the
 * decision step: it advances the action and effects, then moves the unit between the Mode states
 * (Fighting, Chase, Path, Idle) using spatial queries on unitManager, and turns steering forces
 * into a velocity through ApplyForce and GetCorrectedVelocity. Update then moves mapPosition by
 * that velocity and undoes the step if it hits the map or another unit. Every position write goes
 * through the mapPosition property, which keeps the spatial manager in sync. Damage runs from
 * ApplyDamage on the attacker through ReceiveDamage and ReduceHealth on the target, ending in Die.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MEUnit
{
    /// <summary>
    /// Passed as the y offset to map.PlaceInUnitLayer in UpdateWorldPosition whenever the sprite is
    /// placed from mapPosition.
    /// </summary>
    private float _unitSpriteYOffset = -0.2f;

    /// <summary>
    /// The numeric order matters. UpdateLogic tests mode &lt; Fighting, &lt; Chase and &lt; Path,
    /// and IsValidTarget accepts any mode below NoControl. Inserting or reordering values would
    /// silently change which units can switch state or be targeted.
    /// </summary>
    public enum Mode { Idle = 0, Path = 1, Chase = 2, Fighting = 3, ForceStop = 4, ForceMove = 5, SpecialAction = 6, NoControl = 7, Dying = 8, Dead = 9 };

    /// <summary>
    /// Updated every logic step by PerformActions and cleared once it reports ended. While set, its
    /// ApplyAddStats and ApplyMultStats take part in UpdateActiveStats.
    /// </summary>
    public MEUnitAction currentAction = null;    

    public Dictionary<string, string> WPOrders = null;

    public UnitManager unitManager;
    /// <summary>
    /// Faction 0 is treated as the friendly side: it gets friendlyColor, the objective-friendly
    /// outline and the hero health-bar height, and only faction 0 resumes an existing pathMover
    /// when idle. Faction 1 sprites start flipped and are also allowed to answer attacks while
    /// pathing.
    /// </summary>
    public int faction;

    //Imagery
    public tk2dAnimatedSprite gameObject;
    tk2dClippedSprite healthBar;
    tk2dSprite healthBarOutline;
    VisualFXText effectsBar;

    //Map Imagery
    Vector2 _mapPosition;
    /// <summary>
    /// Starts at float.MinValue on both axes, so no real map position equals it until it is
    /// assigned.
    /// </summary>
    public Vector2 lastPathMapPosition = new Vector2(float.MinValue, float.MinValue);

    //Logic Stats, Unchangeable
    float currentHealth;
    bool selected = false;
    public float xpLevel = 1;
    float objectiveScore = 0;

    //Logic used stats
    public bool selfDestructed = false;
    public Mode mode = Mode.Idle;
    tk2dSpriteCollectionData miscProps;

    //Healthbar Temp
    MELibrary library;
    public float nextRecalcLogic = float.MinValue;
    tk2dAnimatedSprite unitSelectSprite;
    /// <summary>
    /// Together with the next two fields, this caches the values the health bar was last laid out
    /// for. UpdateHealthBar compares against them to skip relayout, and the float.MinValue start
    /// forces the first layout.
    /// </summary>
    public float healthBarBasedOnModelScale = float.MinValue;
    public float lastObjectiveScoreUpdate = float.MinValue;
    public float lastHealthPct = float.MinValue;

    //update HealthBars Temp
    float lastHalfSecondTick = float.MinValue;

    //update logic temp
    Vector2 lastLogicMapPosition = Vector2.zero;
    Mode lastLogicUnitMode;
    bool isStuck = false;

    //UpdateAnimationsTemp
    float lastFixFacing = float.MinValue;
    /// <summary>
    /// Minimum seconds between automatic flips in FixFacing, so small sideways jitter cannot
    /// flicker the sprite every frame.
    /// </summary>
    float _minChangeFacingInterval = 0.3f;
    /// <summary>
    /// True when the last Update step was undone because the new position is not allowed on the
    /// map. Combined with isStuck, it triggers path recalculation in UpdateChase and
    /// CalculateVelocity_Path.
    /// </summary>
    bool mapHit = false;

    /// <summary>
    /// Added to this unit's enemy collision radius to form the spatial search radius in
    /// UnitMoveCollision, so neighbours with larger radii are still found.
    /// </summary>
    static float _eliminationDistanceAdd = 2.5f;

    //---Effects---
    List<MEUnitEffect> effects = new List<MEUnitEffect>();
    /// <summary>
    /// Concatenation of every effect's icon, rebuilt by RebuildIcons and shown through effectsBar.
    /// </summary>
    string effectIcons = string.Empty;

    //Wander
    public MEUnit attackTarget;
    /// <summary>
    /// UpdateFighting starts a new attack only after more than stats.attackSpeed seconds have
    /// passed since this time, so attackSpeed acts as seconds per attack. ResetLastAttackTime sets
    /// it back to float.MinValue so the next check fires immediately.
    /// </summary>
    float lastAttackTime = float.MinValue;
    public MEUnit chaseTarget;
    float _chaseForceWeight = 4f;
    float _distanceToEndChasePath = 1f;
    /// <summary>
    /// With the max value below, this bounds the random recalculation threshold for chase paths.
    /// </summary>
    float _chasePathRecalcIntervalMin = 5;
    float _chasePathRecalcIntervalMax = 9;
    float lastChasePathRecalc = float.MinValue;
    /// <summary>
    /// Set by SetChase. A forced chase skips the attack-range scan in UpdateLogic, ignores the 1.33
    /// × aggroRadius leash, and on losing its target walks a path to the last known position.
    /// </summary>
    bool forcedChase = false;
    /// <summary>
    /// When non-null, the chase follows a map path. When null, Chase_NoPathForce steers straight at
    /// the target.
    /// </summary>
    PathMover chasePathMover;
    /// <summary>
    /// Last known target position, refreshed each UpdateChase while the target lives. It is used as
    /// the destination after a forced chase loses its target.
    /// </summary>
    Vector2 chaseTargetPosition;
    /// <summary>
    /// Radius around a hit unit within which its own faction's units are gathered by
    /// CheckChaseAttacker. Towers use the larger value below.
    /// </summary>
    static float _defaultReactRadius = 4f;
    static float _defaultReactRadiusTower = 5.5f;
    float lastCheckChaseAttacker = float.MinValue;
    /// <summary>
    /// Idle anti-stacking is re-evaluated every _idleMoveDuration seconds, with the force
    /// multiplied by _idleMoveForceFactor.
    /// </summary>
    float lastIdleMoveStart = float.MinValue;
    float _idleMoveDuration = 0.2f;
    float _idleMoveForceFactor = 2f;

    //Path
    public PathMover pathMover;
    /// <summary>
    /// Limits path recomputation after a map collision to once every 3 seconds in
    /// CalculateVelocity_Path.
    /// </summary>
    float lastMapHitPathRecalc = float.MinValue;

    //Sound Effects
    static float _meleeClangChance = 0.3f;
    static float _rangeHitChance = 1f;
    static float _unitFightingClipsVolume = 0.5f;
    static float _unitCritVolume = 0.3f;

    public SpatialManager.SpatialInfo spatialInfo = null;

    //Stats
    public MEUnitStats baseStats = null;
    public MEUnitStats stats = null;

    /// <summary>
    /// Upper bound on a steering force's magnitude in ApplyForce, applied before dividing by
    /// inertia.
    /// </summary>
    float _maxForce = 10f;
    /// <summary>
    /// Radius of the spatial query used to look for units on a collision course.
    /// </summary>
    float _avoidanceVisionRange = 2f;
    /// <summary>
    /// IntersectTime extrapolates both units over this many seconds. With 1, a root of 0.5 means
    /// contact half a second ahead.
    /// </summary>
    float _futureTimeToCheckForIntersect = 1f;
    /// <summary>
    /// preferredVelocity accumulates steering and is capped at moveSpeed. actualVelocity is what
    /// Update integrates, after GetCorrectedVelocity has rotated it around predicted collisions.
    /// </summary>
    public Vector2 actualVelocity = Vector2.zero;
    public Vector2 preferredVelocity = Vector2.zero;

    /// <summary>
    /// ±60 degree rotations about the z axis, applied in the map plane to turn a blocked velocity
    /// aside.
    /// </summary>
    static Quaternion pos60 = Quaternion.AngleAxis(60f, Vector3.forward);
    static Quaternion neg60 = Quaternion.AngleAxis(-60f, Vector3.forward);
    /// <summary>
    /// 0 means not chosen yet, 1 means rotate with pos60 and 2 means with neg60. It is reset to 0
    /// when entering Chase or Path.
    /// </summary>
    int avoidDirection = 0;

    /// <summary>
    /// The order is required: stats must exist before the sprite (model name, scale), the sprite
    /// before the health bar (parent transform), and the health bar before the effects bar (its
    /// position is derived from the bar). The final StartClip overrides the Walk clip
    /// Init_UnitSprite may have started. mapPosition is not set here.
    /// </summary>
    public MEUnit(UnitManager unitManager, int faction, string type, float xpLevel)
    {
        this.unitManager = unitManager;
        this.faction = faction;
        library = unitManager.levelEngine.library;
        miscProps = library.miscPropsCollection;

        preferredVelocity = actualVelocity = Vector2.zero;
        this.xpLevel = xpLevel;
        Init_Stats(type);
        Init_UnitSprite();
        Init_UnitHealthBar();
        Init_UnitEffectsBar();

        StartClip("Idle");
    }

    /// <summary>
    /// All writes go through SetMapPosition, which re-registers the unit with the spatial manager.
    /// Assigning _mapPosition directly would leave spatial queries reporting the old position.
    /// </summary>
    public Vector2 mapPosition
    {
        get
        {
            return _mapPosition;
        }
        set
        {
            SetMapPosition(value);
        }
    }

    public void SetWPOrders(Dictionary<string, string> orders)
    {
        WPOrders = orders;
    }

    public void Destroy()
    {
        if (this.currentAction != null)
        {
            // The chained action is detached before the current action is ended.
            currentAction.chainedAction = null;
            currentAction.EndAction();
        }
        if (this.gameObject != null)
        {
            // The sprite object is destroyed after 0.15 seconds, while the bars below are
            // destroyed immediately even though they are its children.
            GameObject.Destroy(this.gameObject.gameObject, 0.15f);
        }
        if (this.healthBar != null)
        {
            GameObject.Destroy(this.healthBar.gameObject);        
        }
        if (this.healthBarOutline != null)
        {
            GameObject.Destroy(this.healthBarOutline.gameObject);
        }
        if (this.effectsBar != null)
        {
            GameObject.Destroy(this.effectsBar.gameObject);
        }
    }

    void Init_UnitEffectsBar()
    {
        // The effects text is attached to this unit. Its local position and scale are then
        // overwritten by UpdateEffectsBar.
        effectsBar = MEVisualFX.CreateVisual<VisualFXText>(this, new Vector2(-0f, 0.3f), 0);
        
        UpdateEffectsBar();
        
    }

    /// <summary>
    /// Places the text 0.65 local units under the health bar, divided by modelScale because it sits
    /// under the scaled sprite. For example, modelScale 2 gives 0.325 local, which is 0.65 on
    /// screen, and a local scale of 0.6 keeps the text at 1.2. It needs healthBar, so it must run
    /// after Init_UnitHealthBar.
    /// </summary>
    void UpdateEffectsBar() {
        Vector3 pos = effectsBar.transform.localPosition;
        effectsBar.transform.localPosition = new Vector3(pos.x, healthBar.transform.localPosition.y - 0.65f / stats.modelScale, pos.z);
        effectsBar.transform.localScale = new Vector3(1.2f / stats.modelScale, 1.2f / stats.modelScale, 1);
    }

    void Init_UnitHealthBar()
    {
        healthBar = GameObject.Instantiate(LevelEngine.instance.library.healthBarPrefab) as tk2dClippedSprite;
        // The clip rectangle starts at full size; UpdateHealthBar later narrows clipTopRight.x to
        // the health fraction.
        healthBar.clipBottomLeft = Vector2.zero;
        healthBar.clipTopRight = Vector2.one;
        // Both bar sprites hang under the unit sprite so they follow it. Their sizes are therefore
        // divided by modelScale in UpdateHealthBar.
        healthBar.transform.parent = gameObject.transform;

        healthBarOutline = tk2dSprite.AddComponent(new GameObject(), miscProps, miscProps.GetSpriteIdByName("HealthBarOutline"));
        healthBarOutline.transform.parent = gameObject.transform;

        if (faction == 0)
        {
            healthBar.color = LevelEngine.friendlyColor;
        }
        else
        {
            healthBar.color = Color.red;
        }

        UpdateHealthBar();
    }

    void Init_UnitSprite()
    {        
        // The animation library is looked up by stats.modelName, so Init_Stats must already have
        // run.
        tk2dSpriteAnimation animationCollection = library.GetUnitAnimation(stats.modelName);
        gameObject = tk2dAnimatedSprite.AddComponent(new GameObject(), animationCollection, 0);
        gameObject.Library = animationCollection;
        gameObject.Build();

        if (faction == 1)
        {
            // Faction 1 starts mirrored relative to the default facing.
            gameObject.FlipX = !gameObject.FlipX;
        }

        UpdateUnitModel();
        // Parented to the map, so UpdateWorldPosition places it in map space.
        gameObject.transform.parent = unitManager.map.transform;

        if (stats.unitClass == MEUnitClass.Tower)
        {
            StartClip("Idle");
        }
        else
        {
            StartClip("Walk");
        }
    }

    public bool IsSelected()
    {
        return selected;
    }

    public void SetSelected(bool state)
    {
        selected = state;
        UpdateUnitModel();
    }

    /// <summary>
    /// Reapplies scale and tint from stats and shows or hides the selection marker. It is called on
    /// selection changes and by UpdateActiveStats whenever stats are rebuilt.
    /// </summary>
    void UpdateUnitModel()
    {
        gameObject.transform.localScale = new Vector3(stats.modelScale, stats.modelScale, 1f);
        gameObject.color = stats.modelColor;
        if (selected == true)
        {
            ShowUnitSelect();
        }
        else
        {
            HideUnitSelect();
        }
    }

    public void ShowUnitSelect()
    {
        // The selection marker is created once on first selection and afterwards only toggled
        // active.
        if (unitSelectSprite == null)
        {
            unitSelectSprite = GameObject.Instantiate(LevelEngine.instance.library.unitSelectPrefab) as tk2dAnimatedSprite;
            unitSelectSprite.gameObject.AttachAndNormalize(gameObject.gameObject);
            unitSelectSprite.gameObject.transform.Translate(new Vector3(0f, 0.1f, 1f));
            unitSelectSprite.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }

        unitSelectSprite.gameObject.SetActive(true);
    }

    public void HideUnitSelect()
    {
        if (unitSelectSprite != null)
        {
            unitSelectSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With endCurrent false, the previous action is replaced without EndAction being called. The
    /// new action gets its first Update at once, then stats are rebuilt so its modifiers apply
    /// immediately. action must not be null.
    /// </summary>
    public void StartAction(MEUnitAction action, bool endCurrent)
    {
        if (endCurrent == true && currentAction != null)
        {
            currentAction.EndAction();
        }
        currentAction = action;
        currentAction.SetUnit(this);
        currentAction.Update();
        UpdateActiveStats();
    }

    public void StartAction(MEUnitAction action)
    {
        StartAction(action, true);
    }

    public float GetObjectiveScore()
    {
        return objectiveScore;
    }

    public void SetObjectiveScore(float objectiveScore)
    {
        // A positive score keeps the health bar visible even at full health and switches the
        // outline to an objective sprite.
        this.objectiveScore = objectiveScore;
        UpdateHealthBar();
    }    

    /// <summary>
    /// Relayout happens whenever health is below full or the scale, objective score or health
    /// fraction differ from the cached values. Towers get a 1.5x wider bar and faction-0 heroes a
    /// 1.5x taller one. Example: currentHealth 30 and maxHealth 120 give healthPct 0.25, so
    /// clipTopRight.x becomes 0.25 and a quarter of the bar shows.
    /// </summary>
    public void UpdateHealthBar()
    {
        if (this.healthBar == null)
        {
            // Returning here also skips the visibility toggling below.
            return; //happens when we only create this but not the visual parts (subunits like wallparts do that)
        }
        float healthPct = currentHealth / stats.maxHealth;
        float extraHPScaleX = 1f;
        float extraHPScaleY = 1f;
        if (stats.unitClass == MEUnitClass.Tower)
        {
            extraHPScaleX = 1.5f;
        }
        if (faction == 0 && stats.unitClass == MEUnitClass.Hero)
        {
            extraHPScaleY = 1.5f;
        }
        if (healthPct < 1 || stats.modelScale != healthBarBasedOnModelScale || objectiveScore != lastObjectiveScoreUpdate || lastHealthPct != healthPct)
        {
            healthBarBasedOnModelScale = stats.modelScale;
            lastObjectiveScoreUpdate = objectiveScore;
            lastHealthPct = healthPct;

            string spriteOutlineName = "HealthBarOutline";
            if (objectiveScore > 0)
            {
                if (faction == 0)
                {
                    spriteOutlineName = spriteOutlineName + "_ObjectiveFriendly";
                }
                else
                {
                    spriteOutlineName = spriteOutlineName + "_ObjectiveEnemy";
                }
            }
            healthBarOutline.spriteId = miscProps.GetSpriteIdByName(spriteOutlineName);

            // Dividing by modelScale cancels the parent sprite's scale. For a tower at modelScale
            // 1, x = 1.5 / 1.3 ≈ 1.154 and y = 0.6.
            healthBar.transform.localScale = new Vector3((extraHPScaleX * 1f / 1.3f) / stats.modelScale, extraHPScaleY * (0.6f) / stats.modelScale, 1f);
            // x is corrected for modelScale but y is not, so the on-screen height above the unit
            // grows with the model scale. The outline is set 0.01 further along negative z than
            // the bar.
            healthBar.transform.localPosition = new Vector3(-0.8f / stats.modelScale, 2.3f + stats.healthBarOffset, -3f);
            healthBar.clipTopRight = new Vector2(healthPct, 1f);
            healthBarOutline.transform.localScale = new Vector3((extraHPScaleX * 1f / 1.3f) / stats.modelScale, extraHPScaleY * (0.6f) / stats.modelScale, 1f);
            healthBarOutline.transform.localPosition = healthBar.transform.localPosition + new Vector3(0, 0, -0.01f);

            if (effectsBar != null)
            {
                UpdateEffectsBar();
            }
        }
            
        

        // The bar is shown only for damaged units or units carrying an objective score.
        if (healthPct < 1 || objectiveScore > 0)
        {
            healthBar.gameObject.SetActive(true);
            healthBarOutline.gameObject.SetActive(true);
        }
        else
        {
            healthBar.gameObject.SetActive(false);
            healthBarOutline.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Must be called after movement for the sprite to follow mapPosition; Update itself only
    /// changes map coordinates.
    /// </summary>
    public void UpdateWorldPosition(MEMap map)
    {
        map.PlaceInUnitLayer(gameObject.gameObject, mapPosition, _unitSpriteYOffset);
    }
    //--------------------------------------------------------

    public void StopMove()
    {
        preferredVelocity = actualVelocity = Vector2.zero;
    }

    public virtual void SpecialUnitsUpdateLogic()
    {
    }

    /// <summary>
    /// At most one tick fires per call, so frames longer than half a second lose ticks instead of
    /// catching up.
    /// </summary>
    public void UpdateTimedTicks()
    {
        if (Time.time - lastHalfSecondTick >= 0.5f)
        {
            lastHalfSecondTick = Time.time;
            UpdateLogic_Tick();
        }
    }

    /// <summary>
    /// Per-step order: subclass hook, timed tick, stuck detection, action, effects, mode
    /// transition, per-mode steering, animation speed. isStuck holds only for the duration of this
    /// call because it is cleared at the end.
    /// </summary>
    public void UpdateLogic()
    {
        SpecialUnitsUpdateLogic();

        UpdateTimedTicks();

        #region Check for Stuck
        // Update undoes a blocked move, so a unit pressed against a wall or another unit keeps
        // exactly the same mapPosition. That makes exact equality a usable stuck test.
        if (mapPosition == lastLogicMapPosition && mode == lastLogicUnitMode)
        {
            if (
                mode == Mode.Chase
                || mode == Mode.ForceMove
                || mode == Mode.Path
                )
            {
                isStuck = true;
            }
        }
        lastLogicMapPosition = mapPosition;
        lastLogicUnitMode = mode;
        #endregion

        PerformActions();
        PerformEffects();
        
        // A forced chase skips the attack-range scan, so the unit keeps heading to its ordered
        // target instead of engaging whatever is nearby.
        bool noConsiderWander = false;
        if (mode == Mode.Chase)
        {
            if (forcedChase == true)
            {
                noConsiderWander = true;
            }
        }
        // Checks run by priority. Idle, Path and Chase units with a target in range start
        // Fighting. Aggressive Idle or Path units with an enemy within aggroRadius start Chase.
        // Remaining Idle units look for movement. ForceMove and all later modes are never switched
        // here.
        if (mode < Mode.Fighting && noConsiderWander == false && CheckForTargetsInAttackRange())
        {            
            mode = Mode.Fighting;
            StopMove();
            StartClip("Idle");
        }
        else if (stats.aggressive == true && mode < Mode.Chase && CheckForEnemiesInChaseRange() == true)
        {
            mode = Mode.Chase;
            avoidDirection = 0;
            if (stats.movable == true)
            {
                StartClip("Walk");
            }
        }        
        else if ((int)mode < (int)Mode.Path)
        {
            // Faction 0 only resumes an existing pathMover. Other factions ask
            // unitManager.InitUnitMove, which may change mode; the clip check below reads mode
            // afterwards.
            if (faction == 0)
            {
                if (pathMover != null)
                {
                    mode = Mode.Path;
                }        
            }
            else
            {
                unitManager.InitUnitMove(this);
            }
            avoidDirection = 0;
            if (mode == Mode.Path && stats.movable == true)
            {
                StartClip("Walk");
            }
        }

        // ForceMove and Path share path following. ForceStop, SpecialAction and the later modes
        // get no steering here, so actualVelocity keeps its last value for Update.
        switch (mode)
        {
            case Mode.Idle:
                UpdateIdle();
                break;
            case Mode.ForceMove:
                CalculateVelocity_Path();
                break;
            case Mode.Path:
                CalculateVelocity_Path();
                break;
            case Mode.Chase:
                UpdateChase();
                break;
            case Mode.Fighting:
                UpdateFighting();
                break;
        }
        
        UpdateAnimationSpeed();

        isStuck = false;
    }

    /// <summary>
    /// Adds healthRegenPerTick / 20 every half-second tick. For example, 4 gives 0.2 HP per tick,
    /// or 0.4 per second. Skipped at full health and while NoControl.
    /// </summary>
    private void UpdateLogic_Tick()
    {
        //Regen
        if (stats.healthRegenPerTick > 0 && GetHealth() < stats.maxHealth && mode != Mode.NoControl) {
            AddHealth(stats.healthRegenPerTick / 10 / 2);
        }
    }

    public void StartClip(string clipName)
    {
        gameObject.Play(clipName);
        UpdateAnimationSpeed();
    }

    /// <summary>
    /// Walk speed follows moveSpeed so the steps match the ground speed: 8 frames,
    /// walkDurationAtNormalSpeed 1 and moveSpeed 2 give 0.5 s per cycle, so 16 fps. Attack duration
    /// scales with attackSpeed: 6 frames, 0.5 and 1.5 give 0.75 s, so 8 fps. Both round up; other
    /// clips keep their fps.
    /// </summary>
    void UpdateAnimationSpeed()
    {        
        tk2dSpriteAnimationClip clip = gameObject.CurrentClip;
        if (clip.name == "Walk")
        {
            float secondsToFinishAnimationClip = this.stats.walkDurationAtNormalSpeed / this.stats.moveSpeed;

            float framesPerSecond = clip.frames.Length / secondsToFinishAnimationClip;
            gameObject.ClipFps = Mathf.Ceil(framesPerSecond);
        }
        else if (clip.name == "Attack")
        {
            float secondsToFinishAnimationClip = this.stats.attackDurationAtNormalSpeed * this.stats.attackSpeed;

            float framesPerSecond = clip.frames.Length / secondsToFinishAnimationClip;
            gameObject.ClipFps = Mathf.Ceil(framesPerSecond);
        }
    }

    void PerformActions()
    {
        if (currentAction != null)
        {
            currentAction.Update();
            // An action that ends during its Update is dropped and stats are rebuilt without its
            // modifiers.
            if (currentAction.ended == true)
            {
                currentAction = null;
                UpdateActiveStats();
            }
        }
    }

    void PerformEffects()
    {
        // The loop runs over a snapshot so effects can be added or removed while others update.
        List<MEUnitEffect> effectsCopy = new List<MEUnitEffect>(effects);
        foreach (MEUnitEffect thisEffect in effectsCopy)
        {
            thisEffect.Update();
        }
    }

    /// <summary>
    /// Ignores horizontal forces of magnitude 0.3 or less and flips at most once per
    /// _minChangeFacingInterval. The force's sign is compared with the sign of the sprite's x
    /// scale. Units that cannot move never flip here.
    /// </summary>
    void FixFacing(float xFaceForce)
    {
        if (stats.movable == false) {
            return;
        }
        if (Time.time - lastFixFacing <= _minChangeFacingInterval) {
            return;
        }
        if (Mathf.Abs(xFaceForce) > 0.3f) {
            if (Mathf.Sign(xFaceForce) != Mathf.Sign(gameObject.scale.x))
            {
                gameObject.FlipX = !gameObject.FlipX;
                lastFixFacing = Time.time;
            }
        }
    }

    /// <summary>
    /// Integrates one frame of movement. If the new cell is not allowed, or the step runs into
    /// another unit, the position is reverted to startPos. Facing is still updated, and the revert
    /// writes mapPosition again, so the spatial manager sees both writes.
    /// </summary>
    public void Update()
    {
        Vector2 startPos = mapPosition;
        if (actualVelocity != Vector2.zero)
        {
            Vector2 realWorldVelocity = actualVelocity * Time.deltaTime;
            mapPosition += realWorldVelocity;
            FixFacing(actualVelocity.x);
            mapHit = !unitManager.map.IsAllowedAtPos(mapPosition);
            if (mapHit || UnitMoveCollision(startPos, mapPosition) == true)
            {
                mapPosition = startPos;                
            }
        }
    }

    /// <summary>
    /// Returns the vector from this unit to the other, not a length; callers take .magnitude.
    /// </summary>
    public Vector2 Distance(MEUnit unit)
    {
        return unit.mapPosition - this.mapPosition;
    }

    protected void Init_Stats(string type)
    {
        // Cloned so per-unit changes cannot alter the shared definition. The Dictionary indexer
        // throws if type is unknown.
        this.baseStats = LevelEngine.instance.unitDefinition.units[type].baseStats.Clone();

        MEUnitStats levelStats = LevelEngine.instance.unitDefinition.units[type].perLevel;

        if (levelStats != null)
        {
            // When per-level stats exist, the clone above is replaced entirely by the stats
            // computed for xpLevel.
            this.baseStats = LevelEngine.instance.unitDefinition.GetStatsAtLevel(type, this.xpLevel);
        }

        OnBaseStatsInitialized();
        UpdateActiveStats();

        // Health starts full, using maxHealth after modifiers and caps.
        currentHealth = stats.maxHealth;
    }

    /// <summary>
    /// Blocks a move only if the destination overlaps another unit and is no farther from it than
    /// the start was. Moving away is allowed so overlapping units can separate: start distance² 0.5
    /// with target 0.4 is blocked, target 0.6 is allowed. The unit itself is skipped only after the
    /// collision test.
    /// </summary>
    private bool UnitMoveCollision(Vector2 startPos, Vector2 targetPos)
    {
        float collisionCutoffRadius = stats._enemyCollisionRadius + _eliminationDistanceAdd; //enemy is bigger than friendly so if false collision it has to be withing enemy max radius + some random number
        foreach (MEUnit u in unitManager.GetUnitsInCutoffRadius(targetPos, collisionCutoffRadius))
        {
            if (IsColliding(targetPos, u))
            {
                if (u != this)
                {
                    float startSqrDistance = (u.mapPosition - startPos).sqrMagnitude;
                    float targetSqrDistance = (u.mapPosition - targetPos).sqrMagnitude;
                    if (targetSqrDistance <= startSqrDistance) //we are approaching an intersection, but not leaving it?
                    {
                        return true;
                    }
                }
            }
           
        }     
        return false;
    }

    private bool IsColliding(Vector2 targetPos, MEUnit unit)
    {        
        // Squared distances avoid a square root.
        float sqrDistance = (unit.mapPosition - targetPos).sqrMagnitude;
        float minCollisionDistance = GetCombinedCollisionRadius(unit);
        if (sqrDistance <= minCollisionDistance * minCollisionDistance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Leaves facing unchanged when the target is exactly level in x.
    /// </summary>
    public void FaceTowards(Vector2 target)
    {        
        float xDif = target.x - mapPosition.x;

        if (xDif > 0)
        {
            gameObject.FlipX = false;
        }
        else if (xDif < 0)
        {
            gameObject.FlipX = true;
        }
    }

    void SetMapPosition(Vector2 mapPosition)
    {
        _mapPosition = mapPosition;
        // Re-registering on every write keeps spatial queries current for every other unit's
        // search.
        unitManager.spatialManager.RegisterUnit(this);
    }

    public float GetFriendlyCollisionRadius()
    {
        return stats._friendlyCollisionRadius;
    }

    public float GetEnemyCollisionRadius()
    {
        return stats._enemyCollisionRadius;
    }

    /// <summary>
    /// Allies sum their friendly radii, enemies their enemy radii. Exceptions reduce the result: a
    /// ranged ally fighting while a melee ally moves divides it by 4, a force-move case divides it
    /// by 2.5, and a force-moving friendly hero drops it to 0.01. Example: allies 0.4 + 0.4 = 0.8
    /// becomes 0.2 under the melee exception. It feeds collision, attack range, avoidance and
    /// anti-stacking.
    /// </summary>
    public float GetCombinedCollisionRadius(MEUnit target)
    {
        float minDistance = 0f;
        if (faction == target.faction)
        {
            minDistance = GetFriendlyCollisionRadius() + target.GetFriendlyCollisionRadius();
            if (CheckMeleeThroughRangeException(this, target) || CheckMeleeThroughRangeException(target, this))
            {                
                minDistance = minDistance / 4f;
            }            
        }
        else
        {
            minDistance = GetEnemyCollisionRadius() + target.GetEnemyCollisionRadius();
        }
        if (CheckForceMoveException(target) == true)
        {
            minDistance = minDistance / 2.5f;
        }
        if (CheckHeroForceMoveException(this, target) == true)
        {
            minDistance = 0.01f;
        }
        return minDistance;
    }

    /// <summary>
    /// Only a faction-0 Hero in ForceMove counts, and only when both units share a faction. If both
    /// are heroes, u1 is checked first.
    /// </summary>
    public bool CheckHeroForceMoveException(MEUnit u1, MEUnit u2)
    {
        MEUnit hero = null;
        if (u1.faction != u2.faction)
        {
            return false;
        }
        if (u1.faction == 0 && u1.stats.unitClass == MEUnitClass.Hero)
        {
            hero = u1;
        }
        else if (u2.faction == 0 && u2.stats.unitClass == MEUnitClass.Hero)
        {
            hero = u2;
        }
        if (hero != null && hero.mode == Mode.ForceMove)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// forceMover ends up holding the unit that is not in ForceMove (or target when both are).
    /// Enemies always get the reduction. Allies get it only when that unit is Fighting, so a
    /// force-moving unit can squeeze past allies who stand fighting.
    /// </summary>
    public bool CheckForceMoveException(MEUnit target)
    {
        MEUnit forceMover;
        if (mode == Mode.ForceMove)
        {
            forceMover = target;
        }
        else if (target.mode == Mode.ForceMove)
        {
            forceMover = this;
        }
        else
        {
            return false;
        }
        if (faction != target.faction)
        {
            return true;
        }
        else if (forceMover.mode == Mode.Fighting)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when a ranged unit is Fighting and a melee unit of the pair is moving (Path,
    /// ForceMove or Chase), so melee can slip through their own firing line.
    /// </summary>
    public bool CheckMeleeThroughRangeException(MEUnit range, MEUnit melee)
    {
        if (range.stats.melee == false && melee.stats.melee == true)
        {
            if (melee.mode != Mode.Path && melee.mode != Mode.ForceMove && melee.mode != Mode.Chase)
            {
                return false;
            }
            if (range.mode == Mode.Fighting)
            {
                return true;
            }
        }        
        return false;
    }

    /// <summary>
    /// Range is measured edge to edge, because AttackDistance subtracts the combined collision
    /// radius from the centre distance.
    /// </summary>
    public bool IsInAttackRange(MEUnit target)
    {
        if (AttackDistance(target) <= stats.attackRange)
        {
            return true;
        }
        return false;
    }
    #region Damage and effects

    public void ApplyDamage(MEUnit target, float amount, MEDamageType damageType) {
        ApplyDamage(target, amount, damageType, false);
    }

    public void ApplyPeriodicDamage(MEUnit target, float amount, MEDamageType damageType) {
        ApplyDamage(target, amount, damageType, true);
    }

    /// <summary>
    /// Non-periodic hits roll daze and burn procs and show the elemental or spiritual hit visual.
    /// Periodic hits skip the procs, the visuals and the target's call for help. Crit is rolled for
    /// both kinds, and invalid or null targets are ignored.
    /// </summary>
    void ApplyDamage(MEUnit target, float amount, MEDamageType damageType, bool isPeriodic) {
        if (target == null) {
            return;
        }
        if (target.IsValidTarget() == false) {
            return;
        }
        if (!isPeriodic) {
            amount = ApplyEffectProcs(target, amount, damageType);
            if (damageType == MEDamageType.Elemental) {
                MEVisualFX.CreateVisual<VisualFXFireHit>(target, Vector2.zero, 1);
            } else if (damageType == MEDamageType.Spiritual) {
                MEVisualFX.CreateVisual<VisualFXShadowHit>(target, Vector2.zero, 1);
            }
        }
        float critMultiplier = GetCritMultiplier(target);        
        target.ReceiveDamage(amount, damageType, critMultiplier);
        if (target.IsAlive() && !isPeriodic) {
            target.CheckChaseAttacker(this);
        }
    }

    public void DealAOEDamageAtTarget(Vector2 target)
    {
        // A radius of 0 means this unit deals no area damage.
        if (stats.aoeRadius == 0)
        {
            return;
        }
        // Searches 3 units beyond aoeRadius, then measures to each enemy's edge by subtracting its
        // enemy collision radius. The result is copied to a list before any damage is dealt.
        foreach (MEUnit u in unitManager.GetUnitsInCutoffRadius(target, stats.aoeRadius + 3f).ToList()) {
            if (u.faction != faction)
            {
                float distance = ((target - u.mapPosition).magnitude - u.GetEnemyCollisionRadius());
                if (distance <= stats.aoeRadius)
                {
                    // The factor is aoeDamageMaxFactor at the centre and aoeDamageMinFactor at the
                    // edge. Example: radius 2 and distance 0.5 give t = 0.75; with min 0.25 and
                    // max 1 the factor is 0.8125. A negative edge distance gives t above 1, which
                    // Mathf.Lerp clamps to the max factor.
                    float aoeDamageFactor = Mathf.Lerp(stats.aoeDamageMinFactor, stats.aoeDamageMaxFactor, 1f - (distance / stats.aoeRadius));
                    ApplyDamage(u, aoeDamageFactor * stats.attackDamage, stats.damageType);
                }
            }
        }
    }

    float GetCritMultiplier(MEUnit target)
    {
        // Any crit plays the crit sound, and sentient targets also show blood.
        float critFactor = CheckCrit(target);
        if (critFactor > 1)
        {
            if (target.stats.sentient == true)
            {
                MEVisualFX.CreateVisual<VisualFXBlood>(target, Vector2.zero, 2);
            }
            PlayCrit();
        }
        return critFactor;
    }

    /// <summary>
    /// Returns amount unchanged; it only applies daze and burn effects and plays a sound. Daze is
    /// rolled only against sentient targets, and the burn sound takes precedence when both happen.
    /// </summary>
    float ApplyEffectProcs(MEUnit target, float amount, MEDamageType damageType)
    {
        bool ignoreResist = false;
        if (target.stats.sentient == true)
        {
            ignoreResist = CheckDaze(target);
        }
        bool burned = CheckDOT(target, amount);
        SoundPlayer sP = LevelEngine.instance.soundPlayer;
        if (burned || ignoreResist) { 
            if (burned) {
                sP.PlaySound("Combat", "Burn", 0.25f, true);
            } else {
                sP.PlaySound("Combat", "Daze", 0.25f, true);
            }
        }
        return amount;
    }

    /// <summary>
    /// Two rolls: the attacker's dazeChance, then the target's physicalResistance as a chance to
    /// resist. For example, 0.2 and 0.5 give a 10% daze chance overall.
    /// </summary>
    bool CheckDaze(MEUnit target)
    {
        if (UnityEngine.Random.value < stats.dazeChance)
        {            
            if (UnityEngine.Random.value >= target.stats.physicalResistance)
            {
                target.AddEffect(new UnitEffectDaze(), false);
                return true;
            }
        }
        return false;
    }

    bool CheckDOT(MEUnit target, float amount)
    {
        // The resistance checked is the target's resistance to this unit's stats.damageType. For
        // example, burnChance 0.3 and resistance 0.2 give 0.3 × 0.8 = 24%. The DOT is built from
        // the pre-reduction hit amount with 5f.
        if (UnityEngine.Random.value < stats.burnChance)
        {
            float resist = target.GetResistForDamageType(stats.damageType);
            if (UnityEngine.Random.value >= resist)
            {
                target.AddEffect(new UnitEffectDOT(amount, this, 5f), false);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any damage type not listed returns 0 resistance.
    /// </summary>
    public float GetResistForDamageType(MEDamageType damageType)
    {
        float resist = 0;
        if (damageType == MEDamageType.Elemental)
        {
            resist = stats.elementalResistance;
        }
        else if (damageType == MEDamageType.Spiritual)
        {
            resist = stats.spiritualResistance;
        }
        else if (damageType == MEDamageType.Physical)
        {
            resist = stats.physicalResistance;
        }
        else if (damageType == MEDamageType.Siege)
        {
            resist = stats.siegeResistance;
        }
        return resist;
    }

    /// <summary>
    /// A dazed target adds 0.25 to critChance, and a burning target raises critPower from 2 to 2.5.
    /// For example, critChance 0.1 against a dazed, burning target gives a 35% chance of 2.5x
    /// damage; otherwise the result is 1.
    /// </summary>
    float CheckCrit(MEUnit target)
    {
        float critChance = stats.critChance;
        float critPower = 2f;
        if (target.FindEffect(typeof(UnitEffectDaze)) != null) {
            critChance += 0.25f;
        }
        if (target.FindEffect(typeof(UnitEffectDOT)) != null) {
            critPower *= 1.25f;
        }
        if (UnityEngine.Random.value < critChance) {
            return critPower;
        }
        return 1f;
    }

    /// <summary>
    /// Percentage resistance is applied first, then flat armor for Physical and Siege only, with a
    /// floor of 1. Example: 20 physical with 25% resistance and 3 armor gives 15 − 3 = 12. A hit of
    /// 2 against 5 armor still deals 1.
    /// </summary>
    float ReduceDamage(float amount, MEDamageType damageType) {
        if (damageType == MEDamageType.Physical) {
            amount = amount - (amount * stats.physicalResistance);
            amount = amount - stats.armor;
        } else if (damageType == MEDamageType.Elemental) {
            amount = amount - (amount * stats.elementalResistance);
        } else if (damageType == MEDamageType.Spiritual) {
            amount = amount - (amount * stats.spiritualResistance);
        } else if (damageType == MEDamageType.Siege) {
            amount = amount - (amount * stats.siegeResistance);
            amount = amount - stats.armor;
        }
        if (amount < 1f) {
            amount = 1f;
        }
        return amount;
    }

    public void ReceiveDamage(float amount, MEDamageType damageType) {
        ReceiveDamage(amount, damageType, 1f);
    }

    /// <summary>
    /// The crit multiplier is applied after reduction, so armor is subtracted before doubling: the
    /// 12 above becomes 24 on a 2x crit. The 1-damage floor is applied both before and after
    /// reduction.
    /// </summary>
    public void ReceiveDamage(float amount, MEDamageType damageType, float afterReductionMultiplier)
    {
        if (amount < 1f) {
            amount = 1f;
        }

        amount = ReduceDamage(amount, damageType);
        amount = amount * afterReductionMultiplier;

        ReduceHealth(amount);
    }

    /// <summary>
    /// Each concrete effect type exists at most once. A stacking effect adds its power to the
    /// existing one and refreshes it. A non-stacking effect replaces the power only if it is at
    /// least as strong; a weaker one is dropped. Either way only the existing object stays in the
    /// list, although target is set on the new one first.
    /// </summary>
    public void AddEffect(MEUnitEffect effect, bool stacks = false)
    {
        effect.target = this;
        MEUnitEffect originalEffect = FindEffect(effect.GetType());
        if (originalEffect == null)
        {
            effects.Add(effect);
        }
        else
        {
            if (stacks == true)
            {
                originalEffect.power += effect.power;
                originalEffect.ResetTime();
            }
            else if (effect.power >= originalEffect.power)
            {
                originalEffect.power = effect.power;
                originalEffect.ResetTime();
            }           
        }
        UpdateActiveStats();
        RebuildIcons();
    }

    public MEUnitEffect FindEffect(Type type)
    {
        // Exact type match, so a subclass does not match its base type.
        return effects.Where(a => a.GetType() == type).FirstOrDefault();
    }

    /// <summary>
    /// End is called only on effects that started. Stats and icons are rebuilt only when the effect
    /// was actually in the list, so removing one twice has no second effect.
    /// </summary>
    public void RemoveEffect(MEUnitEffect effect)
    {
        if (effect == null) //happens due to end messages in some of the conditions
        {
            return;
        }
        if (effect.started)
        {
            effect.End();
        }
        if (effects.Remove(effect))
        {
            UpdateActiveStats();
            RebuildIcons();
        }
    }

    void RebuildIcons()
    {
        effectIcons = string.Empty;
        foreach (MEUnitEffect effect in effects)
        {
            effectIcons += effect.icon;
        }
        // Needs effectsBar, so effects must not be added before Init_UnitEffectsBar.
        effectsBar.SetText(effectIcons, Color.white, Vector2.one * 2.5f);
    }

    public void RemoveHarmfulEffects()
    {
        // Iterates a copy because RemoveEffect changes the list.
        List<MEUnitEffect> effectsCopy = effects.ToList();
        foreach (MEUnitEffect effect in effectsCopy)
        {
            if (effect.harmful == true)
            {
                RemoveEffect(effect);
            }
        }
    }

    public void RemoveAllTimedEffects()
    {
        List<MEUnitEffect> effectsCopy = effects.ToList();
        foreach (MEUnitEffect effect in effectsCopy)
        {
            // Only effects with a positive duration count as timed; the rest stay.
            if (effect.duration > 0)
            {
                RemoveEffect(effect);
            }
        }
    }
    #endregion

    /// <summary>
    /// Subclass hook, called in Init_Stats after baseStats is set and before the first stats build.
    /// </summary>
    public virtual void OnBaseStatsInitialized()
    {
    }

    /// <summary>
    /// Subclass hook, run after effect and action add-modifiers and before any multiplier.
    /// </summary>
    public virtual void OnApplyAddStats()
    {
    }

    /// <summary>
    /// Subclass hook, run after all multipliers and before stats.ApplyCaps.
    /// </summary>
    public virtual void OnApplyMultStats()
    {
    }

    /// <summary>
    /// Matched by exact string; any other impactFX value produces no visual.
    /// </summary>
    public void CreateImpactFX(MEUnit target, Vector3 offset)
    {
        if (stats.impactFX == "healSingle")
        {
            MEVisualFX.CreateVisual<VisualFXHealSingle>(target, offset, 3);
        }
        if (stats.impactFX == "aoeSmokeBlast")
        {
            MEVisualFX.CreateVisual<VisualFXSmokeBlast>(target, offset, 3);
        }
        if (stats.impactFX == "aoeFireballBlast")
        {
            MEVisualFX.CreateVisual<VisualFXFireBomb>(target, offset, 2);
        }
        if (stats.impactFX == "infuseFlamesBlast")
        {
            MEVisualFX.CreateVisual<VisualFXInfuseFlamesBlast>(target, offset, 2);
        }
    }

    public bool IsAlive()
    {
        if (currentHealth > 0)
        {
            return true;
        }
        return false;
    }

    public bool IsValidTarget()
    {
        if (IsAlive() == false)
        {
            return false;
        }
        // Alive units in NoControl, Dying or Dead cannot be targeted, healed or chased.
        if ((int)mode < (int)Mode.NoControl)
        {
            return true;
        }
        return false;
    }

    public void SetHealth(float health)
    {
        // Only the upper bound is enforced; ReduceHealth clamps the amount so health does not go
        // below 0.
        if (health > stats.maxHealth)
        {
            health = stats.maxHealth;
        }
        currentHealth = health;
        UpdateHealthBar();
    }

    public float GetHealth()
    {
        return currentHealth;
    }

    public float GetHealthPct()
    {
        return currentHealth / stats.maxHealth;
    }

    public void ReduceHealth(float amount)
    {
        // After game end no damage is applied at all.
        if (unitManager.levelEngine.gameEnd) {
            return; //not necessary to ever reduce health here then, unit will be destroyed soon
        }
        // Home towers report every hit to the level engine, before the amount is clamped and
        // whether or not it kills.
        if (stats.unitType.StartsWith("HomeTowerFriendly") || stats.unitType == "HomeTowerEnemy")
        {
            unitManager.levelEngine.Event_HomeBaseAttacked(faction);
        }
        if (amount > currentHealth)
        {
            amount = currentHealth;
        }
        
        SetHealth(currentHealth - amount);
        if (currentHealth <= 0)
        {
            Die();
        }
    }

    public void AddHealth(float amount)
    {
        SetHealth(GetHealth() + amount);
    }
    
    public void Die(bool selfDestructed)
    {
        // Set before the virtual Die so overrides can read how the unit died.
        this.selfDestructed = selfDestructed;
        Die();
    }

    //virtual so we can override it when they are bosses -> victory is on boss death only, or when they are a normal enemy
    public virtual void Die()
    {
        PlayModelSound("Death");
        if (stats.unitClass == MEUnitClass.Tower)
        {
            MEVisualFX.CreateVisual<VisualFXTowerExplode>(null, unitManager.map.MapToReal(mapPosition), 4);
        }
        else if (faction == 1)
        {
            MEVisualFX.CreateVisual<VisualFXEvilDeath>(null, unitManager.map.MapToReal(mapPosition), 2);
        }
        else if (faction == 0)
        {
            MEVisualFX.CreateVisual<VisualFXGoodDeath>(null, unitManager.map.MapToReal(mapPosition), 2);
        }
        SetHealth(0f);
        unitManager.DestroyUnit(this);
    }

    /// <summary>
    /// Buffers only support the "heal" buff type; any other value throws. A found unit is stored in
    /// the attackTarget field, which the local variable of the same name shadows.
    /// </summary>
    bool CheckForTargetsInAttackRange()
    {
        MEUnit attackTarget;
        if (stats.buffer == true)
        {
            if (stats.buffType == "heal")
            {
                attackTarget = FindBestHealTarget();
            }
            else
            {
                throw new Exception("buff type not implemented!");
            }
            
        }
        else
        {
            attackTarget = FindClosestEnemy();
        }
        if (attackTarget != null)
        {
            this.attackTarget = attackTarget;
            return true;
        }        
        return false;
    }

    /// <summary>
    /// Picks the closest valid target by edge-to-edge AttackDistance.
    /// </summary>
    MEUnit FindClosestEnemy()
    {
        var res = unitManager.FindUnitsInAttackRange(this, false, true);
        var filteredRes = res.Where(a => a.IsValidTarget());
        return filteredRes.MinBy(a => AttackDistance(a));
    }

    /// <summary>
    /// Only valid, sentient, damaged allies qualify; the one with the lowest health fraction wins.
    /// </summary>
    MEUnit FindBestHealTarget()
    {
        var res = unitManager.FindUnitsInAttackRange(this, true, false);
        var filteredRes = res.Where(a => a.IsValidTarget() && a.stats.sentient == true && a.GetHealthPct() < 1f);
        return filteredRes.MinBy(a => a.GetHealthPct());
    }    
    
    /// <summary>
    /// While an attack action is running, the target may be up to _fleeDistanceTolerance past
    /// attackRange before it is dropped. Losing the target returns the unit to Idle, and the next
    /// UpdateLogic searches again. A new attack starts only once attackSpeed seconds have passed.
    /// </summary>
    void UpdateFighting()
    {
        bool outOfRange = false;
        if (attackTarget != null)
        {
            if (currentAction is UnitActionAttack)
            {
                if (AttackDistance(attackTarget) > stats.attackRange + UnitActionAttack._fleeDistanceTolerance) {
                    outOfRange = true;
                }
            }
            else if (AttackDistance(attackTarget) > stats.attackRange) {
                outOfRange = true;
            }
        }        
        if (attackTarget == null || !attackTarget.IsValidTarget() || outOfRange == true)
        {
            attackTarget = null;
            mode = Mode.Idle;
        }
        else if (Time.time - lastAttackTime > stats.attackSpeed)
        {
            // Multiplying by 10 lets small offsets pass FixFacing's 0.3 threshold: an x difference
            // of 0.05 becomes 0.5.
            FixFacing((attackTarget.mapPosition.x - mapPosition.x) * 10f);
            lastAttackTime = Time.time;
            StartAction(new UnitActionAttack());
        }
    }

    public void ResetLastAttackTime()
    {
        lastAttackTime = float.MinValue;
    }

    public float AttackDistance(MEUnit target)
    {
        return Distance(target).magnitude - GetCombinedCollisionRadius(target);
    }

    public List<Vector2> GetCurrentChasePath()
    {
        if (chasePathMover == null)
        {
            return null;
        }
        return chasePathMover.GetPath();
    }

    /// <summary>
    /// Queries with aggroRadius + 1 as the cutoff, then checks the centre distance against
    /// aggroRadius exactly. The closest valid enemy gets a non-forced chase without a path.
    /// </summary>
    bool CheckForEnemiesInChaseRange()
    {        
        MEUnit closestUnit = null;
        float closestDistance = float.MaxValue;
        foreach (MEUnit u in unitManager.GetUnitsInCutoffRadius(mapPosition, stats.aggroRadius + 1f))
        {
            if (u.IsValidTarget() && u.faction != faction)
            {                
                float distance = Distance(u).magnitude;
                if (distance <= stats.aggroRadius)
                {
                    if (distance < closestDistance)
                    {
                        closestUnit = u;
                        closestDistance = distance;
                    }
                }
            }
        }

        if (closestUnit != null)
        {
            SetChase(closestUnit, false, false, null);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Order: detect a lost target, apply the leash, switch to fighting in range, drop a forced
    /// chase when stuck near enemies, then either stop (optionally pathing to the last known
    /// position) or steer. Buffers that reach their target go Idle, because healing targets come
    /// from the attack-range scan in UpdateLogic.
    /// </summary>
    void UpdateChase()
    {
        bool chaseLost = false;
        bool followPathOnChaseLost = false;
        
        if (chaseTarget == null || chaseTarget.IsAlive() == false)
        {
            chaseLost = true;
            if (forcedChase == true) {
                followPathOnChaseLost = true;
            }
        }
        else
        {
            chaseTargetPosition = chaseTarget.mapPosition; //store last known position
        }        
        if (forcedChase == false && chaseLost == false)
        {
            // Leash for natural chases: with aggroRadius 6 the chase is lost beyond 7.98.
            if (Distance(chaseTarget).magnitude > stats.aggroRadius * 1.33f)
            {
                chaseLost = true;
            }
        }

        if (chaseLost == false && IsInAttackRange(chaseTarget) == true)
        {
            if (stats.buffer == true)
            {
                mode = Mode.Idle;
            }
            else
            {
                mode = Mode.Fighting;
                attackTarget = chaseTarget;
            }
            StopMove();
            return;
        }
        // Clearing forcedChase lets the next UpdateLogic pick up the nearby enemy that was found.
        if (forcedChase == true && isStuck == true)
        {
            if (CheckForTargetsInAttackRange() == true)
            {
                forcedChase = false; //stop the force chase cuz we see an enemy now -> enemy nearby -> start chasing naturally!
            }
        }
        if (chaseLost == true)
        {            
            chaseTarget = null;
            StopMove();
            mode = Mode.Idle;

            if (followPathOnChaseLost == true) {
                // Uses the last stored target position, so a forced chase still walks to where the
                // target was last seen.
                var path = LevelEngine.instance.map.FindPath(mapPosition, chaseTargetPosition, 0.5f);
                if (path != null)
                {
                    SetPath(path);
                    mode = Mode.Path; 
                    CalculateVelocity_Path();  
                }
            }
        }
        else
        {            
            if (chasePathMover != null)
            {                
                // The random threshold is drawn again on every check, so the real interval lands
                // somewhere between 5 and 9 seconds.
                if (Time.time - lastChasePathRecalc > UnityEngine.Random.Range(_chasePathRecalcIntervalMin, _chasePathRecalcIntervalMax))
                {
                    lastChasePathRecalc = Time.time;
                    CalcChasePath();
                }
                if (chasePathMover.MoveEnded() == true || Distance(chaseTarget).magnitude < _distanceToEndChasePath)
                { 
                    //target might have moved its position slightly, so we need to recalc our own force to it.
                    chasePathMover = null;
                }
            }
            else if (isStuck == true && mapHit == true)
            {
                Debug.Log(stats.unitType + " switch to chase path!");
                CalcChasePath();

                if (chasePathMover == null) //couldnt calculate path, so stop this
                {
                    Debug.Log("Can't switch to path!");
                    chaseTarget = null;
                    StopMove();
                    mode = Mode.Idle;
                }
            }

            // The checks above may already have switched to Idle, in which case no force is
            // applied.
            if (mode == Mode.Chase) //since above things could change the mode
            {
                Vector2 force;
                if (chasePathMover == null)
                {
                    force = Chase_NoPathForce();
                }
                else
                {
                    force = Chase_PathForce();
                }
                ApplyForce(force);
            }
        }
    }

    /// <summary>
    /// The mover is cleared first so a failed search falls back to direct steering. The time spent
    /// in FindPath is recorded through DebugLabelNumber. Without a suggested path, chaseTarget must
    /// be set.
    /// </summary>
    void CalcChasePath(List<Vector2> suggestedPath = null)
    {
        //set path mover to null, so chaser will automatically use "no path" force generation
        chasePathMover = null;

        List<Vector2> path = null;

        if (suggestedPath != null)
        {
            path = suggestedPath;
        }
        else
        {
            float timer = Time.realtimeSinceStartup;
            path = unitManager.map.FindPath(mapPosition, chaseTarget.mapPosition, 0.5f);
            timer = Time.realtimeSinceStartup - timer;
            DebugLabelNumber.RegisterValue(timer);
        }

        if (path != null)
        {
            chasePathMover = new PathMover(this, path);
        }
    }

    Vector2 Chase_PathForce()
    {
        return chasePathMover.GetPathForce();
    }

    /// <summary>
    /// Sum of a seek force of weight 4 toward the target plus unit avoidance, map-edge push and
    /// anti-stacking, each weighted by the PathMover constants.
    /// </summary>
    Vector2 Chase_NoPathForce()
    {
        Vector2 force = Distance(chaseTarget).normalized * _chaseForceWeight;

        force = force + Steer_UnitAvoidance(preferredVelocity, false) * PathMover._obstacleAvoidanceForceWeight;
        force = force + Steer_MapEdges() * PathMover._mapObstacleForceWeight;
        force = force + Steer_AntiStacking(1.2f, false) * PathMover._antiStackingForceWeight;

        return force;
    }

    /// <summary>
    /// SetPath(null) passes through Idle and clears pathMover before the mode is set to Chase. The
    /// immediate UpdateChase may switch straight to Fighting if the target is already in range.
    /// </summary>
    public void SetChase(MEUnit target, bool forced, bool pathChase, List<Vector2> suggestedPath)
    {        
        chaseTarget = target;
        forcedChase = forced;
        SetPath(null);
        mode = Mode.Chase;
        StartClip("Walk");
        if (pathChase == true)
        {
            CalcChasePath(suggestedPath);
            lastChasePathRecalc = Time.time;
        }
        isStuck = false; //avoid stuck prop issue (start chase -> stuck -> chase -> stuck ->)
        UpdateChase();
    }

    /// <summary>
    /// Only movable, aggressive units react. They must be Idle, or in Path for faction 1. Units
    /// already chasing, fighting or force moving keep their task.
    /// </summary>
    bool CheckChaseAttackerSingle(MEUnit unit)
    {        
        bool reacts = false;
        if (stats.movable == false)
        {
            reacts = false;
        }
        else if (stats.aggressive == false)
        {
            reacts = false;
        }
        else if (mode == Mode.Idle || (faction == 1 && mode == Mode.Path))
        {
            reacts = true;
        }
        return reacts;
    }

    /// <summary>
    /// Runs at most once every 0.5 seconds per hit unit. It gathers its faction's group within the
    /// react radius via SmartSelectUnitGroup and sends every unit that reacts toward the attacker's
    /// current position.
    /// </summary>
    void CheckChaseAttacker(MEUnit unit)
    {
        if (Time.time - lastCheckChaseAttacker < 0.5f)
        {
            return;
        }
        lastCheckChaseAttacker = Time.time;
        float reactRadius = _defaultReactRadius;
        if (stats.unitClass == MEUnitClass.Tower)
        {
            reactRadius = _defaultReactRadiusTower;
        }
        List<MEUnit> units = unitManager.SmartSelectUnitGroup(mapPosition, faction, reactRadius);
        List<MEUnit> chasers = new List<MEUnit>();
        foreach (MEUnit u in units)
        {
            if (u.CheckChaseAttackerSingle(unit))
            {
                chasers.Add(u);
            }
        }
        if (chasers.Count > 0) {
            LevelEngine.instance.GetUnitManager().MoveUnitsTo(chasers, unit.mapPosition, false);
        }
    }

    /// <summary>
    /// Every _idleMoveDuration seconds the velocity is reset and rebuilt from anti-stacking within
    /// 2.2 × the combined radius, so crowded idle units drift apart. The clip follows whether any
    /// movement resulted.
    /// </summary>
    void UpdateIdle()
    {        
        if (Time.time - lastIdleMoveStart > _idleMoveDuration) {
            StopMove();
            Vector2 antiStack = Steer_AntiStacking(2.2f, false);
            ApplyForce(antiStack * _idleMoveForceFactor);
            lastIdleMoveStart = Time.time;
            if (actualVelocity.magnitude > 0)
            {
                StartClip("Walk");
            }
            else
            {
                StartClip("Idle");
            }
        }
    }

    /// <summary>
    /// A non-null path always sets mode to Path, whatever the previous mode; null always stops and
    /// sets Idle. A PathMover is constructed even for null and then discarded.
    /// </summary>
    public void SetPath(List<Vector2> path)
    {        
        pathMover = new PathMover(this, path);
        
        if (path != null)
        {
            StartClip("Walk");
            mode = Mode.Path;
        }
        else
        {
            StartClip("Idle");
            StopMove();
            pathMover = null;
            mode = Mode.Idle;
        }
    }

    public void DrawPath(List<Vector2> path)
    {
        for (int i = 0; i < path.Count - 1; i++) 
        {
            Vector3 start = unitManager.map.MapToReal(path[i], 0f);
            Vector3 end = unitManager.map.MapToReal(path[i + 1], 0f);
            // Debug lines stay visible for 5 seconds.
            Debug.DrawLine(start, end, Color.yellow, 5);
        }
    }

    /// <summary>
    /// When stuck against the map, it re-paths to the same end point at most every 3 s. If FindPath
    /// returns null, SetPath clears pathMover and the null check below cancels movement. Buffers
    /// stop once an enemy is within attackRange / 1.6 (range 8 gives 5) unless force moving. An
    /// inactive mover only stops movement and leaves mode unchanged.
    /// </summary>
    public void CalculateVelocity_Path()
    {        
        if (pathMover != null && pathMover.Active())
        {
            if (isStuck == true && mapHit == true && Time.time - lastMapHitPathRecalc > 3f)
            {               
                lastMapHitPathRecalc = Time.time;
                Vector2 end = pathMover.EndPoint();
                List<Vector2> path = unitManager.map.FindPath(mapPosition, end, 0.5f);
                SetPath(path);
            }
            bool pathCancel = false;
            if (stats.buffer == true && mode != Mode.ForceMove)
            {
                MEUnit attackTarget = FindClosestEnemy();
                if (attackTarget != null)
                {
                    if (Distance(attackTarget).magnitude <= stats.attackRange / 1.6f)
                    {
                        pathCancel = true;
                    }
                }
            }
            if (pathMover == null) { //recalculation for "stuck" ends up setting the pathmover to null, when set in unreachable regions
                pathCancel = true;
            }
            if (pathCancel == true)
            {
                StopMove();
                StartClip("Idle");
                mode = Mode.Idle;                
            }
            else
            {
                Vector2 force = pathMover.GetPathForce();
                ApplyForce(force);
            }
        }
        else
        {
            StopMove();
        }
    }

    public void PlayModelSound(string sound)
    {
        SoundPlayer.instance.PlayModelSound(stats.modelName, sound, 1f, false);
    }

    public void PlayRangeShoot()
    {
        SoundPlayer.instance.PlayModelSound(stats.modelName, "RangeShoot", _unitFightingClipsVolume, true);
    }

    public void PlayRangeHit()
    {
        if (UnityEngine.Random.value < _rangeHitChance)
        {
            SoundPlayer.instance.PlayModelSound(stats.modelName, "RangeHit", _unitFightingClipsVolume, true);
        }
    }

    public void PlaySwooshClang()
    {
        if (UnityEngine.Random.value < _meleeClangChance)
        {
            SoundPlayer.instance.PlayModelSound(stats.modelName, "MeleeClang", _unitFightingClipsVolume, true);
        }
        else
        {
            SoundPlayer.instance.PlayModelSound(stats.modelName, "MeleeSwoosh", _unitFightingClipsVolume, true);
        }
    }

    public void PlayCrit()
    {
        SoundPlayer.instance.PlaySound("Combat", "Crit", _unitCritVolume, true);
    }

    /// <summary>
    /// Every additive modifier (effects, action, subclass hook) runs before any multiplicative one,
    /// and caps come last. Because stats are rebuilt from a fresh baseStats clone each time,
    /// modifiers never accumulate across calls.
    /// </summary>
    public void UpdateActiveStats()
    {
        stats = baseStats.Clone();
        
        foreach (MEUnitEffect u in effects) {
            u.ApplyAddStats();
        }
        if (currentAction != null)
        {
            currentAction.ApplyAddStats();
        }
        OnApplyAddStats();
        foreach (MEUnitEffect u in effects)
        {
            u.ApplyMultStats();
        }
        if (currentAction != null)
        {
            currentAction.ApplyMultStats();
        }
        OnApplyMultStats();

        stats.ApplyCaps();

        // Init_Stats runs before the sprite exists, so the first build skips visuals here.
        if (gameObject != null) //to avoid errors at faulty powers that show only a healthbar!
        {
            UpdateUnitModel();
            UpdateHealthBar();
        }
    }

    /// <summary>
    /// The force is capped at _maxForce and divided by inertia: force (12,0) with inertia 2 becomes
    /// (10,0) then (5,0). It is added once per call, not scaled by Time.deltaTime, then the
    /// preferred velocity is capped at moveSpeed. Enemies are considered in avoidance only in
    /// ForceMove, and units that cannot move ignore all forces.
    /// </summary>
    private void ApplyForce(Vector2 force)
    {
        if (stats.movable == true)
        {
            force = MEVector.Truncate(force, _maxForce);
            Vector2 accel = force / stats.inertia;
            preferredVelocity = preferredVelocity + accel;
            preferredVelocity = MEVector.Truncate(preferredVelocity, stats.moveSpeed);

            bool includeEnemy = false;
            if (mode == Mode.ForceMove) {
                includeEnemy = true;
            }
            actualVelocity = GetCorrectedVelocity(includeEnemy);
        }
    }

    /// <summary>
    /// Repeatedly rotates the velocity 60° toward one chosen side until no collision is predicted,
    /// at most 7 rotations. Rotations compound, so three turn it fully around. It stops early when
    /// the blocker is a moving, non-fighting, non-stuck ally, which will dodge in its own step.
    /// After any rotation the speed is moveSpeed, even if the preferred velocity was slower.
    /// </summary>
    private Vector2 GetCorrectedVelocity(bool includeEnemy)
    {       
        float mintime = float.MaxValue;
        MEUnit minTimeUnit = null;

        int changes = 0;

        //allow predetermined direction change only once within a stuck
        if (isStuck == true && avoidDirection > 0)
        {
            // 3 − 1 = 2 and 3 − 2 = 1, so a stuck step swaps the dodge side.
            avoidDirection = 3 - avoidDirection;
        }
    
        Vector2 correctedVelocity = preferredVelocity;

        while (true)
        {
            minTimeUnit = FindMinCollisionUnitInVision(correctedVelocity, out mintime, includeEnemy);

            if (minTimeUnit == null) //no units in our velocity are found
            {
                break;
            }
            else if (minTimeUnit.faction == faction && minTimeUnit.mode != Mode.Fighting && minTimeUnit.stats.movable == true && minTimeUnit.isStuck == false)//so we dont recollide with a unit that will avoid themselves in their next iteration!
            {
                break;
            }

            if (changes++ >= 7)
            { //stuck...
                break;
            }

            Vector2 avoidVectorDir = correctedVelocity.normalized;

            Vector2 newDir;
            Vector2 cwVector = (Vector2)(pos60 * avoidVectorDir); //60 degrees rotated vector
            Vector2 ccwVector = (Vector2)(neg60 * avoidVectorDir); //60 degrees rotated the other way

            if (avoidDirection == 0)
            {
                // The side is picked once, as whichever rotation stays closer to the preferred
                // direction, and it is kept for later steps.
                if ((preferredVelocity.normalized - cwVector).magnitude < (preferredVelocity.normalized - ccwVector).magnitude) //now cw is more similiar regarding walk direction than ccw
                { //so "cw" has to rotate the same direction our path rotates, when our path makes a right turn, so cw rotation is more effective!
                    avoidDirection = 1;
                }
                else
                {
                    avoidDirection = 2;
                }
            }            

            if (avoidDirection == 1)
            { //cw
                newDir = cwVector;
            }
            else
            {   //ccw
                newDir = ccwVector;
            }
            correctedVelocity = newDir * stats.moveSpeed;
        }
        return correctedVelocity;
    }

    private float FutureIntersectUnitTime(Vector2 velocity, MEUnit target)
    {
        return IntersectTime(velocity, target);
    }

    /// <summary>
    /// Writes both real roots of a·x² + b·x + c = 0 and returns false when the discriminant is
    /// negative, leaving r1 and r2 untouched.
    /// </summary>
    private bool QuadraticFormula(float a, float b, float c, ref float r1, ref float r2)
    {
        float q = b * b - 4 * a * c;
        if (q >= 0)
        {
            float sq = Mathf.Sqrt(q);
            float d = 1 / (2 * a);
            r1 = (-b + sq) * d;
            r2 = (-b - sq) * d;
            return true;
        }
        else
        {
            return false;
        }
    }    

    /// <summary>
    /// Solves |A + V·t|² = R² for the relative motion, with t in units of
    /// _futureTimeToCheckForIntersect. Example: this at (0,0) with velocity (1,0), a still target
    /// at (2,0) and R 1 give a = 1, b = −4, c = 3, roots 3 and 1, so 1 is returned. Negative roots
    /// are dropped, and 0 means no collision ahead. Overlapping units return their positive exit
    /// time.
    /// </summary>
    private float IntersectTime(Vector2 velocity, MEUnit target)
    {
        Vector2 bP1 = mapPosition;
        Vector2 bP2 = mapPosition + velocity * _futureTimeToCheckForIntersect;
        Vector2 mP1 = target.mapPosition;
        Vector2 mP2 = target.mapPosition + target.actualVelocity * _futureTimeToCheckForIntersect;

        Vector2 B = bP2 - bP1;
        Vector2 M = mP2 - mP1;
        Vector2 A = mP1 - bP1;
        Vector2 V = M - B;
        float combinedR = GetCombinedCollisionRadius(target); 

        float a = Vector2.Dot(V, V);
        float b = 2 * Vector2.Dot(V, A);
        float c = Vector2.Dot(A, A) - combinedR * combinedR;

        float r1 = 0;
        float r2 = 0;
        if (QuadraticFormula(a, b, c, ref r1, ref r2))
        {
            if (r1 < 0)
            {
                r1 = float.MaxValue;
            }
            if (r2 < 0)
            {
                r2 = float.MaxValue;
            }
            float lower = Mathf.Min(r1, r2);
            if (lower != float.MaxValue)
            {
                return lower; 
            }
            else
            {
                return 0;
            }            
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Returns the unit with the earliest positive intersect time within _avoidanceVisionRange,
    /// considering enemies only when includeEnemy is true. When none is found, collisionTime is
    /// float.MaxValue.
    /// </summary>
    private MEUnit FindMinCollisionUnitInVision(Vector2 velocity, out float collisionTime, bool includeEnemy)
    {
        float min = float.MaxValue;
        MEUnit minUnit = null;

        foreach (MEUnit other in unitManager.GetUnitsInCutoffRadius(mapPosition, _avoidanceVisionRange))
        {           
            if (other != this)
            {
                if (faction == other.faction || includeEnemy) //else... some units are not foes cuz different teams, who would ignore eachother, but would get stucked at eachother
                {
                    float intersectTime = FutureIntersectUnitTime(velocity, other);
                    if (intersectTime > 0 && intersectTime < min)
                    {                        
                        min = intersectTime;
                        minUnit = other;
                    }                    
                }
            }
        }

        collisionTime = min;
        return minUnit;
    }

    /// <summary>
    /// Pushes away from the predicted contact point. With the 1-second window, the vector's length
    /// equals the combined collision radius and it points from the other unit to this one. A
    /// fighting blocker produces no push.
    /// </summary>
    public Vector2 Steer_UnitAvoidance(Vector2 velocity, bool includeEnemy)
    {
        float mintime = float.MaxValue;
        MEUnit minTimeUnit = null;

        minTimeUnit = FindMinCollisionUnitInVision(velocity, out mintime, includeEnemy);

        if (minTimeUnit != null && minTimeUnit.mode != Mode.Fighting) //if no unit out there in the way, use regular velocity   
        {
            Vector2 myFuturePosition = mapPosition + (velocity * mintime);
            Vector2 otherFuturePosition = minTimeUnit.mapPosition + minTimeUnit.actualVelocity * mintime;
            return myFuturePosition - otherFuturePosition;
        }
        else
        {
            return Vector2.zero;
        }
    }

    /// <summary>
    /// Sums repulsion from same-faction units within 3 map units. radiusFactor scales how far
    /// beyond the combined radius the push still acts.
    /// </summary>
    public Vector2 Steer_AntiStacking(float radiusFactor, bool includeEnemy)
    {        
        Vector2 force = Vector2.zero;

        foreach (MEUnit other in unitManager.GetUnitsInCutoffRadius(mapPosition, 3f))
        {
            if (other != this)
            {
                if (faction == other.faction || includeEnemy) //else... some units are not foes cuz different teams, who would ignore eachother, but would get stucked at eachother
                {
                    force += Steer_AntiStackingSingle(other, radiusFactor);
                }
            }
        }        
        return force;
    }

    /// <summary>
    /// The push is zero beyond radiusFactor × combined radius and otherwise 1 / (gap + 0.8). For
    /// example, combined radius 0.8 at distance 1.0 gives gap 0.2 and strength 1.0. Touching or
    /// overlapping uses gap 0.01, about 1.23. Two units at the exact same spot get a zero vector
    /// from normalized.
    /// </summary>
    public Vector2 Steer_AntiStackingSingle(MEUnit unit, float radiusFactor)
    {
        Vector2 distanceVector = mapPosition - unit.mapPosition;
        float distance = distanceVector.magnitude;
        float combinedRadius = GetCombinedCollisionRadius(unit);
        if (distance > combinedRadius * radiusFactor)
        {
            return Vector2.zero;
        }
        float correctedDistance = distance - combinedRadius;
        if (correctedDistance <= 0)
        {
            correctedDistance = 0.01f;
        }
        return distanceVector.normalized * (1 / (correctedDistance + 0.8f));
    }

    /// <summary>
    /// Probes the four neighbouring grid cells one unit away in x and y.
    /// </summary>
    public Vector2 Steer_MapEdges()
    {
        Vector2 v = Vector2.zero;
        float xRaw = mapPosition.x;
        float yRaw = mapPosition.y;
        v += Steer_MapEdges(xRaw + 1f, yRaw);
        v += Steer_MapEdges(xRaw - 1f, yRaw);                 //the moment you push a unit in connection with others, you have to push all 4 sides,because a unit might be stuck between 3 wallpoints and only 1 free collided point!!! also because stucks are ending here
        v += Steer_MapEdges(xRaw, yRaw + 1f);
        v += Steer_MapEdges(xRaw, yRaw - 1f);

        return v;
    }

    /// <summary>
    /// For a blocked neighbouring cell closer than 2, the push points grid-aligned from that cell
    /// to the unit's own rounded cell with strength 1 / (distance + 0.2): distance 0.8 gives 1.0.
    /// If both round to the same cell, the direction is zero.
    /// </summary>
    public Vector2 Steer_MapEdges(float x, float y)
    {        
        Vector2 sPos = new Vector2(Mathf.Round(x), Mathf.Round(y));
        Vector2 steerVector = Vector2.zero;
        if (unitManager.map.IsAllowedAtPos(sPos) == false)
        {
            Vector2 tPos = new Vector2(Mathf.Round(mapPosition.x), Mathf.Round(mapPosition.y));
            Vector2 sDistance = mapPosition - sPos;
            Vector2 tMove = tPos - sPos;
            float distance = sDistance.magnitude;
            if (distance < 2)
            {
                float mult = 1 / (distance + 0.2f);
                steerVector = (tMove).normalized * mult;
            }
        }
        return steerVector;
    }        
}
