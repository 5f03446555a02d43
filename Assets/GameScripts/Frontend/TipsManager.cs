/*
 * On Awake, loads tips from the XML text resource "Campaign/Warlords_Tips", reading the text and
 * minBattle attributes of each tip element under tips. GetRandomTip picks evenly among tips that
 * have no minBattle or whose battle PlayerState reports as completed.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

public class TipsManager : MonoBehaviour {

	List<Tip> tips;

	void Awake () {	
		tips = new List<Tip>();

		InitTips();
	}

	static string _tipDefsFileName = "Campaign/Warlords_Tips";
	
	void InitTips(){
		TextAsset xmlData = Resources.Load(_tipDefsFileName, typeof(TextAsset)) as TextAsset;
		
		LoadTips(xmlData.text);
	}
	
	void LoadTips(string text){
		XDocument xdoc = XDocument.Parse(text);
		
		var elems = xdoc.Descendants("tips").Descendants("tip");
		
		foreach(var el in elems){
			Tip tip = LoadTip(el);

			tips.Add(tip);
		}
	}
	
	Tip LoadTip(XElement el){
		
		Tip result = new Tip();
		
		el.ReadAttribute("text", ref result.text);
		el.ReadAttribute("minBattle", ref result.minBattle);
		
		return result;
	}
	
	List<Tip> GetValidTips(){
		PlayerState ps = PlayerState.instance;
		return tips.Where(a=>(string.IsNullOrEmpty(a.minBattle) || ps.BattleCompleted(a.minBattle))).ToList();
	}
	
	public Tip GetRandomTip () {
		List<Tip> validTips = GetValidTips();
		
		// With nothing unlocked the result is null, so callers must check it.
		if (validTips.Count == 0){
			return null;
		}
		
		// The integer overload of Random.Range excludes its upper bound, so index runs from 0 to
		// Count - 1.
		int index = Random.Range(0, validTips.Count);

		return validTips[index];
	}
	
	public class Tip{
		public string text = string.Empty;
		public string minBattle = string.Empty;
	}
}
