/*
 * Builds a localization XML file from an RUI document. The source must have a RhinoUI root, and
 * the output root records the source file name, a locale of 1033 and the document guid. It then
 * emits sections for menus, toolbar groups, toolbars and macros. Each emitted item gets an
 * upper-cased element name, an id taken from its guid attribute, and English and Localized
 * attributes filled with the same source text, so the two start out identical. Only macro items
 * also carry their tooltip, help text, button text and menu text strings.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Rhino.UI.Internal.Tools
{
  static class CreateTralsationFiles
  {
    /// <summary>
    /// Empty strings are rejected with ArgumentNullException just as nulls are.
    /// </summary>
    public static void Create(string source, string destination)
    {
      if (string.IsNullOrEmpty(source))
        throw new ArgumentNullException("source", "You must specify a source file name");
      if (string.IsNullOrEmpty(destination))
        throw new ArgumentNullException("destination", "You must specify an output file name");
      if (!File.Exists(source))
        throw new ArgumentException("Source file not found", "source");

      // open the file
      var xmldoc = new global::System.Xml.XmlDocument();
      if (null == xmldoc)
      {
        throw new OutOfMemoryException();
      }
      // Without a resolver, Load does not fetch external DTDs or entities referenced by the
      // source.
      xmldoc.XmlResolver = null;
      xmldoc.Load(source);

      // Get the main RUI root
      XmlNode nodeRui = XmlHelpers.SelectSingleNode(xmldoc, "RhinoUI");
      // The root lookup ignores case and checks only the document's direct children.
      if (null == nodeRui)
      {
        throw new ArgumentException("Required RhinoUI tag not found in source file", "source");
      }
      // Get the guid that identifies this document
      var fileGuid = XmlHelpers.GetNamedAttributeGuid(nodeRui, "guid");
      // Creates or overwrites the destination as UTF-8, indented by two spaces.
      var writer = new XmlTextWriter(destination, global::System.Text.Encoding.UTF8);
      writer.Formatting = Formatting.Indented;
      writer.Indentation = 2;
      writer.WriteStartDocument();
      writer.WriteStartElement("MIROZO_LOCALIZATION");
      writer.WriteAttributeString("file_name", Path.GetFileName(source));
      writer.WriteAttributeString("locale", "1033");
      writer.WriteAttributeString("guid", fileGuid.ToString());

      // MENUS
      XmlNode nodeMenus = XmlHelpers.SelectSingleNode(nodeRui, "menus");
      // A source without menus gets no menu section at all.
      if (null != nodeMenus)
      {
        writer.WriteStartElement(nodeMenus.Name.ToUpper());

        // Only children named menu, in any case, are processed; all other children are skipped.
        for (XmlNode node = nodeMenus.FirstChild; null != node; node = node.NextSibling)
        {
          if (0 == string.Compare(node.Name, "menu", StringComparison.InvariantCultureIgnoreCase))
          {
            ProcessMenu(writer, node);
          }
        }
        writer.WriteEndElement();
      }
      // TOOLBAR GROUPS
      var toolbargroups = XmlHelpers.SelectSingleNode(nodeRui, "tool_bar_groups");
      // A missing section is skipped by ProcessRuiSection. A null string list means items get no
      // nested string elements.
      ProcessRuiSection(writer, toolbargroups, "tool_bar_group", null);

      // TOOLBARS
      var toolbars = XmlHelpers.SelectSingleNode(nodeRui, "tool_bars");
      ProcessRuiSection(writer, toolbars, "tool_bar", null);

      // MACROS
      var macroes = XmlHelpers.SelectSingleNode(nodeRui, "macros");
      var strings = new[] { "tooltip", "help_text", "button_text", "menu_text" };
      ProcessRuiSection(writer, macroes, "macro_item", strings);

      writer.WriteEndElement();
      writer.WriteEndDocument();
      writer.Flush();
      writer.Close();
      return;
    }

    /// <summary>
    /// The text attributes and id are written before recursing, because the nested menu elements
    /// must follow the attributes of their parent. Sub-menus end up nested the same way they are in
    /// the source.
    /// </summary>
    private static void ProcessMenu(XmlTextWriter writer, XmlNode nodeMenu)
    {
      writer.WriteStartElement(nodeMenu.Name.ToUpper());
      WriteText1033Attribute(writer, nodeMenu);

      var itemGuid = XmlHelpers.GetNamedAttributeGuid(nodeMenu, "guid");
      writer.WriteAttributeString("id", itemGuid.ToString());

      for (XmlNode child = nodeMenu.FirstChild; null != child; child = child.NextSibling)
      {
        if (0 == string.Compare(child.Name, "menu", true))
        { // Process sub-menu
          ProcessMenu(writer, child);
        }
      }
      writer.WriteEndElement();
    }
    /// <summary>
    /// Item names are matched case-sensitively under the current culture, unlike the menu matching,
    /// so a child named Tool_Bar would not match tool_bar.
    /// </summary>
    private static void ProcessRuiSection(XmlTextWriter writer, XmlNode nodeCollection, string sSubItem, string[] sTextStrings)
    {
      if (null != nodeCollection)
      {
        writer.WriteStartElement(nodeCollection.Name.ToUpper());

        for (XmlNode node = nodeCollection.FirstChild; null != node; node = node.NextSibling)
        {
          if (0 == string.Compare(node.Name, sSubItem, StringComparison.CurrentCulture))
          {
            writer.WriteStartElement(node.Name.ToUpper());
            WriteText1033Attribute(writer, node);
            Guid itemGuid = XmlHelpers.GetNamedAttributeGuid(node, "guid");
            writer.WriteAttributeString("id", itemGuid.ToString());
            if (null != sTextStrings)
              WriteStrings(writer, node, sTextStrings);
            writer.WriteEndElement();
          }
        }
        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Each name looks up the first matching child, ignoring case. Absent strings produce no
    /// element, and a string with no content produces an element with no attributes.
    /// </summary>
    private static void WriteStrings(XmlTextWriter writer, XmlNode node, IEnumerable<string> sTextStrings)
    {
      if (null != sTextStrings)
      {
        foreach (var t in sTextStrings)
        {
          XmlNode sportion = XmlHelpers.SelectSingleNode(node, t);
          if (null != sportion)
          {
            writer.WriteStartElement(sportion.Name.ToUpper());
            XmlNode locale = XmlHelpers.SelectSingleNode(sportion, "locale_1033")
                             ?? sportion.FirstChild;
            if (null != locale)
            {
              writer.WriteAttributeString("English", locale.InnerText);
              writer.WriteAttributeString("Localized", locale.InnerText);
            }
            writer.WriteEndElement();
          }
        }
      }
    }
    private static void WriteText1033Attribute(XmlTextWriter writer, XmlNode node)
    {
      WriteText1033Attribute(writer, node, "text");
    }
    /// <summary>
    /// Prefers a locale_1033 child and otherwise uses the first child of any kind. For example, for
    /// &lt;text&gt;Open&lt;/text&gt; the first child is the text node, so both attributes become
    /// Open. A missing text node adds no attributes.
    /// </summary>
    private static void WriteText1033Attribute(XmlTextWriter writer, XmlNode node, string sTextNode)
    {
      XmlNode textNode = XmlHelpers.SelectSingleNode(node, sTextNode);
      if (null != textNode)
      {
        var locale = XmlHelpers.SelectSingleNode(textNode, "locale_1033") ?? textNode.FirstChild;
        if (null != locale)
        {
          writer.WriteAttributeString("English", locale.InnerText);
          writer.WriteAttributeString("Localized", locale.InnerText);
        }
      }
    }
  }
}
