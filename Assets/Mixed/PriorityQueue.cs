/*
 * Dequeues the element with the smallest selector key, using a sorted dictionary of per-key FIFO
 * queues. Elements sharing a key leave in insertion order. Each key is computed once, at Enqueue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PriorityQueue<TElement, TKey>
{
	Func<TElement, TKey> selector;
	SortedDictionary<TKey, Queue<TElement>> dictionary = new SortedDictionary<TKey, Queue<TElement>>();
	
	public PriorityQueue(Func<TElement, TKey> selector)
	{
		this.selector = selector;
	}
	
	public void Enqueue(TElement item)
	{
		TKey key = selector(item);
		
		Queue<TElement> valueQueue;
		if (!dictionary.TryGetValue(key, out valueQueue)) {
			valueQueue = new Queue<TElement>();
			dictionary.Add(key, valueQueue);
		}
		
		valueQueue.Enqueue(item);
	}
	
	public TElement Dequeue()
	{
		if (dictionary.Count == 0)
			throw new Exception("No items to Dequeue:");
		
		TKey key = dictionary.Keys.First();
		Queue<TElement> valueQueue = dictionary[key];
		TElement item = valueQueue.Dequeue();
		
		// Empty buckets are removed so that First always finds an element and IsEmpty can rely on
		// the key count.
		if (valueQueue.Count == 0)
			dictionary.Remove(key);
		
		return item;
	}
	
	public bool IsEmpty()
	{
		if (dictionary.Count == 0) return true;
		return false;
	}
}
