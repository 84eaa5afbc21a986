/*
 * Lookups over the direct children and attributes of XML nodes, matching the first item found and
 * ignoring case by default. Also converts values to Guid and int, and provides an extension that
 * updates an existing attribute or appends a new one.
 */
using System;
using System.Xml;

namespace Rhino.UI.Internal.Tools
{
  internal static class XmlHelpers
  {
    public static XmlNode SelectSingleNode(XmlNode node, string sName)
    {
      return SelectSingleNode(node, sName, true);
    }
    /// <summary>
    /// Scans only immediate children, not descendants, and needs a non-null parent because
    /// FirstChild is read directly.
    /// </summary>
    public static XmlNode SelectSingleNode(XmlNode parent, string sName, bool bIgnoreCase)
    {
      for (var node = parent.FirstChild; null != node; node = node.NextSibling)
      {
        if (0 == string.Compare(node.Name, sName, bIgnoreCase))
          return node;
      }
      return null;
    }
    public static Guid SelectSingleNodeGuid(XmlNode parent, string sName)
    {
      return SelectSingleNodeGuid(parent, sName, true);
    }
    /// <summary>
    /// A missing node or empty content gives Guid.Empty; text that is not a valid guid makes the
    /// Guid constructor throw FormatException.
    /// </summary>
    public static Guid SelectSingleNodeGuid(XmlNode parent, string sName, bool bIgnoreCase)
    {
      var node = SelectSingleNode(parent, sName, bIgnoreCase);
      if (null != node && !string.IsNullOrEmpty(node.InnerText))
        return new Guid(node.InnerText);
      return Guid.Empty;
    }

    #region Name Attribute xml helpers
    public static XmlNode GetNamedAttribute(XmlNode node, string sName)
    {
      return GetNamedAttribute(node, sName, true);
    }
    /// <summary>
    /// Returns null for a null node, a node without an attribute collection, or an empty name.
    /// </summary>
    public static XmlNode GetNamedAttribute(XmlNode node, string sName, bool bIgnoreCase)
    {
      if (null != node && null != node.Attributes && !string.IsNullOrEmpty(sName))
      {
        for (int i = 0; i < node.Attributes.Count; i++)
        {
          if (0 == string.Compare(node.Attributes[i].Name, sName, true))
            return node.Attributes[i];
        }
      }
      return null;
    }
    public static Guid GetNamedAttributeGuid(XmlNode node, string sName)
    {
      return GetNamedAttributeGuid(node, sName, true);
    }
    public static Guid GetNamedAttributeGuid(XmlNode node, string sName, bool bIgnoreCase)
    {
      var attr = GetNamedAttribute(node, sName, bIgnoreCase);
      if (null != attr && !string.IsNullOrEmpty(attr.Value))
        return new Guid(attr.Value);
      return Guid.Empty;
    }
    public static string GetNamedAttributeString(XmlNode node, string sName)
    {
      return GetNamedAttributeString(node, sName, true);
    }
    /// <summary>
    /// A missing attribute yields an empty string rather than null, so callers cannot tell it apart
    /// from an empty value.
    /// </summary>
    public static string GetNamedAttributeString(XmlNode node, string sName, bool bIgnoreCase)
    {
      var attr = GetNamedAttribute(node, sName, bIgnoreCase);
      if (null == attr)
        return string.Empty;
      return attr.Value;
    }
    /// <summary>
    /// x is left unchanged when the attribute is missing or empty. Because it is passed as
    /// TryParse's out argument, a value such as abc resets x to 0 and returns false.
    /// </summary>
    public static bool GetNodeAttributeInt(XmlNode node, string sTag, ref int x)
    {
      XmlNode attr = GetNamedAttribute(node, sTag);
      return (null != attr && !string.IsNullOrEmpty(attr.Value) && int.TryParse(attr.Value, out x));
    }


    /// <summary>
    /// An existing attribute found by a case-insensitive match is updated and keeps its original
    /// spelling. Otherwise a new attribute is created through doc and appended. False is returned
    /// only for a null node or one without attributes, such as a text node.
    /// </summary>
    public static bool SetNamedNodeAttribute(this XmlDocument doc, XmlNode node, string sKey, string sValue)
    {
      if (null == node || null == node.Attributes)
        return false;

      var namedAttribute = GetNamedAttribute(node, sKey);
      if (null != namedAttribute)
      {
        namedAttribute.Value = sValue;
        return true;
      }

      XmlAttribute attr = doc.CreateAttribute(sKey);
      attr.Value = sValue;

      node.Attributes.Append(attr);

      return true;
    }
    #endregion
  }
}
