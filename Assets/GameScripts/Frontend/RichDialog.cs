/*
 * Builds a picture dialog from the "RichDialog" resource, which is loaded once and cached in a
 * static field. It fills the dialog's title, description and sprite, then parents it under the
 * MainCamera-tagged object named "UICamera". Show returns the new dialog, or null if it could not
 * be built; Close destroys it.
 */
using UnityEngine;
using System.Linq;

public class RichDialog : MonoBehaviour {

	public UILabel title;
	public UILabel description;
	public UISprite picture;
	
	static GameObject richDialogPrefab = null;
	
	// Use this for initialization
	void Start () {
	
	}
		
	public static RichDialog Show(string spriteName, string title, string description = ""){

		RichDialog result = null;
		
		if (richDialogPrefab == null){
			LoadPrefab();
		}
		
		GameObject instance = Instantiate(richDialogPrefab) as GameObject;
		
		GameObject cameraContainer = 
			GameObject.FindGameObjectsWithTag("MainCamera")
				.Where(a=>a.name == "UICamera").First();
	
		if (instance == null || cameraContainer == null){
			Debug.Log("Critical ERROR showing rich dialog!");
		}
		else{

			RichDialog ri = instance.GetComponent<RichDialog>();
			
			ri.title.text = title;
			ri.description.text = description;
			ri.picture.spriteName = spriteName;
			
			ri.gameObject.AttachAndNormalize(cameraContainer);
			
			ri.gameObject.transform.localPosition = new Vector3(0,0,-800);
            result = ri;
		}

        return result;
	}
	
	static void LoadPrefab(){
		richDialogPrefab = Resources.Load("RichDialog") as GameObject;
	}
	
	public void Close(){
		Destroy(gameObject);
	}
	
	void OnCloseButtonClicked(){
		Close();
	}
}
