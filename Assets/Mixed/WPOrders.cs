/*
 * Parses text such as "key:value, key2:value2" into a dictionary. Empty entries are dropped, and
 * keys and values are trimmed.
 */
using System.Collections.Generic;

public class WPOrders {
	static char[] orderSeps = new char[] { ',' };
	static char[] pairSeps = new char[] { ':' };
	
	public WPOrders () {
	}
	
	public static Dictionary<string,string> ReadWPOrdersString(string orders)
	{
		Dictionary<string,string> enemyOrders = new Dictionary<string, string>();
		
		string[] pairsRaw = orders.Split(orderSeps, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string pair in pairsRaw)
		{
			AddPair(enemyOrders, pair);
		}
		
		return enemyOrders;
	}
	
	static void AddPair(Dictionary<string,string> dict, string pair)
	{
		// Empty pieces are dropped, so "a:" yields one part and "a:b:c" three; both are skipped.
		string[] p = pair.Split(pairSeps, System.StringSplitOptions.RemoveEmptyEntries);
		if (p.Length != 2) return;
		string key = p[0].Trim();
		string val = p[1].Trim();
		// Add throws on a repeated key, so each key may appear only once per string.
		dict.Add(key, val);
	}
}
