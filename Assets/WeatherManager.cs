/*
 * Picks weather particle effects from the map's first tileset layer, and switches the weather
 * ambience as random particle players start and pause.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
	public ParticleSystem snowParticleSystem;
	public ParticleSystem rainParticleSystem;

	public void InitWeather()
	{
		string tileSet = LevelEngine.instance.mapDefinition.layerTilesets[0];
		if (tileSet == "Snow_Terrain")
		{
			snowParticleSystem.gameObject.SetActive(true);
			snowParticleSystem.Play(true);
		}
		else if (tileSet == "GrassDirt2_Terrain")
		{
			// Rain is only activated here, not played.
			rainParticleSystem.gameObject.SetActive(true);
		}
		else if (tileSet == "Swamp_Terrain")
		{
			rainParticleSystem.gameObject.SetActive(true);
		}
		else
		{
			SoundPlayer.instance.PlayWeatherSound("Clear");
		}
	}

	public void OnRandomPSPlayStateChanged(RandomPSPlay randomPlayer)
	{
		RandomPSPlay.State state = randomPlayer.GetState();
		if (state == RandomPSPlay.State.Pausing)
		{
			SoundPlayer.instance.PlayWeatherSound("Clear");
		}
		else if (state == RandomPSPlay.State.Playing)
		{
			// The player's GameObject name is used as the weather name, so one named Rain plays
			// "Weather.Rain".
			SoundPlayer.instance.PlayWeatherSound(randomPlayer.name);
		}
	}
}
