/*
 * Fills this object's UILabel with characters 128 through 175, each shown as its hex code followed
 * by the glyph the font draws.
 */
using UnityEngine;

public class FontTester : MonoBehaviour
{
	void Start ()
	{
		UILabel label = gameObject.GetComponent<UILabel>();
		label.color = Color.white;
		int entriesOnLine = 0;
		string res = string.Empty;
		for (char c = (char)128; c < (char)176; c++)
		{
			res += MakeSingle(c);
			res += ", ";
			
			// The post-increment compares the old count, so a line break follows every ninth
			// entry.
			if (entriesOnLine++ > 7)
			{
				entriesOnLine = 0;
				res += "\n";
			}
		}
		label.text = res;
	}
	
	string MakeSingle(char code)
	{
		// The character is appended to the format string itself; for example, 128 gives "80 = "
		// followed by that character.
		return 	string.Format("{0:x2} = " + code, (int)code);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
