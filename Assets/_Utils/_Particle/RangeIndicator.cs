/*
 * Particle ring that follows a unit. Init stores the unit and range, snaps the object to the unit
 * and emits a single circle of yellow particles; Update keeps the object at the unit's world
 * position.
 */
using UnityEngine;

public class RangeIndicator : MonoBehaviour
{
	private MEUnit myUnit;
	private float range;

	private void Start()
	{
	}

	public void Init(MEUnit unit, float range)
	{
		myUnit = unit;
		this.range = range;
		Update();
		Emit();
	}

	private void Emit()
	{
		// 25 particles per unit of range: range 4 gives 100 particles spaced 3.6 degrees apart.
		float particleCount = range * 25;
		particleSystem.Clear();
		
		for(float f = 0.0f; f<360.0f; f+=(360.0f/particleCount))
		{
			// The circle's centre is raised by 0.5 in y.
			Vector3 position = new Vector3(range * Mathf.Cos(Mathf.Deg2Rad * f), 0.5f + range * Mathf.Sin(Mathf.Deg2Rad * f), -100.0f);
			particleSystem.Emit(position, Vector3.zero, 0.3f, 30.0f, Color.yellow);
		}
	}

	private void Update()
	{
		if(myUnit != null)
		{
			 transform.localPosition = myUnit.gameObject.transform.position;
		}
	}
}
