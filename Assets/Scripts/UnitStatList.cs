/*
 * Renders a two-column list of unit stats into a UIGrid by creating a name label and a value label
 * for each stat. A static table maps each stat key to a display name, an icon code and a function
 * that formats the value from MEUnitStats. ShowStats clears the old labels, then walks the table's
 * keys and emits rows only for keys in the requested list. The caller's list therefore picks which
 * stats appear, while the table's enumeration order sets their order. Callers set the value colour
 * and replacement title before ShowStats, because both are read while the labels are built.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitStatList : MonoBehaviour {

	[System.Serializable]
    public class Disp {
		public string name;
        public string buffName = string.Empty;
		/// <summary>
		/// A delegate field is not stored by Unity's serializer, so working entries only come from
		/// the static table.
		/// </summary>
		public System.Func<MEUnitStats, string> value;
        public string iconCode;
        public string buffIconCode = string.Empty;
	}

	public UIFont font;

	private string valueColorCode = "[ffffff]";
	/// <summary>
	/// Fetched with GetComponent on every use, so this object needs a UIGrid of its own.
	/// </summary>
	private UIGrid grid { get { return GetComponent<UIGrid>(); } }
	/// <summary>
	/// Null means each row uses its stat's own name; any non-null string, including an empty one,
	/// replaces every name label.
	/// </summary>
	private string replacementTitle;

    /// <summary>
    /// Fractional stats are scaled by 100 and shown as percentages, e.g. critChance 0.25 becomes
    /// "25%". attackSpeed shows attacks per second times ten, e.g. 1.5 per second becomes "15.0".
    /// </summary>
    private static Dictionary<string, Disp> StatDisplayInfo = new Dictionary<string, Disp>()
        {
            { "maxHealth", new Disp() {
                    name = "Health",    
                    value = a => a.maxHealth.ToString("0"),
                    iconCode="\u0089"
                } 
            },
            { "attackDamage", new Disp() {
                    name = "Damage Per Sec",
                    buffName = "Heal Per Sec",
                    value = a => a.GetEffectiveDPS().ToString("0.#"),
                    iconCode="\u0081",
                    buffIconCode="\u008A"
                }
            },
            { "armor", new Disp() {
                    name = "Armor",     
                    value = a => a.armor.ToString("0.#"),
                    iconCode="\u0080"
                }
            },
            { "critChance", new Disp() {
                    name = "Crit Chance",     
                    value = a => (a.critChance*100).ToString("0") + "%",
                    iconCode="\u0083"
                }
            },
            { "physicalResistance", new Disp() {
                    name = "Physical Resist",     
                    value = a => (a.physicalResistance*100).ToString("0") + "%",
                    iconCode="\u008C"
                }
            },
            { "elementalResistance", new Disp() {
                    name = "Magic Resist",     
                    value = a => (a.elementalResistance*100).ToString("0") + "%",
                    iconCode="\u008B"
                }
            },
            { "dazeChance", new Disp() {
                    name = "Daze Chance",     
                    value = a => (a.dazeChance*100).ToString("0") + "%",
                    iconCode="\u0085"
                }
            },
            { "burnChance", new Disp() {
                    name = "DOT Chance",     
                    value = a => (a.burnChance*100).ToString("0") + "%",
                    iconCode="\u0086"
                }
            },
            { "attackSpeed", new Disp() {
                    name = "Attack Speed",     
                    value = a => (a.GetAttacksPerSec()*10.0f).ToString("0.0"),
                    iconCode="\u0082"
                }
            },
            { "moveSpeed", new Disp() {
                    name = "Move Speed",     
                    value = a => a.moveSpeed.ToString("0.0"),
                    iconCode=""
                }
            },
            { "healthRegenPerTick", new Disp() {
                    name = "Health Regen",     
                    value = a => a.healthRegenPerTick.ToString("0") + " per 10 sec",
                    iconCode="\u008A"
                }
            },
            { "heroXPBonus", new Disp() {
                    name = "Warlord XP Bonus",     
                    value = a => (a.heroXPBonus*100.0f).ToString("0") + "%",
                    iconCode="\u008F"
                }
            },
            { "heroCommandBonus", new Disp() {
                    name = "Food Bonus",     
                    value = a => (a.heroCommandBonus).ToString("0"),
                    iconCode="\u0087"
                }
            },
            { "heroResourcePerTick", new Disp() {
                    name = "Coins Regen",     
                    value = a => (a.heroResourcePerTick).ToString("0") + " per 10 sec",
                    iconCode="\u008D"
                }
            },
        };

	void Awake() {
	}

	void Start() {
		grid.Reposition();
	}
	
	public void SetValueColorCode(string colorCode) {
		this.valueColorCode = colorCode;
	}
	
	public void SetReplacementTitle(string title) {
		replacementTitle = title;
	}
	
	public void ShowStats(MEUnitStats stats, List<string> statNames) {
		ClearAllLabels();
        foreach(string key in StatDisplayInfo.Keys) {
			// Keys in statNames that are not in the table are skipped. Each key appears at most
			// once because the loop runs over the table's keys.
			if(statNames.Contains(key)) {
				UILabel nameLabel = AddLabel();
                string statName = StatDisplayInfo[key].name;
                string iconCode = StatDisplayInfo[key].iconCode;
                // Buffer units show their attackDamage row under the buff name and icon.
                if(key == "attackDamage" && stats.buffer) {
                    statName = StatDisplayInfo[key].buffName;
                    iconCode = StatDisplayInfo[key].buffIconCode;
                }

				if(replacementTitle == null) {
					nameLabel.text = statName;
				} else {
					nameLabel.text = replacementTitle;
				}
				
				UILabel statLabel = AddLabel();
				// The icon is wrapped in white markup and the value in valueColorCode, with each
				// closing "[-]" ending its colour.
				statLabel.text = "[ffffff]" + iconCode + "[-] " + valueColorCode + StatDisplayInfo[key].value(stats) + "[-]";
			}
		}
		
		grid.Reposition();
	}

    public static Disp GetDispForStat(string stat) {
        if(StatDisplayInfo.ContainsKey(stat))
            return StatDisplayInfo[stat];
        else
            return null;
    }
	
	void ClearAllLabels() {
		// This includes a UILabel on this object itself if one exists.
		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel l in labels) {
			// DestroyImmediate removes the labels before the Reposition below and before new
			// labels are added; Destroy would leave them until the end of the frame, still in the
			// grid.
			DestroyImmediate(l.gameObject);
		}
		grid.Reposition();
	}
	
	UILabel AddLabel() {
		GameObject go = new GameObject();
		
		UILabel label = go.AddComponent<UILabel>();
		label.gameObject.layer = this.gameObject.layer;
		label.transform.parent = this.transform;
		label.transform.localScale = new Vector3(26, 26, 1);
		label.transform.localPosition = new Vector3(0, 0, -5);
		label.pivot = UIWidget.Pivot.Left;
		label.font = font;
		// Base colour for both columns; the inline colour codes in the value text override it.
		label.color = new Color(1.0f, 231/255.0f, 0);
		
		return label;
	}
}
