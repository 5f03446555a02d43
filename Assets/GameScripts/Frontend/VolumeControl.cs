/*
 * Volume window. On enable it loads the saved music and effects volumes into the sliders. Each
 * slider change is stored in PlayerState, saved, and applied through SoundPlayer.UpdateVolumes.
 */
using UnityEngine;

public class VolumeControl : MonoBehaviour {

	public UISlider musicSlider;
	public UISlider soundSlider;
	
	// Use this for initialization
	void Start () {
	
	}

    float windowShowTime = float.MinValue;
	
	void OnEnable(){
		windowShowTime = Time.realtimeSinceStartup;
		musicSlider.sliderValue = PlayerState.instance.data.musicVolume;
		soundSlider.sliderValue = PlayerState.instance.data.fxVolume;
	}

	void OnSoundChange(float value){
		PlayerState.instance.data.fxVolume = value;
		PlayerState.instance.SaveData();
		SoundPlayer.instance.UpdateVolumes();
		
		// The preview sound plays only once 0.2 s have passed since the window opened, so changes
		// right after enabling, such as any caused by the slider assignments, stay silent.
		if (Time.realtimeSinceStartup - windowShowTime > 0.2f){
			SoundPlayer.instance.PlaySound("UI", "EquipItem");
		}
	}
	void OnMusicChange(float value){
		PlayerState.instance.data.musicVolume = value;
		PlayerState.instance.SaveData();
		SoundPlayer.instance.UpdateVolumes();
	}
}
