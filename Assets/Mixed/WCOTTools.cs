/*
 * Unloads assets that are no longer referenced, calling DebugResourceState before and after; that
 * method counts the loaded textures and audio clips.
 */
using UnityEngine;

public static class WCOTTools {
	public static void UnloadAssets()
	{
		DebugResourceState();
		Resources.UnloadUnusedAssets();
		DebugResourceState();
	}
	
	public static void DebugResourceState()
	{
		int cnt_texture = Resources.FindObjectsOfTypeAll(typeof(Texture)).Length;
		int cnt_sample = Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length;
	}
}
