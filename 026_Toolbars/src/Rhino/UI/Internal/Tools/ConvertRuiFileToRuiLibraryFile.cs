using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Rhino.Runtime;

namespace Rhino.UI.Internal.Tools
{
  /// <summary>
  /// Splits one RUI file in two. The output file keeps toolbars, menus and the bitmaps no macro
  /// uses, and gets guidOutput. The "_lib" file keeps the macros and their bitmaps, and keeps the
  /// source guid.
  /// </summary>
  internal static class ConvertRuiFileToRuiLibraryFile
  {
    public static void Convert(string sourceFile, string sOutputFile, System.Guid guidOutput)
    {
      if (String.IsNullOrEmpty(sourceFile))
      {
        throw new ArgumentNullException("sourceFile", "You must specify a source file name");
      }

      if (String.IsNullOrEmpty(sOutputFile))
      {
        throw new ArgumentNullException("sOutputFile", "You must specify an output file name");
      }

      if (!File.Exists(sourceFile))
      {
        throw new ArgumentException("Source file not found", "sourceFile");
      }

      if (guidOutput == System.Guid.Empty)
      {
        throw new ArgumentException("Output file Guid is invalid", "guidOutput");
      }

      // sourceDoc is changed in place and is later saved as the library file. Its toolbar and menu
      // sections are removed.
      XmlDocument sourceDoc = new XmlDocument();
      if (sourceDoc == null)
        throw new OutOfMemoryException();
      sourceDoc.Load(sourceFile);

      XmlNode rhinoUIsource = XmlHelpers.SelectSingleNode(sourceDoc, @"RhinoUI");
      if (rhinoUIsource == null)
      {
        throw new ArgumentException("Required RhinoUI tag not found in source file", "sourceFile");
      }

      XmlNode guid = XmlHelpers.GetNamedAttribute(rhinoUIsource, "guid");
      // If the source has no guid, a new one is made and written into the library document.
      // Toolbar and menu items in the output then point to the same guid the library carries.
      Guid libGuid = System.Guid.NewGuid();
      if (guid != null)
        libGuid = new Guid(guid.Value);
      else
      {
        XmlAttribute guidAttr = sourceDoc.CreateAttribute("guid");
        guidAttr.Value = libGuid.ToString();
        rhinoUIsource.Attributes.Append(guidAttr);
      }

      // Build a lookup table of bitmap id's that are mapped to macros
      //
      Dictionary<Guid, Guid> bitmapMacroTableIDs; // key = bitmap id, value = macro id
      bitmapMacroTableIDs = new Dictionary<Guid, Guid>();


      // All of the bitmaps that are referenced by a macro are removed from the bitmap
      // list and are stored in their own bitmap list.  This new list is a compact list that
      // only includes bitmaps that are reference by a macro.
      // 
      // All of the bitmaps that don't have a macro reference are placed in a bitmap list
      // that replaces the old list in the new RUI file.  This new list is also more compact
      // that the orginal because the bitmaps that have moved into the new library are no
      // longer present in this file
      // 
      // An Array of toolbar or menu nodes will be removed from the RUI file and placed in
      // the new RUI library file

      // bitmap lists for the entire document
      XmlBitmap conbinedSmallList = new XmlBitmap(16, 16);
      // The three sizes, 16, 24 and 32 pixels square, are only starting values. Parse may change
      // ItemSize from the file.
      XmlBitmap conbinedNormalList = new XmlBitmap(24, 24);
      XmlBitmap conbinedLargeList = new XmlBitmap(32, 32);

      List<XmlNode> toolbarAndMenuNodes = new List<XmlNode>();

      for (XmlNode nodeRhinoUI = rhinoUIsource.FirstChild; null != nodeRhinoUI; nodeRhinoUI = nodeRhinoUI.NextSibling)
      {
        if (0 == String.Compare(nodeRhinoUI.Name, "macros", StringComparison.InvariantCultureIgnoreCase))
        {
          for (XmlNode nodeToolBar = nodeRhinoUI.FirstChild; null != nodeToolBar; nodeToolBar = nodeToolBar.NextSibling)
          {
            if (0 == String.Compare(nodeToolBar.Name, "macro_item", StringComparison.InvariantCultureIgnoreCase))
            {
              Guid idMacro = XmlHelpers.GetNamedAttributeGuid(nodeToolBar, "guid");
              if (idMacro != System.Guid.Empty)
              {
                Guid idBitmap = XmlHelpers.GetNamedAttributeGuid(nodeToolBar, "bitmap_id");
                if (idBitmap != System.Guid.Empty)
                {
                  // Each bitmap must belong to at most one macro. Dictionary.Add throws if two
                  // macros share a bitmap_id. Macros with no guid or no bitmap are left out.
                  bitmapMacroTableIDs.Add(idBitmap, idMacro);
                }
              }
            }
          }
        }
        else if (0 == String.Compare(nodeRhinoUI.Name, "bitmaps", StringComparison.InvariantCultureIgnoreCase))
        {
          for (XmlNode nodeBitmap = nodeRhinoUI.FirstChild; null != nodeBitmap; nodeBitmap = nodeBitmap.NextSibling)
          {
            if (0 == String.Compare(nodeBitmap.Name, "small_bitmap", StringComparison.InvariantCultureIgnoreCase))
            {
              conbinedSmallList.Parse(nodeBitmap);
            }
            else if (0 == String.Compare(nodeBitmap.Name, "normal_bitmap", StringComparison.InvariantCultureIgnoreCase))
            {
              conbinedNormalList.Parse(nodeBitmap);
            }
            else if (0 == String.Compare(nodeBitmap.Name, "large_bitmap", StringComparison.InvariantCultureIgnoreCase))
            {
              conbinedLargeList.Parse(nodeBitmap);
            }
          }

        }
        else
        {
          // A menu or toolbar that will be moved to the new library file
          toolbarAndMenuNodes.Add(nodeRhinoUI);
        }
      }  // for each root level node

      // The removal waits until the loop is done, because removing a node during the sibling walk
      // would break NextSibling.
      while (toolbarAndMenuNodes.Count > 0)
      {
        rhinoUIsource.RemoveChild(toolbarAndMenuNodes[0]);
        toolbarAndMenuNodes.RemoveAt(0);
      }

      // Create new bitmap lists for the items that will be placed in the new library file

      XmlBitmap libSmallList = new XmlBitmap(conbinedSmallList.ItemSize.Width, conbinedSmallList.ItemSize.Height);
      XmlBitmap libNormalList = new XmlBitmap(conbinedNormalList.ItemSize.Width, conbinedNormalList.ItemSize.Height);
      XmlBitmap libLargeList = new XmlBitmap(conbinedLargeList.ItemSize.Width, conbinedLargeList.ItemSize.Height);

      //
      // First, process the small, normal and large bitmaps that will be put in the new library file
      //

      if (bitmapMacroTableIDs.Count > 0)
      {
        // The count covers macro bitmaps only, and the blank items are added before the real ones
        // are appended.
        libSmallList.AppendBlankItems(bitmapMacroTableIDs.Count);
        libNormalList.AppendBlankItems(bitmapMacroTableIDs.Count);
        libLargeList.AppendBlankItems(bitmapMacroTableIDs.Count);

        //
        // Extract all of the bitmaps that are in the bitmapMacroTableIDs list and place them
        // in a new library bitmap table
        //

        // create a few bitmaps in their native format
        System.Drawing.Bitmap bmpS = new System.Drawing.Bitmap(conbinedSmallList.ItemSize.Width, conbinedSmallList.ItemSize.Height, conbinedSmallList.NewBitmapPixelFormat);
        System.Drawing.Bitmap bmpN = new System.Drawing.Bitmap(conbinedNormalList.ItemSize.Width, conbinedNormalList.ItemSize.Height, conbinedNormalList.NewBitmapPixelFormat);
        System.Drawing.Bitmap bmpL = new System.Drawing.Bitmap(conbinedLargeList.ItemSize.Width, conbinedLargeList.ItemSize.Height, conbinedLargeList.NewBitmapPixelFormat);

        //
        // First, move all of the macro bitmaps to the new library bitmap list
        //
        foreach (Guid idBitmap in bitmapMacroTableIDs.Keys)
        {
          // Each bitmap list must have a bitmap with the same id
          // Move small bitmaps to new list
          if (!conbinedSmallList.ExtractBitmap(idBitmap, ref bmpS))
          {
            throw new ArgumentNullException("bmpS", "Error extracting bitmap from source");
          }
          libSmallList.AddItem(idBitmap, bmpS);

          // Move normal bitmaps to new list
          if (!conbinedNormalList.ExtractBitmap(idBitmap, ref bmpN))
          {
            throw new ArgumentNullException("bmpN", "Error extracting bitmap from source");
          }
          libNormalList.AddItem(idBitmap, bmpN);

          // Move large bitmaps to new list
          if (!conbinedLargeList.ExtractBitmap(idBitmap, ref bmpL))
          {
            throw new ArgumentNullException("bmpL", "Error extracting bitmap from source");
          }
          libLargeList.AddItem(idBitmap, bmpL);
        }

        // Free temp bitmaps
        bmpS.Dispose();
        bmpN.Dispose();
        bmpL.Dispose();
      }
      else // If nothing in the lib file, just add a few blank items
      {
        // An empty list still gets 10 blank items, so the bitmap strip written out is never empty.
        libSmallList.AppendBlankItems(10);
        libNormalList.AppendBlankItems(10);
        libLargeList.AppendBlankItems(10);
      }

      //
      // Next, process the small, normal and large bitmaps that will be put in the new RUI file
      //

      XmlBitmap ruiSmallList = new XmlBitmap(conbinedSmallList.ItemSize.Width, conbinedSmallList.ItemSize.Height);
      XmlBitmap ruiNormalList = new XmlBitmap(conbinedNormalList.ItemSize.Width, conbinedNormalList.ItemSize.Height);
      XmlBitmap ruiLargeList = new XmlBitmap(conbinedLargeList.ItemSize.Width, conbinedLargeList.ItemSize.Height);

      // Counts the remaining bitmaps from the normal list alone. For example, 50 normal ids and 12
      // macro bitmaps leave 38. The small and large lists are assumed to hold the same ids.
      int iBitmapCount = conbinedNormalList.IDCount - bitmapMacroTableIDs.Count;
      if (iBitmapCount > 0)
      {
        ruiSmallList.AppendBlankItems(iBitmapCount);
        ruiNormalList.AppendBlankItems(iBitmapCount);
        ruiLargeList.AppendBlankItems(iBitmapCount);

        //
        // Extract all of the bitmaps that are in the list and place them
        // in the new RUI bitmap table
        //

        // create a few bitmaps in their native format
        System.Drawing.Bitmap bmpS = new System.Drawing.Bitmap(conbinedSmallList.ItemSize.Width, conbinedSmallList.ItemSize.Height, conbinedSmallList.NewBitmapPixelFormat);
        System.Drawing.Bitmap bmpN = new System.Drawing.Bitmap(conbinedNormalList.ItemSize.Width, conbinedNormalList.ItemSize.Height, conbinedNormalList.NewBitmapPixelFormat);
        System.Drawing.Bitmap bmpL = new System.Drawing.Bitmap(conbinedLargeList.ItemSize.Width, conbinedLargeList.ItemSize.Height, conbinedLargeList.NewBitmapPixelFormat);

        //
        // Move all of the bitmaps without a macro to the new RUI bitmap list
        //
        foreach (Guid idBitmap in conbinedNormalList.IdList.Keys)
        {
          if (!bitmapMacroTableIDs.ContainsKey(idBitmap))
          {
            // Each bitmap list must have a bitmap with the same id
            // Move small bitmaps to new list
            if (!conbinedSmallList.ExtractBitmap(idBitmap, ref bmpS))
            {
              throw new ArgumentNullException("bmpS", "Error extracting bitmap from source");
            }
            ruiSmallList.AddItem(idBitmap, bmpS);

            // Move normal bitmaps to new list
            if (!conbinedNormalList.ExtractBitmap(idBitmap, ref bmpN))
            {
              throw new ArgumentNullException("bmpN", "Error extracting bitmap from source");
            }
            ruiNormalList.AddItem(idBitmap, bmpN);

            // Move large bitmaps to new list
            if (!conbinedLargeList.ExtractBitmap(idBitmap, ref bmpL))
            {
              throw new ArgumentNullException("bmpL", "Error extracting bitmap from source");
            }
            ruiLargeList.AddItem(idBitmap, bmpL);
          }
        }

        // Free temp bitmaps
        bmpS.Dispose();
        bmpN.Dispose();
        bmpL.Dispose();
      }
      else // If nothing in the RUI file, just add a few blank items
      {
        ruiSmallList.AppendBlankItems(10);
        ruiNormalList.AppendBlankItems(10);
        ruiLargeList.AppendBlankItems(10);
      }

      //
      // Create the RUI library and write it to the drive
      //

      XmlDocument docNew = new XmlDocument();
      // The output is reloaded from disk, not cloned, because sourceDoc has already lost its
      // toolbar and menu sections.
      docNew.Load(sourceFile);

      XmlNode rhinoUI = XmlHelpers.SelectSingleNode(docNew, @"RhinoUI");
      if (rhinoUI == null)
      {
        throw new ArgumentException("Required RhinoUI tag not found in source file", "RhinoUI");
      }

      // The output takes guidOutput, so it differs from the library file, which keeps the source
      // guid.
      guid = XmlHelpers.GetNamedAttribute(rhinoUI, "guid");
      if (guid != null)
        guid.Value = guidOutput.ToString();
      else if (rhinoUI.Attributes != null)
      {
        XmlAttribute newGUi = docNew.CreateAttribute("guid");
        newGUi.Value = guidOutput.ToString();
        rhinoUI.Attributes.Append(newGUi);
      }

      // Remove any macros, we don't need them in the RUI file
      XmlNode node;
      // Only the first macros section is removed. The library file keeps the macro definitions.
      node = XmlHelpers.SelectSingleNode(rhinoUI, "macros");
      if (node != null)
      {
        rhinoUI.RemoveChild(node);
      }

      // change macro's to macro libs and add lib guids
      string libGu = libGuid.ToString();

      // Process toolbars
      node = XmlHelpers.SelectSingleNode(rhinoUI, @"tool_bars");
      if (node != null)
      {
        for (XmlNode toolbar = node.FirstChild; null != toolbar; toolbar = toolbar.NextSibling)
        {
          if (0 == String.Compare(toolbar.Name, "tool_bar", true))
          {
            for (XmlNode button = toolbar.FirstChild; null != button; button = button.NextSibling)
            {
              if (0 == String.Compare(button.Name, "tool_bar_item", true))
              {
                // Each toolbar button's macro ids now point to the library through its guid.
                // Buttons with no macro id get no library id.
                AddLibGuid(docNew, button, "left_macro_id", "left_macro_lib_id", libGu);
                AddLibGuid(docNew, button, "right_macro_id", "right_macro_lib_id", libGu);
              }
            }
          }
        }
      }

      // Process menus
      node = XmlHelpers.SelectSingleNode(rhinoUI, @"menus");
      if (node != null)
      {
        for (XmlNode menu = node.FirstChild; null != menu; menu = menu.NextSibling)
        {
          if (0 == String.Compare(menu.Name, "menu", true))
          {
            ProcessMenu(docNew, menu, libGu);
          }
        }
      }

      // replace small, normal and large bitmaps in the rui file with the new lists
      node = XmlHelpers.SelectSingleNode(rhinoUI, @"bitmaps");
      // Bitmaps are swapped only where the section already exists. A file without a bitmaps
      // section gets no bitmaps written.
      if (node != null)
      {
        for (XmlNode bitmapNode = node.FirstChild; null != bitmapNode; bitmapNode = bitmapNode.NextSibling)
        {
          if (0 == String.Compare(bitmapNode.Name, "small_bitmap", true))
          {
            ruiSmallList.ReplaceInDocument(docNew, bitmapNode);
          }
          else if (0 == String.Compare(bitmapNode.Name, "normal_bitmap", true))
          {
            ruiNormalList.ReplaceInDocument(docNew, bitmapNode);
          }
          else if (0 == String.Compare(bitmapNode.Name, "large_bitmap", true))
          {
            ruiLargeList.ReplaceInDocument(docNew, bitmapNode);
          }

        }
      }

      // replace small, normal and large bitmaps in the lib file with the new lists
      node = XmlHelpers.SelectSingleNode(rhinoUIsource, @"bitmaps");
      if (node != null)
      {
        for (XmlNode bitmapNode = node.FirstChild; null != bitmapNode; bitmapNode = bitmapNode.NextSibling)
        {
          if (0 == String.Compare(bitmapNode.Name, "small_bitmap", true))
          {
            libSmallList.ReplaceInDocument(sourceDoc, bitmapNode);
          }
          else if (0 == String.Compare(bitmapNode.Name, "normal_bitmap", true))
          {
            libNormalList.ReplaceInDocument(sourceDoc, bitmapNode);
          }
          else if (0 == String.Compare(bitmapNode.Name, "large_bitmap", true))
          {
            libLargeList.ReplaceInDocument(sourceDoc, bitmapNode);
          }

        }
      }

      docNew.Save(sOutputFile);
      // The library path is the output path with "_lib" added, so "a.rui" gives "a.rui_lib". Both
      // files are overwritten.
      sourceDoc.Save(sOutputFile + "_lib");
    }

