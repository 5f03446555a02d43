/*
 * An int min-priority queue with one item per float key. Each key gets random jitter below 0.0001
 * and is pushed higher until unique, so equal priorities come out in random order. Dequeue on an
 * empty queue throws from First.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PriorityQueueFast
{
	Func<int, float> selector;
	SortedDictionary<float, int> dictionary = new SortedDictionary<float, int>();
	
	public PriorityQueueFast(Func<int, float> selector)
	{
		this.selector = selector;
	}
	
	public void Enqueue(int item)
	{
		float key = selector(item);
		
		//dirty hax
		key += UnityEngine.Random.value / 10000.0f;
		while(dictionary.ContainsKey(key)) key = Math.Max(key + UnityEngine.Random.value / 10000.0f, MathF.BitIncrement(key));
		
		dictionary.Add(key, item);
	}
	
	public int Dequeue()
	{
		KeyValuePair<float, int> first = dictionary.First();
		int val = first.Value;
		dictionary.Remove(first.Key);
		return val;
	}
	
	public bool IsEmpty()
	{
		if (dictionary.Count == 0) return true;
		return false;
	}
}
