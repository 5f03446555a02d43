/*
 * Steers one unit along a list of 2D waypoints by returning a combined steering force each time
 * GetPathForce is called. On the first call after StartPath, it finds the waypoint nearest the
 * unit and aims at the next one. It then adds weighted seek, avoidance, map-edge and anti-stacking
 * forces from the unit. Afterwards it moves the goal ahead once the unit is within the goal
 * radius, which is 2 for intermediate waypoints and 1 for the last. MoveEnded and Active report
 * whether that last goal has been reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathMover
{
	public PathMover(MEUnit unit, List<Vector2> path)
	{
		this.unit = unit;
		this.StartPath(path);
	}

	public List<Vector2> GetPath()
	{
		return this.path;
	}

	public void StartPath(List<Vector2> path)
	{
		this.path = path;
		// Setting the index to -1 makes the next GetPathForce search for the nearest waypoint
		// again, so a new path is picked up wherever the unit currently stands.
		this.currentPathPosition = -1;
	}

	public Vector2 EndPoint()
	{
		if (this.path == null || this.path.Count == 0)
		{
			return Vector2.zero;
		}
		return this.path[this.path.Count - 1];
	}

	private bool GoalReached()
	{
		if ((this.unit.mapPosition - this.currentGoal).magnitude <= this.goalRadius)
		{
			return true;
		}
		return false;
	}

	private void SetGoalOnCurrentPathPosition()
	{
		// The final waypoint gets a tighter radius, 1 instead of 2, so the unit stops closer to
		// the end point than it passes by intermediate points.
		float radius = 2f;
		if (this.currentPathPosition >= this.path.Count - 1)
		{
			radius = 1f;
		}
		this.currentGoal = this.path[this.currentPathPosition];
		this.goalRadius = radius;
	}

	public Vector2 GetPathForce()
	{
		Vector2 force = new Vector2(0f, 0f);
		if (this.currentPathPosition == -1)
		{
			this.FindCurrentPathPosition();
			this.SetGoalOnCurrentPathPosition();
		}
		bool isMoving = false;
		if (this.unit.mode == MEUnit.Mode.ForceMove)
		{
			isMoving = true;
		}
		// The seek term is a unit vector toward the goal times 3. Avoidance is weighted 4, which
		// outweighs it, while map edges count 2.5 and anti-stacking 1.8.
		force = (this.currentGoal - this.unit.mapPosition).normalized * PathMover._pathForceWeight;
		force += this.unit.Steer_UnitAvoidance(this.unit.preferredVelocity, isMoving) * PathMover._obstacleAvoidanceForceWeight;
		force += this.unit.Steer_MapEdges() * PathMover._mapObstacleForceWeight;
		force += this.unit.Steer_AntiStacking(1.6f, false) * PathMover._antiStackingForceWeight;
		// The advance check runs after the force is computed, so a newly reached goal affects
		// steering from the next call onward.
		this.CheckPathAdvance();
		return force;
	}

	private void FindCurrentPathPosition()
	{
		// The strict less-than keeps the earliest waypoint on a tie. The index then steps one
		// ahead unless it is already the last, so with the nearest at index 0 of 4 the goal
		// becomes index 1.
		float closestDistance = float.MaxValue;
		for (int i = 0; i < this.path.Count; i++)
		{
			Vector3 from = this.unit.mapPosition;
			if ((from - (Vector3)this.path[i]).magnitude < closestDistance)
			{
				closestDistance = (from - (Vector3)this.path[i]).magnitude;
				this.currentPathPosition = i;
			}
		}
		if (this.currentPathPosition < this.path.Count - 1)
		{
			this.currentPathPosition++;
		}
	}

	private void CheckPathAdvance()
	{
		if (!this.GoalReached())
		{
			return;
		}
		if (this.currentPathPosition >= this.path.Count - 1)
		{
			return;
		}
		this.currentPathPosition++;
		this.SetGoalOnCurrentPathPosition();
	}

	public bool MoveEnded()
	{
		// True only while the goal is the last waypoint and the unit is within radius 1 of it.
		return this.path != null && this.currentPathPosition >= this.path.Count - 1 && this.GoalReached();
	}

	public bool Active()
	{
		return this.path != null && !this.MoveEnded();
	}

	/// <summary>
	/// These static weights are shared by every PathMover, so changing one affects all units.
	/// </summary>
	public static float _pathForceWeight = 3f;

	public static float _mapObstacleForceWeight = 2.5f;

	public static float _obstacleAvoidanceForceWeight = 4f;

	public static float _antiStackingForceWeight = 1.8f;

	private List<Vector2> path;

	private MEUnit unit;

	private int currentPathPosition = -1;

	private Vector2 currentGoal;

	private float goalRadius;
}
