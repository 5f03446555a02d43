// Stand-in for 2D Toolkit (tk2d), the sprite plug-in, which is absent. The art is missing: a sprite
// collection holds sprite names only, each sprite one unit square. An animated sprite plays a named clip
// frame by frame at its fps in game time and calls animationCompleteDelegate when a clip that does not
// loop ends; a sprite made with AddComponent gets a box collider so a tap can pick it. Written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	public Bounds GetBounds() { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		int id = spriteNames.IndexOf(name);
		return id < 0 ? 0 : id;
	}
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;

	public Vector3 scale {
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	public bool FlipX {
		get { return scale.x < 0; }
		set { Vector3 s = scale; s.x = value ? -Mathf.Abs(s.x) : Mathf.Abs(s.x); scale = s; }
	}

	public tk2dSpriteDefinition CurrentSprite {
		get { return new tk2dSpriteDefinition { name = Collection != null && spriteId < Collection.spriteNames.Count ? Collection.spriteNames[spriteId] : "" }; }
	}

	public void SetSprite(string name) { spriteId = Collection != null ? Collection.GetSpriteIdByName(name) : 0; }

	/// <summary>
	/// Empty in this stub, unlike tk2d, where Build rebuilds the sprite's mesh from its current
	/// definition. Here there is no mesh, so changes to spriteId, scale or color live only in these
	/// fields.
	/// </summary>
	public void Build() { }

	public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData collection, int spriteId)
	{
		tk2dSprite s = go.AddComponent<tk2dSprite>();
		s.Collection = collection;
		s.spriteId = spriteId;
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
		return s;
	}
}

public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }
	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; i++) if (clips[i].name == name) return i;
		return -1;
	}
}

// what advances an animated sprite: each frame on its own, or by hand when disabled
public class tk2dSpriteAnimator
{
	public bool enabled = true;
	internal tk2dAnimatedSprite sprite;
	public void UpdateAnimation(float deltaTime) { sprite.Advance(deltaTime); }
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public AnimationCompleteDelegate animationCompleteDelegate;
	public tk2dSpriteAnimation Library;

	tk2dSpriteAnimator animator;
	int clipId = -1;
	float clipTime;
	float fps;
	bool playing;

	public tk2dSpriteAnimator Animator {
		get { if (animator == null) animator = new tk2dSpriteAnimator { sprite = this }; return animator; }
	}

	public tk2dSpriteAnimationClip CurrentClip { get { return Library != null && clipId >= 0 && clipId < Library.clips.Length ? Library.clips[clipId] : null; } }
	public float ClipFps { get { return fps; } set { fps = value; } }

	public void Play(string name)
	{
		int id = Library != null ? Library.GetClipIdByName(name) : -1;
		if (id < 0) { Debug.LogError("Unable to find clip named '" + name + "' in library"); return; }
		PlayClip(id, 0f);
	}

	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime)
	{
		int id = Library != null ? System.Array.IndexOf(Library.clips, clip) : -1;
		if (id >= 0) PlayClip(id, clipStartTime);
	}

	void PlayClip(int id, float startTime)
	{
		clipId = id;
		clipTime = startTime;
		fps = Library.clips[id].fps;
		playing = true;
		ShowFrame();
	}

	void ShowFrame()
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (clip == null || clip.frames.Length == 0) return;
		int frame = (int)(clipTime * fps);
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop) frame %= clip.frames.Length;
		frame = Mathf.Min(frame, clip.frames.Length - 1);
		spriteId = clip.frames[frame].spriteId;
		if (clip.frames[frame].spriteCollection != null) Collection = clip.frames[frame].spriteCollection;
	}

	internal void Advance(float deltaTime)
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (!playing || clip == null) return;
		clipTime += deltaTime;
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime * fps >= clip.frames.Length) {
			playing = false;
			ShowFrame();
			if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
			return;
		}
		ShowFrame();
	}

	void Update()
	{
		if (Animator.enabled) Advance(Time.deltaTime);
	}

	public static tk2dAnimatedSprite AddComponent(GameObject go, tk2dSpriteAnimation anim, int clipId)
	{
		tk2dAnimatedSprite s = go.AddComponent<tk2dAnimatedSprite>();
		s.Library = anim;
		if (anim.clips.Length > clipId && anim.clips[clipId].frames.Length > 0) {
			s.Collection = anim.clips[clipId].frames[0].spriteCollection;
			s.spriteId = anim.clips[clipId].frames[0].spriteId;
		}
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
		return s;
	}
}

public class tk2dClippedSprite : MonoBehaviour
{
	public Vector2 clipBottomLeft;
	public Vector2 clipTopRight = Vector2.one;
	public Color color = Color.white;
}

public class tk2dFontData : MonoBehaviour { }

public class tk2dFont : MonoBehaviour
{
	public tk2dFontData data;
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public tk2dFontData font;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public int maxChars = 16;
	/// <summary>
	/// Empty in this stub, unlike tk2d, where Commit rebuilds the text mesh after the text or other
	/// settings change. Here the text field is read directly, as the host's show command does, so
	/// it needs no commit to appear.
	/// </summary>
	public void Commit() { }
}

public static class tk2dSystem
{
	public static T LoadResourceByName<T>(string name) where T : Object { return Resources.Load(name, typeof(T)) as T; }
}
