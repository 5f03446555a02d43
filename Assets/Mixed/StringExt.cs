/*
 * Splits on commas and trims each part, keeping empty parts: "a, ,b" gives "a", "", "b".
 */
using System;
using System.Collections.Generic;

public static class StringExt
{
	public static List<string> ParseSimpleList(this string list)
	{
		char[] seps = new char[] { ',' };
		
		List<string> choices = new List<string>();
		string[] parts = list.Split(seps);
		foreach (string p in parts)
		{
			choices.Add(p.Trim());
		}
		
		return choices;
	}
}
