using UnityEngine;

/// <summary>
/// Special action that plays a buff animation and visual for half a second. On end it gives
/// UnitEffectResolve at the hero's xpLevel to same-faction sentient units within 5 map units and to
/// the hero itself.
/// </summary>
public class HeroAction_Resolve : MEUnitAction
{
	private tk2dSpriteAnimationClip oldClip;
	
	private float _radius = 5.0f;
	
	public HeroAction_Resolve()
	{
	}

	public override void Start()
	{
		unit.mode = MEUnit.Mode.SpecialAction;
		unit.StopMove();
		
		oldClip = unit.gameObject.CurrentClip;
		unit.gameObject.Play("Resolve");
		
		unit.PlayModelSound("ResolveVO");
		unit.PlayModelSound("ResolveFX");

		MEVisualFX.CreateVisual<VisualFXMagicBuff>(unit, new Vector3(0.0f,1.2f,-5000.0f), 2.0f);
	}
	
	public override bool Perform()
	{
		if(timePassed < 0.5f)
		{
			return false;
		}
		
		return true;
	}
	
	public override void End()
	{
		MEHero hero = unit as MEHero;
	
		// A unit that died during the cast grants nothing but still gets its previous clip
		// restored.
		if(unit.IsAlive())
		{
			// The query radius is padded by 1, then exact distance filters the results down to 5.
			foreach(MEUnit u in levelEngine.GetUnitManager().GetUnitsInCutoffRadius(unit.mapPosition, _radius+1.0f))
			{
				if(u.faction == unit.faction && u.stats.sentient)
				{
					float dist = unit.Distance(u).magnitude;
					if(dist <= _radius)
					{
						u.AddEffect(new UnitEffectResolve(hero.xpLevel), false);
					}
				}
			}

			hero.AddEffect(new UnitEffectResolve(hero.xpLevel), false);
		}

		unit.gameObject.Play(oldClip, 0);
	}
}
