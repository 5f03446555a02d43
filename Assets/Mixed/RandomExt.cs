/*
 * Random helpers built on UnityEngine.Random: standard normal samples by Box–Muller, clamped and
 * folded variants, weighted string choice, and reseeding from the real-time clock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public static class RandomExt
{
    public static float NormalRandom()
    {
        // u must be non-zero because Log(0) is infinite.
        float u = NonZeroRandom();
        float v = NonZeroRandom();
        float angle = 2f * Mathf.PI * v;
        float radiusSquared = -2.0f * Mathf.Log(u);
        // The result has mean 0 and standard deviation 1.
        return Mathf.Sqrt(radiusSquared) * Mathf.Cos(angle);
    }

    /// <summary>
    /// Out-of-range draws are clamped rather than redrawn, so they pile up at min and max.
    /// </summary>
    public static float NormalRandom(float min, float max)
    {
        float n = NormalRandom();
        
        if (n < min)
        {
            n = min;
        }
        if (n > max)
        {
            n = max;
        }
        return n;
    }
    
    /// <summary>
    /// Folding the clamped value gives a half-normal sample in [0, max].
    /// </summary>
    public static float NormalPositiveRandom(float max)
    {
        return Mathf.Abs(NormalRandom(-max, max));
    }
    
    public static float NonZeroRandom()
    {
        float n = UnityEngine.Random.value;
        while (n == 0.0f) n = UnityEngine.Random.value;
        return n;
    }
    
    /// <summary>
    /// Null weights mean a uniform choice. Mismatched lengths log and return null, and an empty
    /// list throws at First. With weights {1,3} and r=2.5, the running sum reaches 1 and then 4 ≥
    /// 2.5, so the second choice wins.
    /// </summary>
    public static string RandomChoice(this List<string> choices, List<float> weights = null)
    {
        if (weights != null && choices.Count() != weights.Count())
        {
            Debug.Log ("ERROR: Random choice lists have different number of elements!");
            return null;
        }
        
        float maxr = (float)choices.Count();
        if (weights != null)
            maxr = weights.Sum();
        
        float r = UnityEngine.Random.value * maxr;
        
        string choice = choices.First();
        float wr = 0.0f;
        for (int i = 0; i < choices.Count(); i++)
        {
            choice = choices[i];
            if (weights != null)
                wr += weights[i];
            else
                wr += 1.0f;
            if (wr >= r)
            {
                break;
            }
        }
        
        return choice;
    }
    
    public static void RandomizeSeed()
    {
        // Milliseconds since startup, wrapped below 999999 and floored; 12.3456 s gives seed
        // 12345.
        float rand = Time.realtimeSinceStartup*1000.0f;
        rand = rand % 999999.0f;
        
        int seed = Mathf.FloorToInt(rand);
        
        UnityEngine.Random.seed = seed;
    }
}
