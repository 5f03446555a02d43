/*
 * Each frame copies the player's resources, truncated to int, into this object's UILabelCounter,
 * writing only when the value changes.
 */
using UnityEngine;

public class ResourceLabelHandler : MonoBehaviour {
	private PlayerSpawnerResource playerSpawner;
	private UILabelCounter counter;
	
	void Start () {
		playerSpawner = LevelEngine.instance.factions[0].playerSpawner;
		counter = gameObject.GetComponent<UILabelCounter>();
	}
	
	void Update () {
		int r = (int)playerSpawner.GetResources();
		if(r != counter.value) {
			counter.value = r;
		}
	}
}
