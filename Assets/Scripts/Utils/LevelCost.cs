/*
 * Exponential cost curve measured from a starting level, used to turn accumulated XP into progress
 * toward the next level.
 */
using UnityEngine;

public class LevelCost
{
    float ebase;
    float factor;
    
    float costZero;
    
    // cost function: f(e) = ebase^e*factor
    // inverse cost function: f^(-1) = log(costvalue/factor)/log(ebase)
    public LevelCost(float ebase, float factor, float startingLevel)
    {
        this.ebase = ebase;
        this.factor = factor;
        // TotalCost subtracts this, so the cost at startingLevel is 0.
        this.costZero = Mathf.Pow(ebase, startingLevel) * factor;
    }
    
    public float TotalCost(float level)
    {
        return Mathf.Pow(ebase, level) * factor - costZero;
    }
    
    public float LevelProgress(float totalXP, float currentLevel)
    {
        float thisLvl = TotalCost(currentLevel);
        float nextLvl = TotalCost(currentLevel + 1);
        // The fraction of the way from the current level to the next. Example: ebase 2, factor 10
        // and start 1 give TotalCost(2)=20 and TotalCost(3)=60, so 40 XP at level 2 yields 0.5.
        return (totalXP - thisLvl)/(nextLvl - thisLvl);
    }
}
