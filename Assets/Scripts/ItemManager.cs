/*
 * Builds random loot items from two XML definition files loaded once through Resources by Init.
 * Affix definitions and item types are kept in name-keyed dictionaries. Rarity then decides an
 * affix level bonus and extra affix slots. GenerateItemStats picks a type weighted by drop
 * frequency and fills slots with weighted affixes until none fits. It then names the item from its
 * type plus affix prefixes or suffixes and picks a numbered model. Init must run before anything
 * reads instance, and the generation paths read instance.itemTypes and instance.affixes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;

public class ItemManager {
  private string _affixDefFilename = "Items/AffixDef";
  private string _itemTypesFilename = "Items/ItemTypes";
  /// <summary>
  /// Items whose level reaches this value get one extra affix slot in GenerateItemStats.
  /// </summary>
  private int _noobSlotModeFinished;

  public Dictionary<string, AffixDef> affixes = new Dictionary<string, AffixDef>();
  public Dictionary<string, ItemType> itemTypes = new Dictionary<string, ItemType>();

  /// <summary>
  /// Generated item levels are clamped to the range 1 to this value.
  /// </summary>
  float _maxItemLevel = 33.0f;
  float _initialSlots = 1.0f;
  float _epicChance = 0.25f;
  float _epicAffixLevelBonus = 5.0f;
  int _epicAffixSlotsBonus = 1;
  /// <summary>
  /// Rarity thresholds are compared against one scaled random number, so legendary is checked
  /// before epic.
  /// </summary>
  float _legendaryChance = 0.028571429f;//0.0285714285714286 = 1/35
  float _legendaryAffixLevelBonus = 8.0f;
  int _legendaryAffixSlotsBonus = 3;
  float _artifactAffixLevelBonus = 12.0f;
  int _artifactAffixSlotsbonus = 4;

  // Singleton pattern http://wiki.unity3d.com/index.php/Singleton
  private ItemManager() {}
  public static ItemManager instance = null;

  /// <summary>
  /// Repeated calls do nothing once the singleton exists, so the definitions are parsed only on the
  /// first call.
  /// </summary>
  public static void Init() {
    if(instance != null) {
      return;
    }
    instance = new ItemManager();
    instance.LoadDefinitions();
  }

  /// <summary>
  /// The roll is Random.value scaled by the ceiling of the minimum rarity. For Epic the roll falls
  /// in [0, 0.25] and is always at most _epicChance, so the result is at least Epic and Legendary
  /// about 0.0286/0.25 ≈ 11% of the time. For Legendary every roll passes the legendary test. Any
  /// other minRarity keeps the ceiling at 1, giving about 2.9% Legendary, 22% Epic and Magic
  /// otherwise, and this method never returns Artifact.
  /// </summary>
  public Item GenerateItemMinRarity(float level, Rarity minRarity) {
    Rarity rarity = Rarity.Magic;
    float maxChance = 1.0f;
    if(minRarity == Rarity.Epic) {
      maxChance = _epicChance;
    } else if(minRarity == Rarity.Legendary) {
      maxChance = _legendaryChance;
    }
    float chance = UnityEngine.Random.value;
    chance *= maxChance;
    if(chance <= _legendaryChance) {
      rarity = Rarity.Legendary;
    } else if(chance <= _epicChance) {
      rarity = Rarity.Epic;
    }
    return GenerateItem(level, rarity);
  }

  public Item GenerateItem(float level, Rarity rarity) {
    return GenerateItem(level, rarity, 0.0f);
  }
  
  /// <summary>
  /// minAffixRoll is the lower bound of each affix's quality roll, with 1 as the upper bound. The
  /// level is clamped first, so a level of 50 becomes 33 and 0.4 becomes 1.
  /// </summary>
  public Item GenerateItem(float level, Rarity rarity, float minAffixRoll) {
    if(level > _maxItemLevel) {
      level = _maxItemLevel;
    }
    if(level < 1.0f) {
      level = 1.0f;
    }
    Item item = new Item();
    item.level = level;
    item.rarity = rarity;
    GenerateItemStats(item, minAffixRoll);
    return item;
  }
  
  /// <summary>
  /// Generates bestOf items and keeps the one with the highest averageAffixRoll. On a tie the
  /// earlier item is kept, and a bestOf of zero or less returns null.
  /// </summary>
  public Item GenerateItemBestOfN(float level, Rarity rarity, int bestOf) {
    Item bestItem = null;
    float bestAffixRoll = float.MinValue;
    for(int i=0; i<bestOf; i++) {
      Item item = GenerateItem(level, rarity, 0.0f);
      if(item.averageAffixRoll > bestAffixRoll) {
        bestAffixRoll = item.averageAffixRoll;
        bestItem = item;
      }
    }
    return bestItem;
  }

  /// <summary>
  /// Added to the item level only when choosing and scaling affixes. For example, a level 10
  /// Legendary rolls affixes at level 18.
  /// </summary>
  public float GetAffixBonusLevel(Rarity rarity) {
    if(rarity == Rarity.Magic) {
      return 0.0f;
    } else if(rarity == Rarity.Epic) {
      return _epicAffixLevelBonus;
    } else if(rarity == Rarity.Legendary) {
      return _legendaryAffixLevelBonus;
    } else if(rarity == Rarity.Artifact) {
      return _artifactAffixLevelBonus;
    }
    return 0.0f;
  }

  /// <summary>
  /// The integer slot bonuses are returned as floats because slot arithmetic in GenerateItemStats
  /// is done in float.
  /// </summary>
  public float GetAffixSlotsBonus(Rarity rarity) {
    if(rarity == Rarity.Magic) {
      return 0.0f;
    } else if(rarity == Rarity.Epic) {
      return _epicAffixSlotsBonus;
    } else if(rarity == Rarity.Legendary) {
      return _legendaryAffixSlotsBonus;
    } else if(rarity == Rarity.Artifact) {
      return _artifactAffixSlotsbonus;
    }
    return 0.0f;
  }

  /// <summary>
  /// Item types are filtered by the unboosted item level, while affixes use the boosted affixLevel.
  /// </summary>
  public Item GenerateItemStats(Item item, float minAffixRoll) {
    // Affix bonus level
    float affixLevel = item.level + GetAffixBonusLevel(item.rarity);

    // Choose item type
    IEnumerable<ItemType> availableTypes = itemTypes.Values.Where(a => (item.level >= a.minLevel) && (item.level <= a.maxLevel));
    // Names and weights are projected from the same filtered sequence, so their indexes line up
    // for the weighted RandomChoice.
    List<string> itemTypeNames = availableTypes.Select(a => a.name).ToList();
    List<float> itemTypeFreqs = availableTypes.Select(a => a.dropFrequencyFactor).ToList();

    // select type according to frequency factors
    item.type = itemTypeNames.RandomChoice(itemTypeFreqs);

    // Number of affix slots
    float availableSlots = _initialSlots + GetAffixSlotsBonus(item.rarity);
    // Slot example: a Legendary at or above the threshold gets 1 + 3 + 1 = 5 slots.
    if(item.level >= _noobSlotModeFinished) {
      availableSlots++;
    }

    // Choose affixes
    float totalAffixRollMod = 0;
    int numAffixes = 0;
    // Each pass picks one affix that still fits and spends its slotSize. The loop ends only when
    // ChooseAffix finds nothing that fits the remaining slots and level.
    while(true) {
      string chosenAffix = ChooseAffix(item.rarity, instance.itemTypes[item.type], affixLevel, availableSlots);
      if(chosenAffix == null) {
        // No more affix left to choose
        break;
      }
      
      availableSlots -= affixes[chosenAffix].slotSize;
      
      // Generate roll mod
      float itemAffixRollMod = UnityEngine.Random.Range(minAffixRoll, 1.0f);
      totalAffixRollMod += itemAffixRollMod;
      ++numAffixes;

      // Create affix application
      AffixApp affixApp = AffixDef.AffixApp(chosenAffix);
      affixApp.InitBonusValue(affixLevel, itemAffixRollMod);
      // The same affix can be picked more than once, so its values are summed into one entry under
      // a single key.
      if(item.affixes.ContainsKey(chosenAffix)) {// if the affix was already selected, add values
        item.affixes[chosenAffix] += affixApp.bonusValue;
      } else { // otherwise create it
        item.affixes.Add(chosenAffix, affixApp.bonusValue);
      }
    }
    
    // Choose item's name
    item.name = instance.itemTypes[item.type].itemNames.RandomChoice();
    // Must follow affix selection because ApplyAffixName builds its name pools from item.affixes.
    ApplyAffixName(item);

    ChooseModel(item);
    
    // Set statistics on the item
    if(numAffixes > 0) {
      // Left untouched for an item with no affixes, which also avoids dividing by zero.
      item.averageAffixRoll = totalAffixRollMod / numAffixes;
    }

    return item;
  }
  
  private void ChooseModel(Item item) {
    int choiceMax = 13;
    // Random.Range with integers excludes the maximum, so choice runs from 1 to 13. It is padded
    // to two digits, so choice 7 gives the type name followed by "07".
    int choice = UnityEngine.Random.Range(0, choiceMax) + 1;
    
    item.model = string.Format("{0}{1:00}", item.type, choice);
  }
  
  /// <summary>
  /// The prefix and suffix pools gather entries from every distinct affix on the item. nameChoice
  /// then picks exactly one side, weighted by pool size. With 2 prefixes and 3 suffixes, values 0–1
  /// add a prefix and 2–4 add a suffix. Legendary and Artifact items get both.
  /// </summary>
  private void ApplyAffixName(Item item) {
    List<string> prefixes = new List<string>();
    List<string> suffixes = new List<string>();
    foreach(string affixStr in item.affixes.Keys) {
      AffixDef affix = instance.affixes[affixStr];
      prefixes.AddRange(affix.prefixes);
      suffixes.AddRange(affix.suffixes);
    }
    string prefix = prefixes.RandomChoice();
    string suffix = suffixes.RandomChoice();
    
    int numPrefixes = prefixes.Count;
    int numSuffixes = suffixes.Count;
    int nameChoice= UnityEngine.Random.Range(0, numPrefixes + numSuffixes);
    bool forceAffixName = false;

    // legendaries and artifacts have automatic affix name
    if(item.rarity == Rarity.Artifact || item.rarity == Rarity.Legendary) {
      forceAffixName = true;
    }

    if(nameChoice < numPrefixes || forceAffixName) { // prefix name
      item.name = prefix + " " + item.name;
    }
    if(nameChoice >= numPrefixes || forceAffixName) { // suffix name
      item.name = item.name + " " + suffix;
    }
  }
  
  // Affix choice
  private string ChooseAffix(Rarity rarity, ItemType type, float level, float availableSlots) {
    IEnumerable<AffixDef> availableAffixes = affixes.Values;

    availableAffixes = availableAffixes.Where(a => a.slotSize <= availableSlots);
    availableAffixes = availableAffixes.Where(a => level >= a.minItemLevel);

    if(availableAffixes.Count() == 0) {
      return null;
    }
    
    List<string> availableAffixNames = availableAffixes.Select(a => a.name).ToList();
    
    // Get corresponding frequency factor for available affixes
    List<float> availableAffixFrequency = availableAffixes.Select(a => type.affixChanceFactors.ContainsKey(a.name) ? type.affixChanceFactors[a.name] : 1.0f).ToList();
    
    return availableAffixNames.RandomChoice(availableAffixFrequency);
  }
  
  /// <summary>
  /// Loads the files as TextAssets from a Resources folder, using paths without an extension.
  /// </summary>
  private void LoadDefinitions() {
    TextAsset affixDefAsset = Resources.Load(_affixDefFilename, typeof(TextAsset)) as TextAsset;
    LoadAffixes(affixDefAsset.text);

    TextAsset itemTypeAsset = Resources.Load(_itemTypesFilename, typeof(TextAsset)) as TextAsset;
    LoadItemTypes(itemTypeAsset.text);
  }
  
  private void LoadItemTypes(string itemTypeDef) {
    XDocument doc = XDocument.Parse(itemTypeDef);
    IEnumerable<XElement> itemTypesEl = doc.Descendants("itemTypeDefinition").Descendants("itemType");
    
    foreach(XElement itemTypeEl in itemTypesEl) {
      ItemType itemType = ItemTypeFromXML(itemTypeEl);
      // Dictionary.Add throws on a duplicate type name, so each name in the XML must be unique.
      itemTypes.Add(itemType.name, itemType);
    }
  }
  
  private ItemType ItemTypeFromXML(XElement el) {
    ItemType itemType = new ItemType();
    
    XMLReader.ReadAttribute(el, "name", ref itemType.name);
    XMLReader.ReadAttribute(el, "typeDisplayName", ref itemType.typeDisplayName);
    XMLReader.ReadAttribute(el, "dropFrequencyFactor", ref itemType.dropFrequencyFactor);

    XMLReader.ReadAttribute(el, "minLevel", ref itemType.minLevel);
    XMLReader.ReadAttribute(el, "maxLevel", ref itemType.maxLevel);
    
    string itemNamesFlat = string.Empty;
    XMLReader.ReadAttribute(el, "itemNames", ref itemNamesFlat);
    itemType.itemNames = itemNamesFlat.ParseSimpleList();
    
    string affixChanceFactors = string.Empty;
    XMLReader.ReadAttribute(el, "affixChanceFactors", ref affixChanceFactors);
    // Each entry is expected as affixName:factor. Entries that do not split into exactly two parts
    // are skipped, and the factor is parsed with the invariant culture, so a dot is the decimal
    // separator.
    List<string> affixChanceFactorsList = affixChanceFactors.ParseSimpleList();
    foreach(string afl in affixChanceFactorsList) {
      char[] sep = new char[]{':'};
      string[] afsep = afl.Split(sep);
      if(afsep.Length == 2) {
        itemType.affixChanceFactors.Add(afsep[0], float.Parse(afsep[1], CultureInfo.InvariantCulture));
      }
    }
    
    return itemType;
  }
  
  private void LoadAffixes(string affixDef) {
    XDocument doc = XDocument.Parse(affixDef);
    IEnumerable<XElement> affixesEl = doc.Descendants("affixDefinition").Descendants("affix");
    
    foreach(XElement affixEl in affixesEl) {
      AffixDef affix = AffixFromXML(affixEl);
      // Affix names must be unique, because Dictionary.Add throws on a duplicate key.
      affixes.Add(affix.name, affix);
    }
  }
  
  private AffixDef AffixFromXML(XElement el) {
    AffixDef def = new AffixDef();
    
    XMLReader.ReadAttribute(el, "name", ref def.name);
    XMLReader.ReadAttribute(el, "slotSize", ref def.slotSize);
    XMLReader.ReadAttribute(el, "minItemLevel", ref def.minItemLevel);
    XMLReader.ReadAttribute(el, "additive", ref def.additive);
    
    string prefixes = string.Empty;
    XMLReader.ReadAttribute(el, "prefixes", ref prefixes);
    def.prefixes = prefixes.ParseSimpleList();
    
    string suffixes = string.Empty;
    XMLReader.ReadAttribute(el, "suffixes", ref suffixes);
    def.suffixes = suffixes.ParseSimpleList();

    string affectedStats = string.Empty;
    XMLReader.ReadAttribute(el, "affectedStats", ref affectedStats);
    def.affectedStats = affectedStats.ParseSimpleList();
    
    return def;
  }
}

/// <summary>
/// Definition of one droppable item type. Its level range gates when it can drop, and
/// affixChanceFactors reweights affixes for this type.
/// </summary>
public class ItemType {
  public string name;
  public string typeDisplayName;
  public List<string> itemNames = new List<string>();
  public Dictionary<string, float> affixChanceFactors = new Dictionary<string, float>();
  public float dropFrequencyFactor = 1.0f;
  
  /// <summary>
  /// Defaults apply to any type whose XML gives no level range, effectively allowing it at every
  /// generated level.
  /// </summary>
  public float minLevel = 1;
  public float maxLevel = 1000;
}
