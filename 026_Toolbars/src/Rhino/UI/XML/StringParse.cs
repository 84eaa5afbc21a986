/*
 * Reads colors, rectangles, sizes, points, numbers, booleans, GUIDs and strings from XML node text
 * or from a named attribute. Each reader returns false when the node, the attribute or the parse
 * is missing. The GUID, color, rectangle, size and point readers leave the target unchanged on
 * failure. The int, uint, double and bool readers hand the target straight to TryParse, which sets
 * it to its default even when parsing fails. Comma lists go through StringToIntArray.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Rhino.UI.XML
{
  internal static class StringParse
  {
    /// <summary>
    /// Turns backspace characters into tabs and apostrophes into spaces. For example, "File\bOpen"
    /// becomes "File\tOpen". Null or empty input gives an empty string.
    /// </summary>
    public static string MenuStringToXmlString(string sMenu)
    {
      string s = string.IsNullOrEmpty(sMenu)
                   ? string.Empty
                   : sMenu.Replace('\x08', '\t');
      if (!string.IsNullOrEmpty(s))
      {
        s = s.Replace('\'', ' ');
        return s;
      }
      return string.Empty;
    }

    /// <summary>
    /// Any non-empty string returns true. "Yes", "on" and "1" give b = true, while "off" or any
    /// unlisted word gives b = false. Only null or empty input returns false.
    /// </summary>
    public static bool StringToBool(string s, out bool b)
    {
      if (bool.TryParse(s, out b))
        return true;

      if (!string.IsNullOrEmpty(s))
      {
        b = string.Compare("true", s, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare("yes", s, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare("t", s, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare("y", s, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare("on", s, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare("1", s, StringComparison.OrdinalIgnoreCase) == 0;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Tokens that fail int.TryParse are dropped, so "1,x,3" gives {1,3} and later values move up a
    /// position. Surrounding whitespace is allowed. The result is null when nothing parses.
    /// </summary>
    private static int[] StringToIntArray(string s)
    {
      if (!string.IsNullOrEmpty(s))
      {
        string[] sArray = s.Split(',');
        if (sArray.Length > 0)
        {
          List<int> intList = new List<int>();
          foreach (string t in sArray)
          {
            int i;
            if (int.TryParse(t, out i))
              intList.Add(i);
          }

          int[] intArray = null;
          if (intList.Count > 0)
          {
            intArray = new int[intList.Count];
            intList.CopyTo(intArray);
          }

          intList.Clear();

          return intArray;
        }
      }
      return null;
    }

    // Convert "255,255,255" to an RGB Color
    public static bool StringToColor(string s, ref Color color)
    {
      int[] ints = StringToIntArray(s);
      bool rc = (null != ints && ints.Length > 2);
      if (rc)
      {
        if (ints.Length > 3)
          color = Color.FromArgb(ints[3], ints[0], ints[1], ints[2]);
        else
          color = Color.FromArgb(ints[0], ints[1], ints[2]);
      }
      return rc;
    }

    /// <summary>
    /// Reads left, top, right and bottom. "10,20,40,60" gives X 10, Y 20, width 30 and height 40.
    /// </summary>
    public static bool StringToRectangle(string s, ref Rectangle r)
    {
      int[] ints = StringToIntArray(s);
      bool rc = (null != ints && ints.Length > 3);
      if (rc)
      {
        r.X = ints[0];
        r.Y = ints[1];
        r.Width = ints[2] - r.X;
        r.Height = ints[3] - r.Y;
      }
      return rc;
    }

    public static bool StringToSize(string s, ref Size size)
    {
      int[] ints = StringToIntArray(s);
      bool rc = (null != ints && ints.Length > 1);
      if (rc)
      {
        size.Width = ints[0];
        size.Height = ints[1];
      }
      return rc;
    }

    public static bool StringToPoint(string s, ref Point pt)
    {
      int[] ints = StringToIntArray(s);
      bool rc = (null != ints && ints.Length > 1);
      if (rc)
      {
        pt.X = ints[0];
        pt.Y = ints[1];
      }
      return rc;
    }

    public static bool GetNodeAttributeString(
      XmlNode node,
      string sTag,
      ref string s
      )
    {
      if (null != node)
      {
        if (null != node.Attributes)
        {
          XmlNode a = node.Attributes.GetNamedItem(sTag);
          if (null != a)
          {
            // An attribute that is present but empty counts as found and gives an empty string.
            s = a.InnerText;
            return true;
          }
        }
      }
      return false;
    }

    public static bool GetNodeInt(
      XmlNode node,
      ref int i
      )
    {
      return (null != node && int.TryParse(node.InnerText, out i));
    }

    public static bool GetNodeAttributeInt(
      XmlNode node,
      string sTag,
      ref int x
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(sTag);
        if (null != xattr)
          return GetNodeInt(xattr, ref x);
      }
      return false;
    }

    public static bool GetNodeAttributeUInt(
      XmlNode node,
      string sTag,
      ref uint x
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(sTag);
        if (null != xattr)
          return uint.TryParse(xattr.InnerText, out x);
      }
      return false;
    }

    public static bool GetNodeDouble(
      XmlNode node,
      ref double d
      )
    {
      // Parsing uses the invariant culture, so "1.5" reads the same in every locale.
      return (null != node &&
              double.TryParse(node.InnerText,
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out d));
    }

    public static bool GetNodeAttributeDouble(
      XmlNode node,
      string sTag,
      ref double x
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(sTag);
        if (null != xattr)
          return GetNodeDouble(xattr, ref x);
      }
      return false;
    }

    public static bool GetNodeGuid(
      XmlNode node,
      ref Guid guid
      )
    {
      Guid g;
      if (null != node &&
          Guid.TryParse(node.InnerText, out g)
        ) {
        guid = g;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Unlike GetNodeAttributeGuid, this always assigns guid, setting it to Guid.Empty when the
    /// attribute is missing or unreadable.
    /// </summary>
    public static bool TryGetAttributeGuid(XmlNode node,
    string tag, out Guid guid) {
      if (null != node && null != node.Attributes) {
        XmlNode xattr = node.Attributes.GetNamedItem(tag);
        if(null != xattr) {
          return Guid.TryParse(xattr.InnerText, out guid);
        }
      }

      guid = Guid.Empty;
      return false;
    }

    public static bool GetNodeAttributeGuid(
      XmlNode node,
      string sTag,
      ref Guid guid
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(sTag);
        Guid g;
        if (null != xattr && Guid.TryParse(xattr.InnerText, out g))
        {
          guid = g;
          return true;
        }
      }
      return false;
    }

    public static bool GetNodeColor(
      XmlNode node,
      ref Color color
      )
    {
      return (null != node &&
              StringToColor(node.InnerText, ref color));
    }

    public static bool GetNodeAttributeColor(
      XmlNode node,
      string sTag,
      ref Color color
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(sTag);
        if (null != xattr)
          return GetNodeColor(xattr, ref color);
      }
      return false;
    }

    public static bool GetNodeRectangle(
      XmlNode node,
      ref Rectangle r
      )
    {
      return (null != node &&
              StringToRectangle(node.InnerText, ref r));
    }

    public static bool GetNodeSize(
      XmlNode node,
      ref Size size
      )
    {
      return (null != node && StringToSize(node.InnerText, ref size));
    }

    public static bool GetNodePoint(
      XmlNode node,
      ref Point pt
      )
    {
      return (null != node && StringToPoint(node.InnerText, ref pt));
    }

    public static bool GetNodeAttributeRectangle(
      XmlNode node,
      string strTag,
      ref Rectangle r
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(strTag);
        if (null != xattr)
          return GetNodeRectangle(xattr, ref r);
      }
      return false;
    }

    public static bool GetNodeAttributeSize(
      XmlNode node,
      string strTag,
      ref Size size
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(strTag);
        if (null != xattr)
          return GetNodeSize(xattr, ref size);
      }
      return false;
    }

    public static bool GetNodeAttributePoint(
      XmlNode node,
      string strTag,
      ref Point pt
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(strTag);
        if (null != xattr)
          return GetNodePoint(xattr, ref pt);
      }
      return false;
    }

    public static bool GetNodeBool(
      XmlNode node,
      ref bool b
      )
    {
      // Through StringToBool, any non-empty text counts as success.
      return (null != node && StringToBool(node.InnerText, out b));
    }

    public static bool GetNodeAttributeBool(
      XmlNode node,
      string strTag,
      ref bool b
      )
    {
      if (null != node && null != node.Attributes)
      {
        XmlNode xattr = node.Attributes.GetNamedItem(strTag);
        if (null != xattr)
          return GetNodeBool(xattr, ref b);
      }
      return false;
    }

  }
}
