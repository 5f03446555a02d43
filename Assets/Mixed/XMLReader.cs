/*
 * Extension methods that read an optional XML attribute into a ref variable. The variable is left
 * unchanged when the attribute is absent, and the attribute is returned so callers can test for
 * it. Floats parse with the invariant culture, so "1.5" reads the same on any locale; malformed
 * values throw from Parse.
 */
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

public static class XMLReader
{
    public static XAttribute ReadAttribute(this XElement el, string attributeName, ref float res)
    {
        XAttribute att = el.Attribute(attributeName);
        if (att != null)
        {
            res = float.Parse(att.Value, CultureInfo.InvariantCulture);
        }
        return att;
    }
    public static XAttribute ReadAttribute(this XElement el, string attributeName, ref bool res)
    {
        XAttribute att = el.Attribute(attributeName);
        if (att != null)
        {
            res = bool.Parse(att.Value);
        }
        return att;
    }
    public static XAttribute ReadAttribute(this XElement el, string attributeName, ref string res)
    {
        XAttribute att = el.Attribute(attributeName);
        if (att != null)
        {
            res = att.Value;
        }

        // This runs even without the attribute, so literal backslash-n sequences in the existing
        // text also become newlines.
        if (res != null)
        {
            res = res.Replace("\\n", "\n");
        }

        return att;
    }
}
