/*
 * Shows a news text in front of the first UI root's camera, at local z -200, and destroys itself
 * five seconds after ShowNews is called.
 */
using UnityEngine;

public class FlyingNews : MonoBehaviour {

	public UILabel text;

	void Start() {
	
	}

	public void ShowNews(string news) {
		transform.parent = UIRoot.list[0].GetComponentInChildren<Camera>().transform;
		transform.localScale = new Vector3(1, 1, 1);
		transform.localPosition = new Vector3(0, 0, -200);

		text.text = news;
		Destroy(gameObject, 5.0f);
	}
}
