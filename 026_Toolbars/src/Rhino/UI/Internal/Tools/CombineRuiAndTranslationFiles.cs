/*
 * Merges translated strings from one or more localization XML files into a RUI XML document, then
 * saves the result to a new path. Combine validates its arguments, loads the source and reads its
 * RhinoUI guid. For each language file it checks that the file's guid matches, then sends each
 * recognized section to CombineMenu or CombineCollectionItem. Both methods locate the target node
 * by guid and call InsertLocaleText, which finds or creates a text element with a locale_<language
 * id> child and sets its text. Every change builds up in the single loaded source document, which
 * is saved only once at the end, so an exception anywhere leaves the destination unwritten.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;
using Rhino.Runtime;

namespace Rhino.UI.Internal.Tools
{
  internal static class CombineRuiAndTranslationFiles
  {
    /// <summary>
    /// Take a RUI xml file and combine it with a translation file to produce a new RUI file
    /// with localized strings.  The translated stings are placed inside of locale_xx
    /// tags
    /// </summary>
    /// <param name="source">Path to a version 1.0 RUI xml file</param>
    /// <param name="kvpLanguageFiles">A list of locale xml filenames paired with the
    /// language id value along with the languge ID</param>
    /// <param name="sDestination">Path and filename of new output file.  If this file
    /// already exists, it is overwritten</param>
    public static void Combine(string source, List<KeyValuePair<string, int>> kvpLanguageFiles, string sDestination)
    {
      // Argument checks run before the file-existence check, so a null or empty path raises
      // ArgumentNullException rather than a not-found error.
      if (String.IsNullOrEmpty(source))
      {
        throw new ArgumentNullException("source", "You must specify a source file name");
      }

      if (kvpLanguageFiles == null || kvpLanguageFiles.Count < 1)
      {
        throw new ArgumentNullException("kvpLanguageFiles", "You must specify one or more language files");
      }

      if (String.IsNullOrEmpty(sDestination))
      {
        throw new ArgumentNullException("sDestination", "You must specify an output file name");
      }

      if (!File.Exists(source))
      {
        throw new ArgumentException("Source file not found", "source");
      }

      XmlDocument docInput = new XmlDocument();
      if (docInput == null)
        throw new OutOfMemoryException();
      // This one in-memory document receives every language's edits and is the only thing written
      // to disk.
      docInput.Load(source);

      XmlNode nodeRhinoUI = XmlHelpers.SelectSingleNode(docInput, "RhinoUI");
      if (nodeRhinoUI == null)
      {
        throw new ArgumentException("Required RhinoUI tag not found in source file", "source");
      }

      // This guid links the RUI file to its translations; a locale file whose guid differs is
      // rejected below.
      System.Guid guid = XmlHelpers.GetNamedAttributeGuid(nodeRhinoUI, "guid");
      if (System.Guid.Empty == guid)
      {
        throw new ArgumentException("Source file Guid is missing or empty", "source");
      }

      // For each language file, open it up and find all of the translated strings that
      // it contains
      foreach (KeyValuePair<string, int> file in kvpLanguageFiles)
      {

        // file.Key is the locale file path and file.Value is the language id, which becomes the
        // tag suffix; for example, 1036 produces locale_1036 tags.
        XmlDocument docLocales = new XmlDocument();
        docLocales.Load(file.Key);

        XmlNode nodeLocale = XmlHelpers.SelectSingleNode(docLocales, @"MIROZO_LOCALIZATION");
        if (nodeLocale == null)
        {
          throw new ArgumentException("RhinoUI", "Required MIROZO_LOCALIZATION tag not found in file: " + file.Key);
        }

        System.Guid locGuid = XmlHelpers.GetNamedAttributeGuid(nodeLocale, "guid");
        // One mismatched file aborts the whole run, even after earlier files have already been
        // merged in memory.
        if (locGuid != guid)
        {
          throw new ArgumentException("RhinoUI", "Guid in locale file does not match guid in source file.  Locale file name: " + file.Key);
        }

        // Append the translated strings to the correct items
        for (XmlNode nodeToolBar = nodeLocale.FirstChild; null != nodeToolBar; nodeToolBar = nodeToolBar.NextSibling)
        {
          // Section names are matched ignoring case, and any other top-level section in the locale
          // file is skipped.
          if (0 == String.Compare(nodeToolBar.Name, "menus", StringComparison.InvariantCultureIgnoreCase))
          {
            XmlNode nodeMenus = XmlHelpers.SelectSingleNode(nodeRhinoUI, "menus");
            if (nodeMenus == null)
            {
              throw new ArgumentException("Menus section missing from source file", "source");
            }

            for (XmlNode nodeMenu = nodeToolBar.FirstChild; null != nodeMenu; nodeMenu = nodeMenu.NextSibling)
            {
              // Only top-level menu entries are sent from here; nested menus are handled by
              // CombineMenu's own recursion.
              if (0 == String.Compare(nodeMenu.Name, @"menu", StringComparison.InvariantCultureIgnoreCase))
              {
                CombineMenu(nodeMenus, nodeMenu, file.Key, file.Value.ToString());
              }
            }
          }
          else if (0 == String.Compare(nodeToolBar.Name, @"tool_bar_groups", StringComparison.InvariantCultureIgnoreCase))
          {
            // Toolbar groups and toolbars translate only their "text" element, which is why no
            // extra text names are passed.
            CombineCollectionItem(nodeRhinoUI, nodeToolBar, "tool_bar_group", null, file.Key, file.Value.ToString());
          }
          else if (0 == String.Compare(nodeToolBar.Name, @"tool_bars", StringComparison.InvariantCultureIgnoreCase))
          {
            CombineCollectionItem(nodeRhinoUI, nodeToolBar, "tool_bar", null, file.Key, file.Value.ToString());
          }
          else if (0 == String.Compare(nodeToolBar.Name, @"macros", StringComparison.InvariantCultureIgnoreCase))
          {
            // Macros carry four extra strings, and each one present on the locale item is written
            // under the element of the same name on the matching source macro.
            string[] sTextNames = { "tooltip", "help_text", "button_text", "menu_text" };
            CombineCollectionItem(nodeRhinoUI, nodeToolBar, "macro_item", sTextNames, file.Key, file.Value.ToString());
          }
        }
      }

      // An existing destination file is overwritten.
      docInput.Save(sDestination);
    }

    /// <summary>
    /// An error is raised only when English is non-empty and Localized is empty; an item where both
    /// are empty passes through unchanged.
    /// </summary>
    private static void GetEnglishAndLocaleString(XmlNode node, string sLocaleFile, out string sEnglish, out string sLocalized)
    {
      sEnglish = XmlHelpers.GetNamedAttributeString(node, "English");
      sLocalized = XmlHelpers.GetNamedAttributeString(node, "Localized");

      if (!string.IsNullOrEmpty(sEnglish) && string.IsNullOrEmpty(sLocalized))
      {
        throw new ArgumentException("Localized", @"Localized string can't be empty: Localize file:"
          + sLocaleFile
          + @" Item: " + sEnglish);
      }
    }

    /// <summary>
    /// The source section is looked up by the locale section's own name, for example tool_bars, and
    /// items are matched on the locale "id" against the source "guid".
    /// </summary>
    private static void CombineCollectionItem(XmlNode nodeRhino, XmlNode nodeColl, string sNodeCollItem, string[] sTextStrings, string sLocaleFile, string sLocale)
    {
      XmlNode coll = XmlHelpers.SelectSingleNode(nodeRhino, nodeColl.Name);
      if (coll == null)
      {
        throw new ArgumentException(nodeColl.Name, nodeColl.Name + " section missing from source file");
      }

      for (var collItem = nodeColl.FirstChild; null != collItem; collItem = collItem.NextSibling)
      {
        // Passing true makes the item-name comparison ignore case.
        if (0 == String.Compare(collItem.Name, sNodeCollItem, true))
        {
          string sEnglish, sLocalized;
          GetEnglishAndLocaleString(collItem, sLocaleFile, out sEnglish, out sLocalized);

          string sID = XmlHelpers.GetNamedAttributeString(collItem, "id");
          if (string.IsNullOrEmpty(sID))
          {
            throw new ArgumentException("ID", @"Localized string ID can't be empty: Localize file:"
              + sLocaleFile
              + @" Item: " + sEnglish);
          }

          // An id with no matching source item is silently skipped rather than reported.
          XmlNode nodeFound = FindNodeWithID(coll, sID);
          if (nodeFound != null)
          {
            InsertLocaleText(nodeFound, "text", sEnglish, sLocalized, sLocale);
            if (sTextStrings != null)
            {
              foreach (var sTextString in sTextStrings)
              {
                // Extra text elements missing from the locale item are skipped, so a macro can be
                // translated for only some of its strings.
                XmlNode node = XmlHelpers.SelectSingleNode(collItem, sTextString);
                if (node != null)
                {
                  string sTextEnglish = XmlHelpers.GetNamedAttributeString(node, "English");
                  string sTextLocalized = XmlHelpers.GetNamedAttributeString(node, "Localized");
                  if (!string.IsNullOrEmpty(sTextEnglish) && string.IsNullOrEmpty(sTextLocalized))
                  {
                    throw new ArgumentException("Localized", @"Localized string can't be empty: Localize file:"
                         + sLocaleFile
                         + @"TextItem:" + sTextString
                         + @" Item: " + sEnglish);
                  }
                  InsertLocaleText(nodeFound, sTextString, sTextEnglish, sTextLocalized, sLocale);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Translates one menu, then recurses into its nested menu children with the same language.
    /// </summary>
    private static void CombineMenu(XmlNode nodeMenus, XmlNode nodeMenu, string sLocaleFile, string sLocale)
    {
      string sEnglish, sLocalized;
      GetEnglishAndLocaleString(nodeMenu, sLocaleFile, out sEnglish, out sLocalized);

      if (!string.IsNullOrEmpty(sEnglish) && string.IsNullOrEmpty(sLocalized))
      {
        throw new ArgumentException("Localized", @"Localized string can't be empty: Localize file:" 
          + sLocaleFile 
          + @" Item: " + sEnglish);
      }

      string sID = XmlHelpers.GetNamedAttributeString(nodeMenu, "id");
      if (string.IsNullOrEmpty(sID))
      {
        throw new ArgumentException("ID", @"Localized string ID can't be empty: Localize file:"
            + sLocaleFile
            + @" Item: " + sEnglish);
      }

      // The target is searched for across the whole menus tree rather than only under the parent;
      // if no guid matches, InsertLocaleText receives null and does nothing.
      InsertLocaleText(MenuNodeFromGuid(nodeMenus, sID), "text", sEnglish, sLocalized, sLocale);

      for (XmlNode subMenuNode = nodeMenu.FirstChild; null != subMenuNode; subMenuNode = subMenuNode.NextSibling)
      {
        if (0 == String.Compare(subMenuNode.Name, "menu", true))
        {
          CombineMenu(nodeMenus, subMenuNode, sLocaleFile, sLocale);
        }
      }
    }

    /// <summary>
    /// Ensures a structure such as
    /// &lt;tooltip&gt;&lt;locale_1031&gt;text&lt;/locale_1031&gt;&lt;/tooltip&gt; exists under
    /// nodeFound. If the locale element already exists, its text is replaced, so merging the same
    /// language twice keeps the later value.
    /// </summary>
    private static void InsertLocaleText(XmlNode nodeFound, string sTextKey, string sEnglish, string sLocalized, string sLocale)
    {
      if (nodeFound != null)
      {
        XmlNode textNode = XmlHelpers.SelectSingleNode(nodeFound, sTextKey);

        if (textNode == null)
        {
          Debug.Assert(nodeFound.OwnerDocument != null);
          if (nodeFound.OwnerDocument != null)
          {
            // A new element is appended after the node's existing children.
            XmlNode createdTextNode = nodeFound.OwnerDocument.CreateElement(sTextKey);
            textNode = nodeFound.AppendChild(createdTextNode);
          }
        }

        // This branch is reached only when the node has no owner document, so no element could be
        // created.
        if (textNode == null)
        {
          Debug.Assert((null != textNode));
          throw new ArgumentException(sTextKey, @"Unable to create <" + sTextKey + "> tag in output file for menu::" + sEnglish);
        }

        string strLocale = @"locale_" + sLocale;
        XmlNode localeNode = XmlHelpers.SelectSingleNode(textNode, strLocale);

        if (localeNode == null)
        {
          Debug.Assert(nodeFound.OwnerDocument != null);

          if (nodeFound.OwnerDocument != null)
          {
            XmlNode createdLocaleNode = nodeFound.OwnerDocument.CreateElement(strLocale);
            localeNode = textNode.AppendChild(createdLocaleNode);
          }
        }

        if (localeNode == null)
        {
          Debug.Assert((null != localeNode));
          throw new ArgumentException("locale", @"Unable to create <" + strLocale + "> tag in output file for menu::" + sEnglish);
        }
        // Setting InnerText replaces any content already inside the locale element.
        localeNode.InnerText = sLocalized;
      }
    }

    /// <summary>
    /// Checks only direct children and returns the first whose guid attribute equals sID as text,
    /// ignoring case. A guid written in a different format, such as with braces, will not match.
    /// </summary>
    private static XmlNode FindNodeWithID(XmlNode nodes, string sID)
    {
      for (XmlNode nodeNext = nodes.FirstChild; nodeNext != null; nodeNext = nodeNext.NextSibling)
      {
        if (String.Compare(XmlHelpers.GetNamedAttributeString(nodeNext, "guid"), sID, true) == 0)
        {
          return nodeNext;
        }
      }
      return null;
    }

    /// <summary>
    /// Searches depth-first in pre-order: each node is tested before its descendants, and its
    /// descendants before its next sibling. The first match wins, and every child element is
    /// searched, not only menu elements.
    /// </summary>
    private static XmlNode MenuNodeFromGuid(XmlNode nodeMenus, string sGuid)
    {
      for (XmlNode nodeMenu = nodeMenus.FirstChild; null != nodeMenu; nodeMenu = nodeMenu.NextSibling)
      {
        if (String.Compare(XmlHelpers.GetNamedAttributeString(nodeMenu, "guid"), sGuid, true) == 0)
        {
          return nodeMenu;
        }

        XmlNode foundMenu = MenuNodeFromGuid(nodeMenu, sGuid);
        if (foundMenu != null)
        {
          return foundMenu;
        }
      }

      return null;
    }

  }
}
