using System;
using System.Collections.Generic;

public static class StringExt
{
	public static List<string> ParseSimpleList(this string list)
	{
		char[] seps = new char[] { ',' };
		
		List<string> choices = new List<string>();
		string[] pairsRaw = list.Split(seps);
		foreach (string p in pairsRaw)
		{
			choices.Add(p.Trim());
		}
		
		return choices;
	}
}
