using UnityEngine;

// the battle camera: pans over the map and zooms within limits
public class CameraControl : MonoBehaviour {
	public float minZoom = 3f;
	public float maxZoom = 10f;

	public Vector3 GetCameraPosition() {
		return transform.position;
	}

	// moves by a distance in screen pixels from where the swipe started
	public void SetRelativeCameraPos(Vector3 startPosition, Vector2 screenDelta) {
		// orthographicSize is half the view height in world units, so one pixel is
		// 2*size/Screen.height units. With size 5 on a 1000 px screen, a 100 px swipe moves the
		// camera 1 unit.
		Vector3 delta = screenDelta * (camera.orthographicSize * 2f / Screen.height);
		SetPosition(startPosition + delta);
	}

	// a positive amount (in screen pixels) zooms in
	public void ZoomCamera(float amount) {
		float size = camera.orthographicSize - amount * camera.orthographicSize * 2f / Screen.height;
		camera.orthographicSize = Mathf.Clamp(size, minZoom, maxZoom);
	}

	public void CenterCameraOnMapPos(Vector2 mapPos) {
		SetPosition(LevelEngine.instance.map.MapToReal(mapPos));
	}

	// the centre of the view stays over the map
	void SetPosition(Vector3 pos) {
		MapDefinition def = LevelEngine.instance.map.GetDefinition();
		// The corners are sorted with min/max because MapToReal may flip an axis, so a and b can
		// come in either order.
		Vector3 a = LevelEngine.instance.map.MapToReal(Vector2.zero);
		Vector3 b = LevelEngine.instance.map.MapToReal(new Vector2(def.width, def.height));
		pos.x = Mathf.Clamp(pos.x, Mathf.Min(a.x, b.x), Mathf.Max(a.x, b.x));
		pos.y = Mathf.Clamp(pos.y, Mathf.Min(a.y, b.y), Mathf.Max(a.y, b.y));
		pos.z = transform.position.z;
		transform.position = pos;
	}
}
