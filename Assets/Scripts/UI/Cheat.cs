/*
 * Long presses on objects with StepID 1, 2, 3 advance a static step shared by all instances.
 * Pressing them in that order reaches step 3, which is logged and then reset; any out-of-order
 * press resets the step to -1.
 */
using UnityEngine;

public class Cheat : MonoBehaviour {
	public int StepID;
	static int lastStep = -1;
	
	void OnEnable () {
		lastStep = -1;
		EasyTouch.On_LongTapEnd += OnLongPress;
	}
	
	void OnDisable () {
		EasyTouch.On_LongTapEnd -= OnLongPress;
	}
	
	void OnLongPress( Gesture gest ) {
		if (gest.pickObject != gameObject)
			return;
		
		if (StepID == 1) {
			lastStep = 1;
		} else if (StepID == 2) {
			if (lastStep == 1)
				lastStep = 2;
			else
				lastStep = -1;
		} else if (StepID == 3) {
			if (lastStep == 2)
				lastStep = 3;
			else
				lastStep = -1;
		}
		Debug.Log(lastStep);
		if (lastStep == 3) {
			lastStep = -1;
		}
	}
}
