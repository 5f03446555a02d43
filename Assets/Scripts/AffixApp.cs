using System.Collections.Generic;

// One affix on one item: the bonus it gives to the stat it raises
public class AffixApp {
  public string statName;
  public string statSimpleName;
  public bool additive;
  public float bonusValue;

  // non-additive affixes raise their stat by this fraction per affix level
  static float _percentPerLevel = 0.01f;

  // additive affixes add this much per affix level
  static Dictionary<string, float> _additivePerLevel = new Dictionary<string, float>() {
    { "armor", 0.25f },
    { "critChance", 0.004f },
    { "physicalResistance", 0.005f },
    { "elementalResistance", 0.005f },
    { "dazeChance", 0.004f },
    { "burnChance", 0.004f },
    { "healthRegenPerTick", 0.5f },
    { "heroXPBonus", 0.01f }
  };

  // stats held as fractions, shown as percent
  static List<string> _percentStats = new List<string>() {
    "critChance", "dazeChance", "burnChance", "physicalResistance", "elementalResistance", "heroXPBonus"
  };

  public AffixApp(AffixDef def) {
    // Only the first affected stat is used.
    statName = def.affectedStats[0];
    additive = def.additive;
    UnitStatList.Disp disp = UnitStatList.GetDispForStat(statName);
    statSimpleName = disp != null ? disp.name : statName;
  }

  // rollMod 0..1 gives half to full value
  public void InitBonusValue(float affixLevel, float rollMod) {
    // An additive stat missing from _additivePerLevel throws KeyNotFoundException.
    float perLevel = additive ? _additivePerLevel[statName] : _percentPerLevel;
    // Example: additive armor at affix level 8 with rollMod 0.5 gives 0.25 * 8 * 0.75 = 1.5.
    bonusValue = perLevel * affixLevel * (0.5f + 0.5f * rollMod);
  }

  public string DisplayValue() {
    // Shown as a percent: 0.012 becomes "1.2%".
    if(!additive || _percentStats.Contains(statName)) {
      return (bonusValue * 100.0f).ToString("0.#") + "%";
    }
    return bonusValue.ToString("0.#");
  }
}
