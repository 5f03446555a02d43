using UnityEngine;

/// <summary>
/// Magic bar on the right side.
/// </summary>
public class MagicBar : MonoBehaviour 
{
	public GameObject magicHandlerPrefab;

	// Use this for initialization
	void Start () 
	{	
		var levelEngine = LevelEngine.instance;

		int index = 0;
		//Build magic handlers for every magic power
		foreach (string magic in levelEngine.magicAbilities.Keys)
		{
			GameObject newHandler = Instantiate(magicHandlerPrefab) as GameObject;
			newHandler.transform.parent = gameObject.transform;
			newHandler.transform.localScale = new Vector3(0.35f,0.35f,1);
			newHandler.transform.localPosition = new Vector3(0, 0, -5.0f);
			// Children are named Magic0, Magic1… in key order. The background object takes the
			// magic's own name, so it can be found by that name.
			newHandler.name = "Magic"+index;
			index++;

			MagicHandler handler = newHandler.GetComponent<MagicHandler>();
			handler.background.gameObject.name = magic;
			handler.SetMagic(magic);
		}

		UIGrid grid = gameObject.GetComponent<UIGrid>();
		// Repositioning runs once, after all handlers are parented, so the grid lays them out
		// together.
		grid.Reposition();
	}
	
}
