/*
 * Holds a static table of spell descriptions keyed by a string id. The static constructor builds
 * the table once, before MagicDef is first used. Each MagicDescription carries a price, an unlock
 * battle id, a stock limit, display text, targeting flags and a cooldown. Entries that don't set a
 * field keep the class default, so every spell except Time Warp has cooldown 3, and all of them
 * have maxAmount 5.
 */
using System.Collections.Generic;

public class MagicDescription
{
    public float purchaseCost = 0;
    public string unlockBattle = "c1-1";
    public int maxAmount = 5;

    public string displayName = string.Empty;
    public string description = string.Empty;

    /// <summary>
    /// The two targeting flags are independent fields; in this table each entry sets at most one of
    /// them.
    /// </summary>
    public bool targetsMap = false;
    public bool targetsUnit = false;

    public int cooldown = 3;
}
public static class MagicDef
{
    public static Dictionary<string, MagicDescription> magics;
    static MagicDef()
    {
        var def = new Dictionary<string, MagicDescription>();

        // Dictionary.Add throws on a duplicate key, so each id may appear only once. Recall sets
        // neither targeting flag, so both stay false.
        def.Add("RecallMagic", new MagicDescription {
            purchaseCost = 5, unlockBattle = "c1-5", 
            displayName = "Recall Hero", description = "Instantly returns your warlord and nearby units to\nstarting position"
        });
        def.Add("HealMagic", new MagicDescription
        {
            purchaseCost = 10, unlockBattle = "c2-3", targetsMap = true, 
            displayName = "Healing Rain", description = "Heals all units in the selected map area"
        });
        def.Add("FireballMagic", new MagicDescription
        {
            purchaseCost = 15, unlockBattle = "c3-3", targetsMap = true, 
            displayName = "Fireball", description = "Damages and burns enemy units in map area"
        });
        def.Add("MendStoneMagic", new MagicDescription
        {
            purchaseCost = 10, unlockBattle = "c3-5", targetsUnit = true,
            displayName = "Mend Stone", description = "Repairs targetted castle"
        });
        def.Add("TimeWarpMagic", new MagicDescription
        {
            purchaseCost = 15, unlockBattle = "c4-4", targetsMap = true,
            displayName = "Time Warp", description = "Slows and dazes enemy units in an area", cooldown = 10
        });

        // The public field is assigned only after every entry has been added.
        magics = def;
    }
}
