/*
 * Central audio player reached through the static instance set in Awake, which also attaches four
 * AudioSources to the UI camera. These serve normal effects, throttled low-priority effects,
 * looping music and looping background ambience. Clips are loaded per folder from Resources/Sound
 * on first use and grouped by the first two underscore-separated parts of their names, so one key
 * can hold several variants for PlayRandom to pick between. Category sounds and per-unit model
 * sounds live in separate caches, and model sounds fall back to a Default model folder. Volumes
 * are read from PlayerState.instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    /// <summary>
    /// Maps category to key to variants; a whole category folder is loaded the first time any of
    /// its sounds is requested.
    /// </summary>
    Dictionary<string, Dictionary<string, List<AudioClip>>> allSounds;
    bool _soundEnabled;

    AudioSource audioSource;
    AudioSource audioLow;
    AudioSource musicSource;
    AudioSource backgroundSource;

	float _musicVol = 0.8f;

    /// <summary>
    /// Last real time each low-channel clip played, read by CheckAndRegister.
    /// </summary>
    Dictionary<AudioClip, float> lastPlay = new Dictionary<AudioClip, float>();
    float _minDelayBetweenClips = 0.2f;

    Dictionary<string, Dictionary<string, List<AudioClip>>> modelSounds = new Dictionary<string, Dictionary<string, List<AudioClip>>>();

    public static SoundPlayer instance = null;


    public SoundPlayer()
    {
        allSounds = new Dictionary<string, Dictionary<string, List<AudioClip>>>();
        _soundEnabled = true;
    }

    Dictionary<string, List<AudioClip>> LoadSoundsFromFolder(string folder)
    {
        UnityEngine.Object[] loaded = Resources.LoadAll("Sound/" + folder);

        Dictionary<string, List<AudioClip>> newDictionary = new Dictionary<string, List<AudioClip>>();
        char[] splitChars = { '_' };
        foreach (UnityEngine.Object currentEntity in loaded)
        {
            AudioClip currentAudioClip = currentEntity as AudioClip;
            if (currentAudioClip == null)
            {
                Debug.Log("ERROR: misplaced non-sound resource in " + folder);
                continue;
            }
            // A clip named "Battle_Hit_01" is stored under "Battle_Hit"; names with fewer than
            // three parts, such as "Battle_Hit", are skipped.
            string[] parts = currentAudioClip.name.Split(splitChars);

            if (parts.Length < 3)
            {
                Debug.Log("ERROR: invalid sound filename format: " + currentAudioClip.name);
                continue;
            }
            string key = parts[0] + "_" + parts[1];

            // Add to dictionary
            if (!newDictionary.ContainsKey(key))
            {
                newDictionary.Add(key, new List<AudioClip>());
            }
            newDictionary[key].Add(currentAudioClip);
        }
        return newDictionary;
    }

    public void PreloadSounds(string category)
    {
        if (allSounds.ContainsKey(category))
        {
            return;
        }
        Dictionary<string, List<AudioClip>> sounds = this.LoadSoundsFromFolder(category);
        allSounds.Add(category, sounds);
    }

    List<AudioClip> GetSound(string category, string sound)
    {
        List<AudioClip> audioClipsFound = null;

        // The key repeats the category, so a clip is found only if its name begins with its
        // folder's category name.
        string key = category + "_" + sound;
        if (!allSounds.ContainsKey(category))
        {
            this.PreloadSounds(category);
        }
        if (allSounds[category].ContainsKey(key))
        {
            audioClipsFound = allSounds[category][key];
        }

        // Null when the key is absent, in which case PlaySound plays nothing.
        return audioClipsFound;
    }

    public void PlaySound(string category, string sound, float volume = 1f, bool low = false)
    {
        List<AudioClip> audioClipsFound = this.GetSound(category, sound);
        if (audioClipsFound != null)
        {
            PlayRandom(audioClipsFound, volume, low);
        }
    }

    void Awake()
    {
        instance = this;
        // Needs an object tagged MainCamera and named UICamera; First throws if there is none.
        GameObject uiCamera = GameObject.FindGameObjectsWithTag("MainCamera").Where(a => a.name == "UICamera").First();
        Transform parent = uiCamera.transform;

        audioLow = parent.gameObject.AddComponent<AudioSource>();
        audioLow.rolloffMode = AudioRolloffMode.Linear;
        audioLow.dopplerLevel = 0;
        audioLow.maxDistance = 200000; 
        // Lower numbers win in Unity's voice priority, so music (32) is kept over effects (64),
        // ambience (128) and low effects (256).
        audioLow.priority = 256;

        audioSource = parent.gameObject.AddComponent<AudioSource>();
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.dopplerLevel = 0;
        audioSource.maxDistance = 200000;
        audioSource.priority = 64;

        musicSource = parent.gameObject.AddComponent<AudioSource>();
        musicSource.rolloffMode = AudioRolloffMode.Linear;
        musicSource.dopplerLevel = 0;
        musicSource.maxDistance = 200000;
        musicSource.priority = 32;

        backgroundSource = parent.gameObject.AddComponent<AudioSource>();
        backgroundSource.rolloffMode = AudioRolloffMode.Linear;
        backgroundSource.dopplerLevel = 0;
        backgroundSource.maxDistance = 200000;
        backgroundSource.priority = 128;
    }

    void Play(AudioClip clip, float volume, bool low)
    {
        if (!this._soundEnabled)
        {
            return;
        }
        // Only the low channel is throttled; the normal channel plays every request.
        if (low)
        {
            if (this.CheckAndRegister(clip))
            {
                this.audioLow.PlayOneShot(clip, volume);
            }
        }
        else
        {
            this.audioSource.PlayOneShot(clip, volume);
        }
    }

    void PlayRandom(List<AudioClip> list, float volume, bool low)
    {
        if (list == null)
        {
            return;
        }

        // Lists from the caches always hold at least one clip, since a key is created only when a
        // clip is added, so any index from 0 to Count-1 is valid.
        int index = UnityEngine.Random.Range(0, list.Count);
        this.Play(list[index], volume, low);
    }

    public void PlayMusic(string category, string name)
    {
        if (!_soundEnabled)
        {
            return;
        }

        List<AudioClip> audioClipsFound = this.GetSound(category, name);
        if (audioClipsFound != null)
        {
            if (audioClipsFound.Count > 0)
            {
                // Only the first variant is used for looping tracks.
                this.musicSource.clip = audioClipsFound[0];
                this.musicSource.loop = true;
                // Music is scaled by 0.8, so a saved music volume of 0.5 plays at 0.4.
                this.musicSource.volume = PlayerState.instance.data.musicVolume * this._musicVol;
                this.musicSource.Play();
            }
        }
    }

    public void PlayBackground(string category, string name)
    {
        if (!_soundEnabled)
        {
            return;
        }
        List<AudioClip> audioClipsFound = this.GetSound(category, name);
        if (audioClipsFound != null)
        {
            if (audioClipsFound.Count > 0)
            {
                this.backgroundSource.clip = audioClipsFound[0];
                this.backgroundSource.loop = true;
				this.backgroundSource.volume = PlayerState.instance.data.fxVolume;
                this.backgroundSource.Play();
            }
        }
    }

    public void StopMusic()
    {
        this.musicSource.Stop();
    }

    public void UpdateVolumes()
    {
        float fxVolume = PlayerState.instance.data.fxVolume;
        float musicVolume = PlayerState.instance.data.musicVolume;
        this.audioSource.volume = fxVolume;
        this.audioLow.volume = fxVolume;
        this.musicSource.volume = musicVolume * this._musicVol;
        this.backgroundSource.volume = fxVolume;
    }

	private string GetDottedTileset()
	{
		string name = LevelEngine.instance.mapDefinition.layerTilesets[0];
		// Underscores become dots so the whole tileset name stays one part when clip names are
		// split on '_'. "Snow_Terrain" becomes "T.Snow.Terrain", and battle music is then looked
		// up as "T.Snow.Terrain_Score".
		name = name.Replace('_', '.');
		name = "T." + name;
		return name;
	}

    /// <summary>
    /// Gives a key such as "T.Snow.Terrain_Weather.Clear", whose first clip replaces the background
    /// loop that was playing.
    /// </summary>
    public void PlayWeatherSound(string weather)
    {
        string tileSet = GetDottedTileset();
        string path = "Weather." + weather;

        this.PlayBackground(tileSet, path);
    }

    public void PlayBattleMusic()
    {
        string tileSet = GetDottedTileset();
        this.PlayMusic(tileSet, "Score");
    }

    /// <summary>
    /// Allows a clip again only after 0.2 seconds of real time since it last played;
    /// realtimeSinceStartup keeps that gap even when game time is scaled. The first play of any
    /// clip always passes.
    /// </summary>
    bool CheckAndRegister(AudioClip clip)
    {
        float lastTime;
        if (!this.lastPlay.TryGetValue(clip, out lastTime))
        {
            this.lastPlay.Add(clip, Time.realtimeSinceStartup);
            return true;
        }
        if (Time.realtimeSinceStartup - lastTime >= this._minDelayBetweenClips)
        {
            this.lastPlay[clip] = Time.realtimeSinceStartup;
            return true;
        }
        return false;
    }


    public void PreloadModelSounds(string model)
    {
        if (this.modelSounds.ContainsKey(model)) { return; }
        Dictionary<string, List<AudioClip>> sounds = this.LoadSoundsFromFolder("Units/" + model);
        this.modelSounds.Add(model, sounds);
    }

    List<AudioClip> GetModelSound(string model, string sound)
    {
        List<AudioClip> audioClipsFound = null;
        string key = model + "_" + sound;
        if (!this.modelSounds.ContainsKey(model))
        {
            this.PreloadModelSounds(model);
        }
        if (this.modelSounds[model].ContainsKey(key))
        {
            audioClipsFound = this.modelSounds[model][key];
        }

        return audioClipsFound;
    }

    public void PlayModelSound(string model, string sound, float volume = 1f, bool low = false)
    {
        List<AudioClip> audioClipsFound = this.GetModelSound(model, sound);
        if (audioClipsFound == null)
        {
            // Units without their own variant of this sound use the Default model's folder.
            audioClipsFound = this.GetModelSound("Default", sound);
        }

        if (audioClipsFound != null)
        {
            this.PlayRandom(audioClipsFound, volume, low);
        }
    }

}
