/*
 * Keeps every live unit of the two factions, 0 and 1, and drives them each frame: units tagged for
 * removal are destroyed first (awarding hero XP), then each unit runs its throttled logic, moves,
 * and is re-routed when its path ends, and finally projectiles fly and resolve hits. Spawning
 * searches for a collision-free spot and starts movement, with non-zero factions marching along
 * per-faction waypoint directions built in the constructor and faction 0 following the rally path.
 * Selection cycles through group, same-type and single phases on repeated taps of one unit. Move
 * and attack orders share one computed path across the selected group. Removal is always deferred
 * through unitsToDestroy so the units list is never changed while UpdateUnits enumerates it, and
 * per-faction unit counts are cached and refreshed whenever units are added or destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using UnityEngine;
using Random = UnityEngine.Random;

using ProtoBuf;
using System.IO;

public class UnitManager
{
//* Variables
        public class Faction
        {
            /// <summary>
            /// Key is an index into map.allWayPoints, value is an index into map.mapPaths to follow
            /// from that waypoint; the opposing faction's start waypoint has no entry.
            /// </summary>
            public Dictionary<int, int> wayPointDirections;
        }

        /// <summary>
        /// A straight-line shot tracked in map coordinates and advanced by UpdateProjectiles until
        /// a step stops bringing it closer to end.
        /// </summary>
        public class Projectile
        {
            /// <summary>
            /// Current position, moved by velocity * Time.deltaTime each frame.
            /// </summary>
            public Vector2 mapPosition;
            public Vector2 start;
            /// <summary>
            /// Aim point fixed at creation from the target's position then; it does not follow the
            /// target afterwards.
            /// </summary>
            public Vector2 end;
            public Vector2 velocity;
            public MEUnit origin;
            public MEUnit target;
            /// <summary>
            /// Its GameObject is destroyed when the projectile resolves.
            /// </summary>
            public tk2dAnimatedSprite sprite;

            /// <summary>
            /// When set, replaces the default damage handling and is invoked only if the target is
            /// still alive at impact.
            /// </summary>
            public Action<Projectile> dealDamageCallback;
            /// <summary>
            /// When false, the hit effect and AOE damage still happen even if the target died or is
            /// out of the impact zone.
            /// </summary>
            public bool needsTarget = true;
        }
        
        /// <summary>
        /// If the nearest waypoint is farther than this, StartMoveFromClosestWayPointOrPath joins
        /// the nearest suitable path instead.
        /// </summary>
        private float _minRadiusForWPPathOverride = 3.5f;
        /// <summary>
        /// Minimum spacing between same-faction units at spawn; enemy pairs use their combined
        /// collision radius instead.
        /// </summary>
        private float _friendlySpawnDefaultDistance = 0.6f;
        private List<MEUnit> selectedUnits;

        public MEMap map;
        public LevelEngine levelEngine;
        /// <summary>
        /// New units are added at the front; removal happens only in DestroyTaggedUnits, before
        /// enumeration starts in UpdateUnits.
        /// </summary>
        private LinkedList<MEUnit> units = new LinkedList<MEUnit>();
        /// <summary>
        /// Filled by DestroyUnit and drained at the start of the next UpdateUnits, so units are
        /// never removed mid-iteration.
        /// </summary>
        public List<MEUnit> unitsToDestroy = new List<MEUnit>();

        public Dictionary<int, Faction> factions;
        /// <summary>
        /// Serves radius queries; destroyed units are removed from it in DestroyTaggedUnits.
        /// </summary>
        public SpatialManager spatialManager;
        
        private List<Projectile> projectiles = new List<Projectile>();
        /// <summary>
        /// Maximum distance, in map units, between projectile and target at impact for default
        /// damage to apply.
        /// </summary>
        private float _impactZoneRadius = 5;

        /// <summary>
        /// At most one order marker exists; each successful move order replaces it.
        /// </summary>
        private MapMarker orderMarker;
        private MapMarker rallyMarker;
        /// <summary>
        /// Path given to newly spawned faction 0 units; null means they stay where they spawn.
        /// </summary>
        public List<Vector2> playerRallyPath;
//* End of Variables


//* Init
    public UnitManager(LevelEngine levelEngine)
    {
        selectedUnits = new List<MEUnit>();

        // map must be assigned before Init_Factions, which reads waypoints and paths from it.
        map = levelEngine.map;
        this.levelEngine = levelEngine;

        Init_Factions();
        UnitCount_InitDict();

        // Times SpatialManager construction and logs the duration in milliseconds.
        Stopwatch spatialManagerInitWatch = new Stopwatch();
        spatialManagerInitWatch.Start();
        spatialManager = new SpatialManager(map);
        UnityEngine.Debug.Log("SpatialManager init: " + spatialManagerInitWatch.Elapsed.TotalMilliseconds.ToString("0.000") + " ms");
    }

    /// <summary>
    /// Only factions 0 and 1 are created, so indexing factions with any other number throws.
    /// </summary>
    private void Init_Factions()
    {
        factions = new Dictionary<int, Faction>();

        Init_Factions(0);
        Init_Factions(1);
    }

    private void Init_Factions(int fact)
    {
        factions.Add(fact, new Faction());
        Init_WayPointDirections(fact);
    }

    /// <summary>
    /// For each waypoint, picks among the paths starting there the one minimizing point count plus
    /// the end waypoint's distance from the opposing faction's start. Example: path A has 5 points
    /// and ends at a waypoint 10 from the opposing start (cost 15); path B has 8 points and ends 4
    /// away (cost 12), so B is chosen and units head toward the opponent.
    /// </summary>
    private void Init_WayPointDirections(int fact)
    {
        Dictionary<int, int> directions = factions[fact].wayPointDirections = new Dictionary<int, int>();

        // Factions 0 and 1 each treat the other as opposite.
        int opposite = (fact == 0) ? 1 : 0;

        for(int i=0; i<map.allWayPoints.Count; ++i)
        {
            // The opposing start waypoint is the destination, so it gets no onward direction.
            if(map.allWayPoints[i] != map.startWayPoints[opposite])
            {
                float minDist = Single.MaxValue;
                int found = -1;
                for(int j=0; j<map.mapPaths.Count; ++j)
                {
                    List<Vector2> path = map.mapPaths[j];

                    if(path[0] == map.allWayPoints[i].mapPosition)
                    {
                        Vector2 end = path[path.Count - 1];
                        // Point count serves as the path length term in the cost.
                        float dist = path.Count + map.allWayPoints[map.FindWPIndexByPos(end)].distFromFactionStart[opposite];

                        if(dist < minDist)
                        {
                            minDist = dist;
                            found = j;
                        }
                    }
                }

                // A waypoint with no outgoing path aborts construction of the whole manager.
                if(found == -1)
                {
                    throw new Exception("No path found for waypoint " + map.allWayPoints[i].name + "\nSome waypoints are too close or isolated!!");
                }

                directions.Add(i, found);
            }
        }
    }
//* End of Init


//* Per-Frame Update 
    public void UpdateUnits()
    {
        // Removing dead units first keeps them out of this frame's update and avoids changing
        // units while it is enumerated below.
        DestroyTaggedUnits();

        float currTime = Time.time;

        foreach(MEUnit un in units)
        {
            // Logic runs on a per-unit timer re-armed to a random 0.15 to 0.25 s, spreading the
            // cost of UpdateLogic across frames.
            if(currTime >= un.nextRecalcLogic)
            {
                un.UpdateLogic();
                un.nextRecalcLogic = currTime + Random.Range(0.15f, 0.25f);
            }

            un.Update();
            un.UpdateWorldPosition(map);

            // When a path is finished, faction 0 units stop, while other factions re-route from
            // their nearest waypoint and keep marching.
            if(un.pathMover != null && !un.pathMover.Active())
            {
                if(un.faction == 0)
                {
                    un.SetPath(null);
                    un.pathMover = null;
                }
                else
                {
                    InitUnitMove(un);
                }
            }
        }

        // Projectiles are advanced after all units have moved this frame.
        UpdateProjectiles();
    }

    /// <summary>
    /// Delegates to SpatialManager for the radius query instead of scanning the whole unit list.
    /// </summary>
    public IEnumerable<MEUnit> GetUnitsInCutoffRadius(Vector2 mapPosition, float radius)
    {
        return spatialManager.GetUnitsInCutoffRadius(mapPosition.x, mapPosition.y, radius);
    }

    /// <summary>
    /// XP goes to hero 0 only if the kill was not a self-destruct, the dead unit is of another
    /// faction, the hero's mode precedes Dying in the enum order, and the hero is within its XP
    /// radius.
    /// </summary>
    private void DestroyTaggedUnits()
    {
        MEHero hero = levelEngine.GetHero(0);

        foreach(MEUnit un in unitsToDestroy)
        {
            // give XP for kill
            if(!un.selfDestructed && hero != null && hero.faction != un.faction && hero.mode < MEUnit.Mode.Dying)
            {
                if(hero.Distance(un).magnitude <= hero._xpGainRadius)
                {
                    hero.GainXP(un.stats.xpWorth);
                }
            }


            // Raised while the unit is still in units and the selection; removal follows.
            LevelEngine.instance.Event_UnitDied(un);

            units.Remove(un);
            selectedUnits.Remove(un);
            spatialManager.RemoveUnit(un);

            un.Destroy();
        }

        // The cached counts are rebuilt once per batch, not once per destroyed unit.
        if(unitsToDestroy.Count > 0)
            UnitCount_RecalcAll();

        unitsToDestroy.Clear();
    }

    /// <summary>
    /// A request for the type returned by GetHomeTowerUnit(1) is replaced with the type returned by
    /// GetHomeTowerUnit().
    /// </summary>
    public MEUnit AddUnit(string type, int faction, Vector2 mapPosition, float xpLevel)
    {
        if(type == PlayerState.instance.GetHomeTowerUnit(1))
            type = PlayerState.instance.GetHomeTowerUnit();

        MEUnit unit = new MEUnit(this, faction, type, xpLevel);
        return AddUnit(unit, mapPosition);
    }

    /// <summary>
    /// Searches for a free spot near mapPosition; if the search fails, the unit is destroyed and
    /// null is returned, so callers must handle null.
    /// </summary>
    public MEUnit AddUnit(MEUnit unit, Vector2 mapPosition)
    {
        Vector2 insertPos = FindClosestValidPos(unit, mapPosition);

        if(!IsValidSpawnPoint(unit, insertPos))
        {
            unit.Destroy();
            return null;
        }

        unit.mapPosition = insertPos;
        unit.UpdateWorldPosition(map);
        units.AddFirst(unit);
        // Records the spawn position as the unit's last position on a path.
        unit.lastPathMapPosition = unit.mapPosition;

        InitUnitMove(unit);
        UnitCount_RecalcAll();
        unit.UpdateActiveStats();

        levelEngine.Event_UnitAdded(unit);
        return unit;
    }

    /// <summary>
    /// Towers and immovable units never move; non-zero factions start marching in Path mode, and
    /// faction 0 follows the rally path only if one is set.
    /// </summary>
    public void InitUnitMove(MEUnit unit)
    {
        if(unit.stats.unitClass != MEUnitClass.Tower && unit.stats.movable)
        {
            if(unit.faction != 0)
            {
                StartMoveFromClosestWayPointOrPath(unit);
                unit.mode = MEUnit.Mode.Path;
                unit.StartClip("Walk");
            }
            else if(playerRallyPath != null)
            {
                unit.SetPath(playerRallyPath);
            }
        }
    }

    /// <summary>
    /// A unit already tagged is ignored, so ObjectiveDestroyed fires at most once per unit before
    /// removal.
    /// </summary>
    public void DestroyUnit(MEUnit unit)
    {
        if(unitsToDestroy.Contains(unit))
            return;

        if(unit.GetObjectiveScore() > 0)
        {
            levelEngine.ObjectiveDestroyed(unit);
        }

        unitsToDestroy.Add(unit);
    }

    /// <summary>
    /// Linear scan over all units, comparing each unit's gameObject field with the sprite component
    /// on go; returns null if go has no sprite or no unit matches.
    /// </summary>
    public MEUnit FindUnitBySpriteObject(GameObject go)
    {
        tk2dAnimatedSprite sprite = go.GetComponent<tk2dAnimatedSprite>();

        if(sprite == null)
            return null;

        foreach(MEUnit un in units)
        {
            if(un.gameObject == sprite)
                return un;
        }

        return null;
    }

    /// <summary>
    /// Finds the nearest waypoint in straight-line distance. Beyond 3.5 units it joins the path
    /// leading toward the opposing start whose nearest point is closest to the unit; otherwise it
    /// uses the unit's WPOrders entry if a direct path exists, then the faction's default
    /// direction, else clears the path.
    /// </summary>
    public void StartMoveFromClosestWayPointOrPath(MEUnit unit)
    {
        int wpIndex;
        float dist;

        FindClosestWayPointByPathDistance(unit, true, out wpIndex, out dist);

        if(dist > _minRadiusForWPPathOverride)
        {
            float minDist = Single.MaxValue;
            List<Vector2> found = null;

            // The faction whose start waypoint the chosen path must approach.
            int notFaction = (unit.faction == 0) ? 1 : 0;

            for(int i=0; i<map.mapPaths.Count; ++i)
            {
                List<Vector2> path = map.mapPaths[i];

                int s = map.FindWPIndexByPos(path[0]);
                int e = map.FindWPIndexByPos(path[path.Count - 1]);

                // Only paths whose end waypoint is closer to the opposing start than their start
                // waypoint qualify, so units never join a path heading backwards.
                if(map.allWayPoints[e].distFromFactionStart[notFaction] < map.allWayPoints[s].distFromFactionStart[notFaction])
                {
                    float newDist = path.Min((a) => (a - unit.mapPosition).magnitude);

                    if(newDist < minDist)
                    {
                        minDist = newDist;
                        found = path;
                    }
                }
            }

            // found stays null when no path qualifies.
            unit.SetPath(found);
            unit.mode = MEUnit.Mode.Path;
        }
        else
        {
            bool pathFound = false;

            // WPOrders maps a waypoint name to the name of the waypoint the unit should head to
            // next.
            if(unit.WPOrders != null && unit.WPOrders.ContainsKey(map.allWayPoints[wpIndex].name))
            {
                string closestWpName = map.allWayPoints[wpIndex].name;
                
                string endWpName = unit.WPOrders[closestWpName];
                int endWpIndex = map.FindWPIndexByName(endWpName);

                if(endWpIndex != -1)
                {
                    List<Vector2> path = FindPathBetweenWPs(wpIndex, endWpIndex);

                    if(path != null)
                    {
                        unit.SetPath(path);
                        unit.mode = MEUnit.Mode.Path;
                        pathFound = true;
                    }
                }
            }

            if(!pathFound)
            {
                var wpDir = factions[unit.faction].wayPointDirections;
                
                // No entry exists for the opposing start waypoint, so a unit that reaches it gets
                // no further path.
                if(wpDir.ContainsKey(wpIndex))
                {
                    int pathIndex = factions[unit.faction].wayPointDirections[wpIndex];
                    unit.SetPath(map.mapPaths[pathIndex]);
                    unit.mode = MEUnit.Mode.Path;
                }
                else
                {
                    unit.SetPath(null);
                }
            }
        }

        
    }

    /// <summary>
    /// Returns only a direct path whose first and last points match the two waypoints, or null if
    /// none exists; Unity's Vector2 == compares with a small tolerance.
    /// </summary>
    private List<Vector2> FindPathBetweenWPs(int wp1, int wp2)
    {
        Vector2 start = map.allWayPoints[wp1].mapPosition;
        Vector2 end = map.allWayPoints[wp2].mapPosition;

        foreach(var path in map.mapPaths)
        {
            if(path[0] == start && path[path.Count - 1] == end)
                return path;
        }

        return null;
    }

    /// <summary>
    /// With noPath true, uses straight-line distance to each waypoint; otherwise uses distance to
    /// the faction's outgoing path from it. With no waypoints the outputs are -1 and
    /// Single.MaxValue.
    /// </summary>
    private void FindClosestWayPointByPathDistance(MEUnit unit, bool noPath, out int wpIndex, out float distance)
    {
        float minDist = Single.MaxValue;
        int minInd = -1;

        for(int i=0; i<map.allWayPoints.Count; ++i)
        {
            float dist;
            if(noPath)
            {
                dist = (unit.mapPosition - map.allWayPoints[i].mapPosition).magnitude;
            }
            else
            {
                dist = DistanceFromClosestPathForWayPoint(unit, i);
            }

            if(dist < minDist)
            {
                minDist = dist;
                minInd = i;
            }
        }

        wpIndex = minInd;
        distance = minDist;
    }

    /// <summary>
    /// Returns Single.MaxValue for waypoints without a direction, so they never win the minimum
    /// search.
    /// </summary>
    private float DistanceFromClosestPathForWayPoint(MEUnit unit, int wpIndex)
    {
        int pathIndex;

        if(factions[unit.faction].wayPointDirections.ContainsKey(wpIndex))
        {
            pathIndex = factions[unit.faction].wayPointDirections[wpIndex];
            
        }
        else
        {
            return Single.MaxValue;
        }

        List<Vector2> path = map.mapPaths[pathIndex];

        return path.Min((a) => (unit.mapPosition - a).magnitude);
    }

    /// <summary>
    /// Rejects positions the map disallows or that lie within the spacing radius of any existing
    /// unit; this is a linear scan over all units, including units still pending destruction.
    /// </summary>
    public bool IsValidSpawnPoint(MEUnit unit, Vector2 mapPos)
    {
        if(!map.IsAllowedAtPos(mapPos))
        {
            return false;
        }

        foreach(MEUnit u in units)
        {
            float assumedRadius = _friendlySpawnDefaultDistance;

            if(unit.faction != u.faction)
            {
                // Enemy pairs use their combined collision radius instead of the fixed friendly
                // spacing.
                assumedRadius = unit.GetCombinedCollisionRadius(u);
            }

            // circular collision check
            Vector2 delta = (u.mapPosition - mapPos);

            float dist = delta.magnitude;

            if(dist < assumedRadius)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Tries mapPos itself, then 60 random points in discs of radius i * 0.05, up to 2.95 units; at
    /// i = 20 the disc radius is 1.0. On failure it returns mapPos unchanged, which AddUnit then
    /// rejects.
    /// </summary>
    public Vector2 FindClosestValidPos(MEUnit unit, Vector2 mapPos)
    {
        const float stepSize = 1f/20.0f;
        const int steps = 60;

        if(IsValidSpawnPoint(unit, mapPos))
            return mapPos;

        for(int i=0; i<steps; ++i)
        {
            Vector2 pos = mapPos + Random.insideUnitCircle*i*stepSize;

            if(IsValidSpawnPoint(unit, pos))
                return pos;
        }

        UnityEngine.Debug.Log("FAILED TO PLACE UNIT!!");
        return mapPos;
    }

    /// <summary>
    /// Arithmetic mean of the points; returns the zero vector for an empty list.
    /// </summary>
    private Vector2 FindCenterOfMass(List<Vector2> points)
    {
        Vector2 sum = Vector2.zero;

        if(points.Count == 0)
            return sum;

        foreach(Vector2 p in points)
        {
            sum += p;
        }

        sum /= (float)points.Count;
        return sum;
    }

    /// <summary>
    /// Linear scan over all units with an inclusive radius check, without using spatialManager.
    /// </summary>
    private List<MEUnit> FindFactionUnitsInRadius(Vector2 mapPos, int faction, float radius)
    {
        List<MEUnit> near = new List<MEUnit>();

        foreach(MEUnit u in units)
        {
            if(u.faction == faction)
            {
                float dist = (mapPos - u.mapPosition).magnitude;

                if(dist <= radius)
                {
                    near.Add(u);
                }
            }
        }

        return near;
    }

    /// <summary>
    /// Sums 1 / (distance + 0.5) over the faction's units in range. A unit at the point adds 2 and
    /// one at distance 1.5 adds 0.5; the 0.5 offset prevents division by zero.
    /// </summary>
    private float PresenceStrengthOfNearbyUnits(Vector2 mapPos, int faction, float radius)
    {
        const float minDist = 0.5f;

        var us = FindFactionUnitsInRadius(mapPos, faction, radius);
        float sum = 0.0f;

        foreach(MEUnit u in us)
        {
            sum += 1.0f/((u.mapPosition - mapPos).magnitude + minDist);
        }

        return sum;
    }

    /// <summary>
    /// Measures faction 1 presence one unit ahead of the group's center toward the target and one
    /// unit behind, within radius 12. The result is true when the behind value exceeds 1.25 times
    /// the ahead value; for example, ahead 2 and behind 3 gives 2.5 &lt; 3, so true.
    /// </summary>
    public bool IsLogicalForceMove(List<MEUnit> group, Vector2 target)
    {
        Vector2 center = FindCenterOfMass(group.Select((a) => a.mapPosition).ToList());

        Vector2 extendVector = (target - center).normalized * 1f;
        Vector2 extended = center + extendVector;
        Vector2 other = center - extendVector;

        float extendedStrength = PresenceStrengthOfNearbyUnits(extended, 1, 12.0f); // enemy
        float otherStrength = PresenceStrengthOfNearbyUnits(other, 1, 12.0f); // enemy

        if(extendedStrength*1.25f < otherStrength)
            return true;

        return false;
    }

    /// <summary>
    /// ForceMove counts the same as Chase or Fighting here.
    /// </summary>
    public bool AreChasingOrFighting(List<MEUnit> group)
    {
        foreach(MEUnit u in group)
        {
            if(u.mode == MEUnit.Mode.Chase || u.mode == MEUnit.Mode.Fighting)
            {
                return true;
            }
            else if(u.mode == MEUnit.Mode.ForceMove)
            {
                return true;
            }
        }

        return false;
    }
//* End of Per-Frame Update


//* Projectiles
    public Projectile AddProjectile(MEUnit origin, MEUnit target)
    {
        // Uses the origin's default projectile speed.
        return AddProjectile(origin, target, origin.stats.projectileSpeed);
    }

    /// <summary>
    /// The start point is offset from the origin, with the x offset mirrored by the sign of the
    /// sprite's x scale so it follows facing, and y shifted by -1.2 minus the stat. Speed is 10 *
    /// projectileSpeed map units per second, so a speed of 1.5 gives 15.
    /// </summary>
    public Projectile AddProjectile(MEUnit origin, MEUnit target, float projectileSpeed)
    {
        Projectile pro = new Projectile();
        pro.origin = origin;
        pro.target = target;
        pro.needsTarget = pro.origin.stats.projectileNeedsTarget;

        float xOffs = origin.stats.projectileXOffset;
        xOffs *= Mathf.Sign(origin.gameObject.scale.x);

        pro.start = origin.mapPosition + new Vector2(xOffs, -1.2f - origin.stats.projectileYOffset);
        pro.mapPosition = pro.start;

        // Aims slightly off the target's map position and captures that point once.
        pro.end = target.mapPosition + new Vector2(0, -0.3f);
        pro.velocity = (pro.end - pro.start).normalized * 10 * projectileSpeed;

        tk2dSpriteAnimation lib = levelEngine.library.projectilesAnimation;
        pro.sprite = tk2dAnimatedSprite.AddComponent(new GameObject(), lib, 0);
        pro.sprite.Library = lib;
        pro.sprite.color = Color.black;

        pro.sprite.Build();

        float scale = origin.stats.projectileScale;
        pro.sprite.transform.localScale = new Vector3(scale, scale, 1);
        Quaternion towards = Quaternion.FromToRotation(pro.velocity, Vector3.right);
        pro.sprite.transform.rotation = towards;

        // The animation clip name is the origin's projectileModel followed by "Fly".
        pro.sprite.Play(pro.origin.stats.projectileModel + "Fly");

        projectiles.Add(pro);

        return pro;
    }

    /// <summary>
    /// A projectile finishes on the first step that does not reduce its distance to end. Example: 1
    /// unit away at 0.6 per frame gives distances 0.4, then 0.2 past the end, then 0.8, so it
    /// finishes on the third frame. A zero velocity finishes on the first frame.
    /// </summary>
    private void UpdateProjectiles()
    {
        // Finished projectiles are collected first because removing from projectiles while
        // enumerating it would throw.
        List<Projectile> finished = new List<Projectile>();

        foreach(Projectile p in projectiles)
        {
            float dist = (p.end - p.mapPosition).magnitude;

            p.mapPosition += p.velocity * Time.deltaTime;

            float newDist = (p.end - p.mapPosition).magnitude;

            p.sprite.transform.position = map.MapToReal(p.mapPosition, -6f);

            if(newDist >= dist)
            {
                finished.Add(p);
            }
        }

        foreach(Projectile p in finished)
        {
            // Default handling: direct damage only if the target is alive and within
            // _impactZoneRadius of the projectile; the hit sound and AOE at end follow a hit, or
            // always when needsTarget is false.
            if(p.dealDamageCallback == null)
            {
                bool dealtDamage = false;
                
                if(p.target.IsAlive())
                {
                    if((p.mapPosition - p.target.mapPosition).magnitude <= _impactZoneRadius)
                    {
                        p.origin.ApplyDamage(p.target, p.origin.stats.attackDamage, p.origin.stats.damageType);
                        dealtDamage = true;
                    }
                }

                if(dealtDamage || !p.needsTarget)
                {
                    p.origin.PlayRangeHit();
                    p.origin.DealAOEDamageAtTarget(p.end);
                }
            }
            else if(p.target.IsAlive())
            {
                p.origin.PlayRangeHit();
                p.dealDamageCallback(p);
            }

            // The impact effect always plays, half a unit below the end point in map y.
            Vector3 impactPos = levelEngine.map.MapToReal(new Vector2(p.end.x, p.end.y - 0.5f), -10000f);
            p.origin.CreateImpactFX(null, impactPos);

            GameObject.Destroy(p.sprite.gameObject);
            projectiles.Remove(p);
        }
    }
//* End of Projectiles


//* Selection
    public enum SelectionPhase
    {
        None = 0,
        Group,
        SameType,
        Single,
        Max
    }

    /// <summary>
    /// Link distance for the flood fill in SmartSelectUnitGroup.
    /// </summary>
    private const float _radiusForSmartSelect = 4.5f;
    private SelectionPhase selectionPhase = SelectionPhase.None;
    private MEUnit lastSelectedUnit = null;
    
    /// <summary>
    /// Passing resetCycle false keeps lastSelectedUnit so the tap cycle continues.
    /// </summary>
    public void DeselectAll(bool resetCycle)
    {
        foreach (MEUnit u in selectedUnits)
        {
            u.SetSelected(false);
        }

        selectedUnits.Clear();

        if(resetCycle)
            lastSelectedUnit = null;
    }

    public void RemoveUnitFromSelection(MEUnit unit)
    {
        selectedUnits.Remove(unit);
        unit.SetSelected(false);
    }

    public void ToggleUnitSelection(MEUnit unit)
    {
        if(selectedUnits.Contains(unit))
        {
            RemoveUnitFromSelection(unit);
        }
        else
        {
            AddUnitToSelection(unit);
        }
    }

    /// <summary>
    /// Once something is selected, immovable units are refused, so an immovable unit can only be
    /// selected into an empty selection. Duplicates are ignored.
    /// </summary>
    public void AddUnitToSelection(MEUnit unit)
    {
        if (selectedUnits.Count == 0 || unit.stats.movable)
        {
            if(!selectedUnits.Contains(unit))
            {
                selectedUnits.Add(unit);
                unit.SetSelected(true);
            }
        }
    }

    /// <summary>
    /// Repeated taps on one unit go Group, SameType, Single, then deselect; tapping a different
    /// unit restarts at Group. When a group holds one unit the phase jumps to Single, so the next
    /// tap deselects. When it holds one type the phase jumps to SameType, so the next tap selects
    /// only the tapped unit.
    /// </summary>
    public void HandleSelection(MEUnit unit)
    {
        if(lastSelectedUnit == null || unit != lastSelectedUnit)
            selectionPhase = SelectionPhase.None;

        selectionPhase = selectionPhase + 1;

        if(selectionPhase == SelectionPhase.Max)
            selectionPhase = SelectionPhase.None;

        lastSelectedUnit = unit;

        if(selectionPhase == SelectionPhase.None)
        {
            DeselectAll(true);
        }
        else if(selectionPhase == SelectionPhase.Single)
        {
            SelectSingleUnit(unit);
        }
        else if(selectionPhase == SelectionPhase.SameType)
        {
            SelectUnitGroup(unit, true);

            if(selectedUnits.Count == 1)
                selectionPhase = SelectionPhase.Single;
        }
        else // group
        {
            SelectUnitGroup(unit, false);

            if(selectedUnits.Count == 1)
            {
                selectionPhase = SelectionPhase.Single;
            }
            else if(IsSelectionSameType())
            {
                selectionPhase = SelectionPhase.SameType;
            }
        }
    }

    // Selected units are all the same type?
    private bool IsSelectionSameType()
    {
        string type = null;

        foreach(MEUnit u in selectedUnits)
        {
            if(type == null)
            {
                type = u.stats.unitType;
            }
            else if(type != u.stats.unitType)
            {
                return false;
            }
        }

        return true;
    }

    public void SelectSingleUnit(MEUnit unit)
    {
        DeselectAll(false);
        AddUnitToSelection(unit);
    }

    /// <summary>
    /// Uses the default link radius of 4.5.
    /// </summary>
    public List<MEUnit> SmartSelectUnitGroup(Vector2 mapPos, int faction)
    {
        return SmartSelectUnitGroup(mapPos, faction, _radiusForSmartSelect);
    }

    /// <summary>
    /// Flood fill that starts with non-tower units of the faction near mapPos and then adds any
    /// unit within radius of an already found one, so a chain of units each at most radius apart is
    /// selected. Towers are neither included nor used as links, and the found set keeps each unit
    /// enqueued once.
    /// </summary>
    public List<MEUnit> SmartSelectUnitGroup(Vector2 mapPos, int faction, float radius)
    {
        Queue<MEUnit> checkQueue = new Queue<MEUnit>();
        HashSet<MEUnit> found = new HashSet<MEUnit>();

        // find direct radius near units
        List<MEUnit> near = FindFactionUnitsInRadius(mapPos, faction, radius);
        foreach(MEUnit u in near)
        {
            if(u.stats.unitClass != MEUnitClass.Tower)
            {
                found.Add(u);
                checkQueue.Enqueue(u);
            }
        }

        // find units near
        while(checkQueue.Count > 0)
        {
            MEUnit check = checkQueue.Dequeue();
            List<MEUnit> foundFromCheck = FindFactionUnitsInRadius(check.mapPosition, faction, radius);
            
            foreach(MEUnit u in foundFromCheck)
            {
                if(!found.Contains(u) && u.stats.unitClass != MEUnitClass.Tower)
                {
                    found.Add(u);
                    checkQueue.Enqueue(u);
                }
            }
        }

        return found.ToList();
    }

    /// <summary>
    /// The friendly home tower is always selected alone, and an immovable unit leaves the selection
    /// empty. The baseStats fields decide these checks, while stats decides type matching.
    /// </summary>
    private void SelectUnitGroup(MEUnit unit, bool sameTypeOnly)
    {
        DeselectAll(false);

        if(unit.baseStats.unitType == "HomeTowerFriendly")
        {
            // only 1 home tower can ever be on the map..
            SelectSingleUnit(unit);
            return;
        }

        if(!unit.baseStats.movable)
            return;


        List<MEUnit> found = SmartSelectUnitGroup(unit.mapPosition, unit.faction);

        foreach(MEUnit u in found)
        {
            if(!sameTypeOnly || unit.stats.unitType == u.stats.unitType)
            {
                AddUnitToSelection(u);
            }
        }

    }
//* End of Selection


//* Unit Orders
    public void MoveSelectedUnitsTo(Vector2 target, bool forceMove)
    {
        if(selectedUnits.Count == 0)
            return;

        if(MoveUnitsTo(selectedUnits, target, forceMove))
        {
            if(orderMarker != null)
                GameObject.DestroyImmediate(orderMarker.gameObject);

            orderMarker = GameObject.Instantiate(LevelEngine.instance.library.mapMarkerPrefab) as MapMarker;

            string model = "AttackMove";
            if(forceMove)
            {
                model = "ForceMove";
            }

            orderMarker.duration = 2.0f;
            orderMarker.SetModel(model);
            map.PlaceInUnitLayer(orderMarker.gameObject, target, 0);

            if(forceMove)
            {
                SoundPlayer.instance.PlaySound("Battle", "OrderForceMove", 1.0f, false);
            }
            else
            {
                SoundPlayer.instance.PlaySound("Battle", "OrderAttack", 1.0f, false);
            }
        }
    }

    /// <summary>
    /// One path is computed from the first unit and shared by all; units in NoControl or
    /// SpecialAction are left alone. Callers must pass a non-empty list, which MoveSelectedUnitsTo
    /// checks. It returns false when the first unit is immovable or no path exists.
    /// </summary>
    public bool MoveUnitsTo(List<MEUnit> units, Vector2 target, bool forceMove)
    {
        MEUnit leader = units.First();

        if(!leader.baseStats.movable)
            return false;

        List<Vector2> path = null;

        path = map.FindPath(leader.mapPosition, target, 0.5f);

        // did we succeed?
        if(path != null)
        {
            foreach(MEUnit u in units)
            {
                if(u.mode != MEUnit.Mode.NoControl && u.mode != MEUnit.Mode.SpecialAction)
                {
                    if(u.currentAction != null)
                        u.currentAction.EndAction();
                    
                    u.SetPath(path);

                    if(forceMove)
                    {
                        u.mode = MEUnit.Mode.ForceMove;
                    }
                }
            }

            return true;
        }

        return false;
    }
//* End of Unit Orders


//* Unit Targeting

    public List<MEUnit> GetSelectedUnits()
    {
        return selectedUnits;
    }

    /// <summary>
    /// For each controllable selected unit: a unit already fighting this target keeps doing so; a
    /// unit in range stops, and buffers go Idle while others start Fighting; any other unit chases.
    /// The target marker and sound appear if any unit was controllable.
    /// </summary>
    public void OrderSelectedUnitsTarget(MEUnit target)
    {
        bool commanded = false;

        List<Vector2> path = null;

        foreach(MEUnit u in selectedUnits)
        {
            // don't affect units that aren't available for authorative control only
            if(u.mode != MEUnit.Mode.NoControl && u.mode != MEUnit.Mode.SpecialAction)
            {
                commanded = true;

                // note: this means that this unit was already ordered to attack said target...
                // and not-necesarilly in-range, but still ordered ... stop everything.
                if(u.mode == MEUnit.Mode.Fighting && u.attackTarget == target)
                {
                    continue;
                }

                // release current actions for attack
                if(u.currentAction != null)
                    u.currentAction.EndAction();

                if(u.IsInAttackRange(target))
                {
                    u.StopMove();

                    if(u.stats.buffer)
                    {
                        u.mode = MEUnit.Mode.Idle;
                    }
                    else
                    {
                        u.mode = MEUnit.Mode.Fighting;
                        u.attackTarget = target;
                    }
                }
                else
                {
                    // not already in attack range, move in and then attack!

                    // CHANGE -> since we are somewhat assured that the SetChase function 
                    // will be calculated the same way each time... 
                    // calculate just one for the group instead of for each unit = TONS OF SAVED CPU

                    u.SetChase(target, true, true, path);
                    
                    // calculate path only once
                    if(path == null)
                        path = u.GetCurrentChasePath();
                }
            }
        }


        if(commanded)
        {
            TargetUnit t = GameObject.Instantiate(MELibrary.instance.targetUnitPrefab) as TargetUnit;
            t.AddToUnit(target);

            SoundPlayer.instance.PlaySound("Battle", "TargetEnemy", 1.0f, false);
        }
    }

    /// <summary>
    /// Replaces any existing rally marker with one at mapPosition.
    /// </summary>
    public void ShowRallyFlag(Vector2 mapPosition)
    {
        HideRallyFlag();

        rallyMarker = GameObject.Instantiate(LevelEngine.instance.library.mapMarkerPrefab) as MapMarker;

        rallyMarker.SetModel("Rally");
        map.PlaceInUnitLayer(rallyMarker.gameObject, mapPosition, 0);
    }

    /// <summary>
    /// Destroys the current rally marker, if any.
    /// </summary>
    public void HideRallyFlag()
    {
        if(rallyMarker != null)
            GameObject.Destroy(rallyMarker.gameObject);
    }

    /// <summary>
    /// Shows the flag at the last point of the rally path, or hides it when there is no path.
    /// </summary>
    public void UpdateRallyFlag()
    {
        if(playerRallyPath != null && playerRallyPath.Count > 0)
        {
            ShowRallyFlag(playerRallyPath[playerRallyPath.Count - 1]);
        }
        else
        {
            HideRallyFlag();
        }
    }

    /// <summary>
    /// A target within 2 units of faction 0's spawner clears the rally path and returns true. The
    /// method returns false only when pathfinding fails, which leaves the previous rally path in
    /// place.
    /// </summary>
    public bool SetPlayerRallyPath(Vector2 to)
    {
        Vector2 from = LevelEngine.instance.factions[0].playerSpawner.GetPosition();

        if((from - to).magnitude < 2.0f)
        {
            playerRallyPath = null;
            return true;
        }

        List<Vector2> path = map.FindPath(from, to, 0.5f);

        if(path != null)
        {
            playerRallyPath = path;
            return true;
        }

        return false;
    }
//* End of Unit Targeting


//* Unit Recalculation Helpers

    public void FilterSelectionByUnitType(string type, bool oneUnitOnly)
    {
        // Becomes true after the first matching unit, so later matches are removed when
        // oneUnitOnly is set.
        bool added = false;

        // NOTE: since we want to remove from selectedUnits,
        // make a copy of it so we can iterate the copy
        // instead
        List<MEUnit> copy = new List<MEUnit>(selectedUnits);

        foreach(MEUnit unit in copy)
        {
            if(unit.stats.unitType != type)
            {
                RemoveUnitFromSelection(unit);
            }
            else
            {
                if(oneUnitOnly && added)
                {
                    RemoveUnitFromSelection(unit);
                }

                added = true;
            }
        }
    }

    /// <summary>
    /// For each unit type, removes count / 2 units with integer division: 5 units lose 2 and keep
    /// 3, while a lone unit is kept.
    /// </summary>
    public void SelectionHalve()
    {
        List<string> used = selectedUnits.Select((a) => a.stats.unitType).Distinct().ToList();

        foreach(string type in used)
        {
            int count = selectedUnits.Where((a) => a.stats.unitType == type).Count();
            int remove = count / 2;

            if(remove > 0)
            {
                RemoveSpecificUnitsFromSelection(type, remove);
            }
        }
    }

    /// <summary>
    /// Works on a copy because RemoveUnitFromSelection changes selectedUnits; removes matching
    /// units in selection order until count have been removed.
    /// </summary>
    public void RemoveSpecificUnitsFromSelection(string unitType, int count)
    {
        List<MEUnit> copy = new List<MEUnit>(selectedUnits);
        int removed = 0;

        foreach(MEUnit u in copy)
        {
            if(u.stats.unitType == unitType)
            {
                RemoveUnitFromSelection(u);
                removed += 1;
            }

            if(removed >= count)
                break;
        }
    }

    /// <summary>
    /// Counts only living faction 0 units of the given type.
    /// </summary>
    public int CountSelectedUnits(string unitType)
    {
        int count = 0;

        foreach(MEUnit u in GetSelectedUnits())
        {
            if(u.faction != 0 || !u.IsAlive())
                continue;

            if(u.stats.unitType == unitType)
            {
                ++count;
            }
        }

        return count;
    }

        /// <summary>
        /// Checks closest units that are withing <paramref name="attacker"/> attack-range.
        /// </summary>
        /// <param name="attacker">Source of attack.</param>
        /// <param name="includeEnemy">Include attackable units belonging to another <see cref="MEUnit.faction"/>.</param>
        /// <param name="includeAlly">Include attackable units belonging to the same <see cref="MEUnit.faction"/>.</param>
        public IEnumerable<MEUnit> FindUnitsInAttackRange(MEUnit attacker, bool includeAlly, bool includeEnemy)
        {
            // A cheap radius query with a margin of 3 beyond attack range gathers candidates, then
            // IsInAttackRange filters them; results are produced lazily as the caller enumerates.
            IEnumerable<MEUnit> candidates = GetUnitsInCutoffRadius(attacker.mapPosition, attacker.stats.attackRange + 3);
            foreach (MEUnit u in candidates)
            {
                bool isAlly = u.faction == attacker.faction;
                bool include = (includeAlly && isAlly) || (includeEnemy && !isAlly);
                if (include && attacker.IsInAttackRange(u))
                {
                    yield return u;
                }
            }
        }
        
    /// <summary>
    /// Cached count per faction of Unit and Hero class units, with towers excluded; it is refreshed
    /// only in AddUnit and DestroyTaggedUnits.
    /// </summary>
    private Dictionary<int, int> unitCount;

    private void UnitCount_InitDict()
    {
        unitCount = new Dictionary<int, int>();
        unitCount.Add(0, 0);
        unitCount.Add(1, 0);
    }

    /// <summary>
    /// Rebuilt from scratch over all units; a unit whose faction is not 0 or 1 would throw here.
    /// </summary>
    private void UnitCount_RecalcAll()
    {
        unitCount[0] = 0;
        unitCount[1] = 0;

        foreach(MEUnit u in units)
        {
            if(u.stats.unitClass == MEUnitClass.Unit || u.stats.unitClass == MEUnitClass.Hero)
            {
                unitCount[u.faction] += 1;
            }
        }
    }

    /// <summary>
    /// Valid only for factions 0 and 1; other keys throw.
    /// </summary>
    public int GetUnitCount(int faction)
    {
        return unitCount[faction];
    }
//* End of Unit Recalculation Helpers
}
