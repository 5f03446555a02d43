using UnityEngine;

public class HeroIconHandler : MonoBehaviour 
{
	public UIPanel heroPanel;
	public UISprite heroIconForeground;
	public UISprite heroIconBackground;
	public UISprite xpBar;
	public UISprite healthBar;
	public UISprite skull;
	public UILabel heroLevelLabel;
	
	private MEHero playerHero;
	
	// Use this for initialization
	void Start () 
	{
		playerHero = LevelEngine.instance.GetHero(0);
		heroIconForeground.spriteName = playerHero.stats.unitType+"Head";
		heroIconBackground.spriteName = playerHero.stats.unitType+"Head";
	}

	private void OnEnable()
	{
		// Taps are global events, so the subscribe here and the unsubscribe in OnDisable must stay
		// paired.
		EasyTouch.On_SimpleTap += HeroClick;
	}

	private void OnDisable()
	{
		EasyTouch.On_SimpleTap -= HeroClick;
	}
	// Update is called once per frame
	void Update ()
	{
		heroLevelLabel.text = playerHero.xpLevel.ToString ();
		
		HeroAction_Spawn spawnAction = playerHero.currentAction as HeroAction_Spawn;
		if (spawnAction != null && spawnAction.died)
		{
			skull.gameObject.SetActive(true);
		}
		else if (skull.gameObject.activeSelf)
		{
			skull.gameObject.SetActive(false);
		}
		

		// In NoControl without a spawn action, the fill keeps its last value.
		if (playerHero.mode == MEUnit.Mode.NoControl)
		{
			// Show this hero icon as filled, cooling down - if it's in spawning mode
			if (spawnAction != null)
			{
				// Fill drains from 1 to 0 over the spawn. For example, 2s into an 8s spawn gives
				// 0.75.
				heroIconForeground.fillAmount = 1.0f - ((Time.time - spawnAction.timeStarted)/spawnAction.spawnDuration);
			}
		}
		else
		{
			heroIconForeground.fillAmount = 0;
		}
		
		xpBar.fillAmount = playerHero.xpNextLevelProgress();
		healthBar.fillAmount = playerHero.GetHealthPct();
	}
		
	/// <summary>
	/// Handle clicks on the Hero icon. center the map there and select the Hero
	/// </summary>
	/// <param name="gest">Gest.</param>
	private void HeroClick(Gesture gest)
	{
		// Don't allow things to happen during
		// a menu or pause.
		if (Time.timeScale == 0)
			return;
		
		// Any tap fires this handler; only taps picking the hero panel count.
		if (gest.pickObject != heroPanel.gameObject)
			return;
			
		SoundPlayer player = LevelEngine.instance.soundPlayer;
		player.PlaySound("Battle", "WarlordIconClicked", 1f, false);

		LevelEngine.instance.levelCamera.CenterCameraOnMapPos(playerHero.mapPosition);
		// Select the hero
		LevelEngine.instance.GetUnitManager().DeselectAll(true);
		LevelEngine.instance.GetUnitManager().SelectSingleUnit(playerHero);
	}
}
