using UnityEngine;

/// <summary>
/// Hands the Hero ability sprites that live in the bottom left action bar
/// Sprites are NGUI sprites.
/// Shading on the icons that indicate cooldown are done by NGUI filled foreground sprites.
/// </summary>
public class HeroAbilityHandler : MonoBehaviour
{
	/// <summary>
	/// Current Hero in the level.  Abilities on Heroes.
	/// </summary>
	private MEHero playerHero;

	/// <summary>
	/// Ability this handler represents.
	/// </summary>
	private MEHeroAbility ability;

	/// <summary>
	/// Image of the ability that shows it disabled.
	/// </summary>
	public UIFilledSprite foreground;

	/// <summary>
	/// Image of the ability being available.
	/// </summary>
	public UISprite background;

	/// <summary>
	/// Shown if the Hero is dead.
	/// </summary>
	public UISprite skullSprite;

	public UILabel xLabel;

	/// <summary>
	/// True while a targeted ability waits for a unit to be picked: the range ring and cancel label
	/// are shown and the unit click callback is registered.
	/// </summary>
	bool waitState;

	/// <summary>
	/// The drawn ring is this much smaller than the real range, e.g. range 3 draws radius 2.65.
	/// </summary>
	private float _reducedRadiusForFXRange = 0.35f;
	
	// Use this for initialization
	void Start() 
	{
		playerHero = LevelEngine.instance.GetHero(0);
	}

	public void Init(MEHeroAbility ability)
	{
		this.ability = ability;
		foreground.spriteName = ability.name;
		background.spriteName = ability.name;
		// The name is 1-based: ability id 0 gives "Hero1".
		name = "Hero"+(ability.id+1);
	}

	private void OnEnable()
	{
		EasyTouch.On_TouchStart += OnSimpleTap;
	}

	private void OnDisable()
	{
		EasyTouch.On_TouchStart -= OnSimpleTap;
	}
	// Update is called once per frame
	void Update() 
	{
		if (waitState)
		{
			// stop waiting if our hero is not alive
			if (!playerHero.IsAlive())
				SetWait(false);
		}

		// Shading is the remaining cooldown fraction, e.g. 3 of 10 seconds left shades 0.3. A
		// ready ability is clear, or fully shaded while the hero is in a special action.
		if (ability.IsReady())
		{
			foreground.fillAmount = 0;
			if (playerHero.mode == MEUnit.Mode.SpecialAction)
				foreground.fillAmount = 1;
		}
		else
			foreground.fillAmount = ability.CooldownRemaining() / ability.Cooldown();

		UpdateSkullState();
	}

	/// <summary>
	///  Check to see if the hero is dead - show the skull.
	/// </summary>
	private void UpdateSkullState()
	{
		if (skullSprite == null) return;
		
		// The skull shows only while the current action is a spawn flagged as died. The activeSelf
		// check avoids deactivating it every frame.
		var spawnAction = playerHero.currentAction as HeroAction_Spawn;
		if (spawnAction != null && spawnAction.died)
		{
			skullSprite.gameObject.SetActive(true);
		}
		else if (skullSprite.gameObject.activeSelf)
		{
			skullSprite.gameObject.SetActive(false);
		}
	}
	
	private bool ActivateAbility()
	{
		bool success = playerHero.UseAbility(ability);
		if (success)
		{
			TweenScale scaleTween = GetComponent<TweenScale>();
			if (scaleTween == null)
			{
				scaleTween = gameObject.AddComponent<TweenScale>();
			}
			else  // If active, this will snap it into the from state
			{
				// Snapping a running tween to its end puts the icon back at rest scale before
				// localScale is read, so repeated taps don't compound the 1.3x pop.
				scaleTween.Sample(1,true);
			}
			scaleTween.from = transform.localScale * 1.3f;
			scaleTween.to = transform.localScale;
			scaleTween.duration = 0.5f;
			scaleTween.method = UITweener.Method.EaseOut;
			scaleTween.style = UITweener.Style.Once;
			scaleTween.Reset();
			scaleTween.Play(true);
				
		}
		return success;
	}
	
	private void OnSimpleTap(Gesture gest)
	{
		// Don't allow ability stuff to happen during
		// a menu or pause
		if (Time.timeScale == 0)
			return;
		
		if (gest.pickObject != gameObject)
			return;

		if (!ability.IsReady())
			return;

		// Untargeted abilities fire at once; targeted ones toggle waiting, so a second tap
		// cancels.
		if (ability.abilityTarget == AbilityTarget.TargetsNone)
			ActivateAbility();
		else
			ToggleWait();
		
	}
	
	private void ToggleWait()
	{
		SetWait(!waitState);
	}
	private void SetWait(bool wait)
	{
		waitState = wait;
		if (waitState)
		{	
			if (ability.range > 0)
				playerHero.AddEffect(new UnitFXRange(ability.range - _reducedRadiusForFXRange), false);

			xLabel.gameObject.SetActive(true);
			GamePlayUI.SetUnitClickCallback(ClickCallback);
		}
		else
		{
			MEUnitEffect effect = playerHero.FindEffect(typeof(UnitFXRange));
			playerHero.RemoveEffect(effect);
			
			xLabel.gameObject.SetActive(false);
			GamePlayUI.RemoveUnitClickCallback(ClickCallback);
		}
	}

	/// <summary>
	/// Returns false only when the ability could not be used on the clicked unit; the wait state
	/// and callback then stay for another pick.
	/// </summary>
	public bool ClickCallback(bool cancel, MEUnit unit)
	{
		if (cancel)
			SetWait(false);
		else
		{
			ability.targettedUnit = unit;
			if (ActivateAbility())
				SetWait(false);
			else return false;
		}
		return true;
	}

}
