/*
 * Plays a unit's animated sprite in the UI, stepping it by hand from real time instead of relying
 * on the sprite's own animator. SetModel loads the animation library, starts Walk and disables the
 * animator. Update then advances the animation each frame, and at most once every two seconds
 * gives a Walk clip an even chance to switch to Attack. When any clip completes, the callback
 * returns it to Walk.
 */
using UnityEngine;

public class UnitUIModel : MonoBehaviour {
	
	tk2dAnimatedSprite modelAnimation;
	float lastFrame;
	/// <summary>
	/// MinValue makes the first check after SetModel pass at once.
	/// </summary>
	float lastChange = float.MinValue;
	
    public void SetModel(string modelName) {
		modelAnimation = this.gameObject.GetComponent<tk2dAnimatedSprite>();
		modelAnimation.Library = MELibrary.instance.GetUnitAnimation(modelName);
		modelAnimation.Play("Walk");
		modelAnimation.animationCompleteDelegate = BackToWalk;
        modelAnimation.Animator.enabled = false;
        // Resetting lastFrame here keeps the first manual step from covering all the time since
        // startup.
        lastFrame = Time.realtimeSinceStartup;
    }
    
    public Bounds GetSpriteBounds() { 
        if(modelAnimation != null) {
            return modelAnimation.CurrentSprite.GetBounds();
        }
        // Returns an empty Bounds when no model has been set.
        return new Bounds();
    }
	
	void Start () {
		
	}
	
	void Update () {
		if(modelAnimation != null) {
			// development setup does not auto play animations in editor mode, this workaround forces it by calling update manually.  
			modelAnimation.Animator.UpdateAnimation(Time.realtimeSinceStartup - lastFrame);
			lastFrame = Time.realtimeSinceStartup;
			CheckAnimChange();
		}
	}
	
	void CheckAnimChange() {
		if(modelAnimation == null) {
			return;
		}
		if(Time.realtimeSinceStartup - lastChange >= 2.0f) {
			lastChange = Time.realtimeSinceStartup;
			if(modelAnimation.CurrentClip.name == "Walk") {
				if(Random.value < 0.5f) {
					modelAnimation.Play("Attack");
				}
			}
		}
	}
	
	//call back fired when an animation completes
	void BackToWalk(tk2dAnimatedSprite sprite, int clipID) {
		sprite.Play("Walk");
	}
}
