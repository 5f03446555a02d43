using UnityEngine;

public class MagicHandler : MonoBehaviour 
{
	/// <summary>
	/// Shown (and highlighted) when not available.
	/// Shows the cooldown 'eating' away at it.
	/// </summary>
	public UISprite foreground;
	
	/// <summary>
	/// White probably, indicating we're good to go.
	/// </summary>
	public UISprite background;
	
	public UILabel xLabel;
	public UILabel countLabel;
	
	private string magicName;
	private MEAbility magicAbility;

	/// <summary>
	/// Amber (225,175,0 out of 255) for a positive count; red below marks zero.
	/// </summary>
	private Color countColor = new Color(225/255.0f, 175/255.0f, 0/255.0f, 1.0f);
	private Color countZeroColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
	
	/// <summary>
	/// Wait mode (if we have targetting)
	/// </summary>
	bool waitState;
	
	private void OnEnable()
	{
		EasyTouchExt.On_TapOrDoubleTap += OnTap;
	}
	
	private void OnDisable()
	{
		EasyTouchExt.On_TapOrDoubleTap -= OnTap;
	}	
	
	// Use this for initialization
	void Start ()
	{
	}
	
	public void SetMagic(string magicName)
	{
		this.magicName = magicName;
		this.magicAbility = LevelEngine.instance.magicAbilities[magicName];
		string spriteIconName = magicName+"Icon";
		foreground.spriteName = spriteIconName;
		background.spriteName = spriteIconName;
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		// Nothing updates until SetMagic has given this handler a name.
		if (magicName != null)
		{
			int cnt = LevelEngine.instance.playerState.GetMagicAmount(magicName);
			countLabel.text = "x"+cnt;
			
			if (cnt > 0)
				countLabel.color = countColor;
			else
				countLabel.color = countZeroColor;
			
			// Ready gives an empty overlay. While cooling, fill is remaining/total, so 3s left of
			// 10s gives 0.3. Unavailable gives a full cover.
			if (magicAbility.IsReady())
				foreground.fillAmount = 0;
			else if (magicAbility.Available())
				foreground.fillAmount = magicAbility.CooldownRemaining() / magicAbility.Cooldown();
			else
				foreground.fillAmount = 1;
		}
	}
	private void OnTap(Gesture gest, bool isDouble)
	{
		if (gest.pickObject != gameObject)
			return;			
		
		// Don't allow magic stuff to happen during
		// a menu or pause
		if (Time.timeScale == 0)
			return;
		
		if (!magicAbility.IsReady())
			return;
		
		//fire away!
		if (MagicDef.magics[magicName].targetsMap || MagicDef.magics[magicName].targetsUnit)
		{
			SoundPlayer player = LevelEngine.instance.soundPlayer;
			player.PlaySound("Battle", "MagicWaitTarget", 1f, false);
			ToggleWaitForClick();
		}
		else
			LevelEngine.instance.FireMagic(magicName, Vector2.zero, null);
		
		
	}
	private void SetCallback()
	{
		// When both flags are set, unit targeting wins. RemoveCallback checks in the same order,
		// so it always removes the callback that was set.
		if (MagicDef.magics[magicName].targetsUnit)
		{
			GamePlayUI.SetUnitClickCallback(UnitClicked);
		}
		else if (MagicDef.magics[magicName].targetsMap)
		{
			GamePlayUI.SetMapClickCallback(MapClicked);
		}
	}	
	
	private void RemoveCallback()
	{
		if (MagicDef.magics[magicName].targetsUnit)
		{
			GamePlayUI.RemoveUnitClickCallback(UnitClicked);
		}
		else if (MagicDef.magics[magicName].targetsMap)
		{
			GamePlayUI.RemoveMapClickCallback(MapClicked);
		}
	}
	
	public void ToggleWaitForClick()
	{		
		waitState = !waitState;
		
		if (waitState)
		{
			SetCallback();
			Debug.Log("SetCallback: "+magicName);
			xLabel.gameObject.SetActive(true);
			
		}
		else
		{
			RemoveCallback();
			xLabel.gameObject.SetActive(false);
		}
	}
		
	public bool MapClicked(bool cancel, Vector2 position)
	{
		if (cancel)
		{
			if (waitState)
				ToggleWaitForClick();
			// A cancel leaves wait mode and reports the click as handled.
			return true;
		}
		
		// Don't allow magic stuff to happen during
		// a menu or pause.
		if (Time.timeScale == 0)
			return false;
		
		bool fired = LevelEngine.instance.FireMagic(magicName, position, null);
		// Wait mode ends after any fire attempt, whether or not FireMagic succeeded.
		if (waitState)
			ToggleWaitForClick();
		
		return fired;
	}
	public bool UnitClicked(bool cancel, MEUnit unit)
	{
		if (cancel)
		{
			if (waitState)
				ToggleWaitForClick();
			return true;
		}
		
		// Don't allow magic stuff to happen during
		// a menu or pause.
		if (Time.timeScale == 0)
			return false;
		
		bool fired = LevelEngine.instance.FireMagic(magicName, Vector2.zero, unit);
		if (waitState)
			ToggleWaitForClick();
		
		return fired;
	}
}
