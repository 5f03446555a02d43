/*
 * Describes one kind of affix: its slot size, minimum item level, additive flag, name parts and
 * the stats it changes. AffixApp builds the registered definition's application by name.
 */
using System.Collections.Generic;

public class AffixDef {
  public string name;
  public float slotSize = 1.0f;
  public float minItemLevel = 1.0f;
  public bool additive = true;
  public List<string> prefixes = new List<string>();
  public List<string> suffixes = new List<string>();
  public List<string> affectedStats = new List<string>();

  public static AffixApp AffixApp(string affixName) {
    return new AffixApp(ItemManager.instance.affixes[affixName]);
  }
}
