/*
 * Tracks one ability's cooldown and optional use count; readiness is recomputed lazily by Update,
 * which IsReady and CooldownRemaining call first, and Activate stamps the time and spends one
 * charge.
 */
using UnityEngine;

public class MEAbility 
{
	bool consumable;
	int count; // number of uses of the item

	private bool isReady = true;

	private float lastActivation = float.MinValue;
	
	private float cooldownDuration = 1f;
	
	public MEAbility(float cooldownDuration)
	{
		this.cooldownDuration = cooldownDuration;
	}
	
	public bool Available()
	{
		if(!consumable) return true;
		
		if(count > 0) return true;
		
		return false;
	}
	
	public void SetConsumable(bool isConsumable, int count)
	{
		this.consumable = isConsumable;
		this.count = count;
	}

	public int GetCount()
	{
		if (!consumable)
		{
			// -1 marks unlimited uses.
			return -1;
		}
		return count;
	}
	
	public void Update()
	{
		// An exhausted consumable never becomes ready; otherwise readiness returns once
		// cooldownDuration has passed since lastActivation.
		if(!Available())
		{
			isReady = false;
		}
		else
		{
			if(!isReady)
			{
				if(Time.time - lastActivation >= cooldownDuration)
					isReady = true;
			}
		}
	}
	
	public void Consume(int amount)
	{
		count -= amount;
	}
	
	public void Activate()
	{
		isReady = false;
		lastActivation = Time.time;
		
		if(consumable)
			Consume(1);
	}
	
	public void Reset()
	{
		if(Available())
		{
			isReady = true;
		}
		else
		{
			isReady = false;
		}
	}
	
	public float CooldownRemaining()
	{	
		Update();
		if(isReady)
			return 0f;

		// Example: cooldown 5, activated at time 10, asked at time 12 gives 3.
		return cooldownDuration - (Time.time - lastActivation);
	}

	public float Cooldown()
	{	
		return this.cooldownDuration;
	}
	
	public bool IsReady()
	{
		Update();
		return isReady;
	}
}