    /// <summary>
    /// Recurses into nested menus so items at every depth get the library guid.
    /// </summary>
    static void ProcessMenu(XmlDocument doc, XmlNode nodeMenu, string sGuid)
    {
      for (XmlNode menuItem = nodeMenu.FirstChild; null != menuItem; menuItem = menuItem.NextSibling)
      {
        if (0 == String.Compare(menuItem.Name, "menu_item", true))
        {
          AddLibGuid(doc, menuItem, "macro_id", "macro_lib_id", sGuid);
        }
        else if (0 == String.Compare(menuItem.Name, "menu", true))
        {
          ProcessMenu(doc, menuItem, sGuid);
        }
      }
    }

    /// <summary>
    /// Sets the library id element beside a non-empty macro id, creating it if missing. An existing
    /// value is overwritten, so running this again leaves one element.
    /// </summary>
    static void AddLibGuid(XmlDocument doc, XmlNode node, string sMacro, string sMacroLib, string sGuid)
    {
      XmlNode guid = XmlHelpers.SelectSingleNode(node, sMacro);
      if (guid != null && !string.IsNullOrEmpty(guid.InnerText))
      {
        XmlNode lib = XmlHelpers.SelectSingleNode(node, sMacroLib);
        if (lib == null)
        {
          lib = doc.CreateElement(sMacroLib);
          lib.InnerText = sGuid;
          node.AppendChild(lib);
        }
        else
        {
          lib.InnerText = sGuid;
        }
      }
    }
  }
}
