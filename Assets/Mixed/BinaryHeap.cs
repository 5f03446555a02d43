/// <summary>
/// A min-heap of int keys ordered by float values, stored from index 1 of a fixed 5000-slot array.
/// A node at i has children 2i and 2i+1 and parent i/2, and numberOfItems is one past the last used
/// slot. The heap therefore holds at most 4999 items. Enqueue bubbles the new item up; Dequeue
/// moves the last item to the root and sinks it. Callers check IsEmpty before Dequeue.
/// </summary>
struct BinaryHeapItem
{
	public int key;
	public float val;
}

public class BinaryHeap
{
	static int _maxItems = 5000;
	BinaryHeapItem[] binaryHeap = new BinaryHeapItem[_maxItems];
	int numberOfItems = 1;
	
	public BinaryHeap()
	{
	}
	
	public bool IsEmpty()
	{
		if (numberOfItems <= 1) return true;
		return false;
	}
	
	public void Clear()
	{
		numberOfItems = 1;
	}
	
	public void Enqueue(int key, float value)
	{
		binaryHeap[numberOfItems].key = key;
		binaryHeap[numberOfItems].val = value;
		
		int now = numberOfItems;
		while (now != 1)
		{
			int parent = now/2;
			
			// Equal values also move up, so a new item rises past parents with the same value.
			if (binaryHeap[now].val <= binaryHeap[parent].val)
			{
				BinaryHeapItem temp = binaryHeap[parent];
				binaryHeap[parent] = binaryHeap[now];
				binaryHeap[now] = temp;
				now = parent;
			}
			else
				break;
		}
		
		numberOfItems++;
	}
	
	public int Dequeue()
	{
		numberOfItems--;
		int returnKey = binaryHeap[1].key;
		
		binaryHeap[1] = binaryHeap[numberOfItems];
		
		int now = 1;
		int child = 1;
		
		do
		{
			now = child;
			if (2*now+1 <= numberOfItems)
			{
				// Chooses the smaller child: with the node at 5 and children 3 and 2, child ends
				// at 2*now+1.
				if (binaryHeap[now].val >= binaryHeap[2*now].val) child = 2*now;
				if (binaryHeap[child].val >= binaryHeap[2*now+1].val) child = 2*now+1;
			}
			else if (2*now <= numberOfItems)
			{
				if (binaryHeap[now].val >= binaryHeap[2*now].val) child = 2*now;
			}
			
			// Sinking stops once neither child is smaller.
			if (child != now)
			{
				BinaryHeapItem temp = binaryHeap[now];
				binaryHeap[now] = binaryHeap[child];
				binaryHeap[child] = temp;
			}
		}
		while (child != now);
		
		return returnKey;
	}
}
