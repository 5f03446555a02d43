// Stand-in for Unity's built-in components the game calls: Camera (orthographic screen/world conversion,
// looking along +z), Box and Sphere colliders with Physics.Raycast/RaycastAll against active objects,
// AudioSource (play state, no sound output), ParticleSystem (playing for its duration), LineRenderer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public static Camera main {
			get {
				// A disabled Camera component still counts here. Unity's Camera.main takes only an
				// enabled one.
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() != null);
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
				c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(((w.x - c.x) / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
				((w.y - c.y) / orthographicSize + 1f) * 0.5f * Screen.height, w.z - c.z);
		}

		/// <summary>
		/// The camera is always treated as orthographic, looking along +z, because the orthographic
		/// flag is never read. Unity projects perspective cameras differently.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale))); } }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// The sphere is tested as its enclosing cube, so rays passing near the cube's corners hit
		/// here but would miss in Unity.
		/// </summary>
		public override Bounds bounds {
			get {
				Vector3 s = BoxCollider.Abs(transform.lossyScale);
				float r = radius * Math.Max(s.x, Math.Max(s.y, s.z)) * 2f;
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r));
			}
		}
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in PlayerLoop.colliders.ToList()) {
				float d;
				if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy || !c.bounds.IntersectRay(ray, out d) || d > distance) continue;
				hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
			}
			// Hits come nearest first, whereas Unity leaves RaycastAll's order undefined.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity) { return RaycastAll(new Ray(origin, direction), distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = float.PositiveInfinity)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, distance);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public int priority = 128;
		public float dopplerLevel = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		bool playing;
		float startTime;
		public bool isPlaying { get { return playing && clip != null && (loop || Time.realtimeSinceStartup < startTime + clip.length); } }
		public void Play() { playing = true; startTime = Time.realtimeSinceStartup; }
		public void Stop() { playing = false; }
		/// <summary>
		/// Nothing plays and isPlaying is unaffected, unlike Unity, which plays the clip once
		/// alongside the source's own clip.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		bool playing;
		float startTime;
		public bool isPlaying { get { return playing && (loop || Time.time < startTime + duration); } }
		public void Play(bool withChildren = true) { playing = true; startTime = Time.time; }
		public void Stop(bool withChildren = true) { playing = false; }
		public void Clear(bool withChildren = true) { }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color) { }
		public void Simulate(float t, bool withChildren = true, bool restart = true) { playing = true; startTime = Time.time - t; }
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public readonly List<Vector3> positions = new List<Vector3>();
		public Color startColor = Color.white, endColor = Color.white;
		public float startWidth = 1f, endWidth = 1f;
		public void SetVertexCount(int count) { while (positions.Count < count) positions.Add(Vector3.zero); if (positions.Count > count) positions.RemoveRange(count, positions.Count - count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}
}
