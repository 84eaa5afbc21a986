/*
 * Converts toolbar collections, read through native toolbar-manager calls, into RuiFile objects.
 * The public Convert (one file by name) and ConvertAll (every loaded collection) both pass through
 * the private Convert(IntPtr, ...). That method wraps every toolbar in a ToolBarInfo, sorts the
 * list by upper-case name so link buttons can find their target, and then turns each toolbar into
 * a ToolBar and ToolBarGroup. AddButton and AddMacro turn each of its buttons into a ToolBarItem
 * and Macro entries. Native strings come back through StringHolder buffers, and button images come
 * back through FromDib, which frees the native dib once it is converted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.Internal;
using Rhino.UI.Forms;
using RhinoWindows.Controls;
using Toolbars.InteropWrappers;

namespace Toolbars
{
  static class ConvertToolBarsToRuiFile
  {
    /// <summary>
    /// Returns null for an empty name, a missing file or a failed conversion. If the manager has
    /// not loaded the collection yet, it is read here only for the conversion and closed again
    /// afterwards.
    /// </summary>
    public static RuiFile Convert(string tbFileName, Boolean printErrors, Boolean tabForEachLinkedButton, Boolean createControlBars)
    {
      if (string.IsNullOrEmpty(tbFileName))
        return null;

      // Verify named tbFile works with C++ code that uses an unmanaged file handle
      try
      {
        // The catch below handles a FormatException raised while formatting the localized "does
        // not exist" message. It reports the exception and returns null.
        if (!File.Exists(tbFileName))
        {
          if (printErrors)
            RhinoApp.Write(Localization.LocalizeString("File \"{0}\" does not exist.\n", 57), tbFileName);
          return null;
        }
      }
      catch (FormatException fmtEx)
      {
        HostUtils.ExceptionReport(fmtEx);
        RhinoApp.WriteLine("String format exception: " + fmtEx.Message);
        RhinoApp.WriteLine(Localization.LocalizeString("File not found, unable to convert", 116));
        return null;
      }

      RuiFile rui = null;
      // A negative index means the manager does not hold this collection yet, so it has to be read
      // from disk first.
      int collectionIndex = UnsafeNativeMethods.CRhinoUiToolBarManager_CollectionIndex(tbFileName, false);
      try
      {
        // The || short-circuits, so an already loaded collection is not read a second time.
        if ((collectionIndex >= 0) || (RuiUtilities.ReadToolbarFile(tbFileName, false, false, false)))
          rui = Convert(UnsafeNativeMethods.CRhinoUiToolBarManager_Collection(tbFileName, false), tabForEachLinkedButton, createControlBars);
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
        RhinoApp.WriteLine("ConvertToolBarsToRuiFile exception caught: " + ex.Message);
        if(rui != null)
          rui.Dispose();
        rui = null;
      }
      // Closes the collection only when this method loaded it, whether or not the conversion
      // succeeded. Collections the manager already held stay open.
      if (collectionIndex < 0)
        UnsafeNativeMethods.CRhinoUiToolBarManager_CloseCollection(tbFileName);
      return rui;
    }

    /// <summary>
    /// Returns null when no collection is loaded. Each collection is converted with
    /// createControlBars false, so dock bars are created in one batch afterwards and the Rhino
    /// layout is recalculated only once. Collections whose conversion returns null are left out of
    /// the result.
    /// </summary>
    public static RuiFile[] ConvertAll(Boolean tabForEachLinkedButton, Boolean createControlBars)
    {
      if (UnsafeNativeMethods.CRhinoUiToolBarManager_CollectionCount() < 1)
        return null;

      List<RuiFile> returnlist = new List<RuiFile>(UnsafeNativeMethods.CRhinoUiToolBarManager_CollectionCount());

      int count = UnsafeNativeMethods.CRhinoUiToolBarManager_CollectionCount();
      for (int i = 0; i < count; i++)
      {
        RuiFile rui = Convert(UnsafeNativeMethods.CRhinoUiToolBarManager_CollectionFromIndex(i), tabForEachLinkedButton, false);
        if(rui != null)
          returnlist.Add(rui);
      }

      if (returnlist.Count > 0)
      {
        foreach (RuiFile file in returnlist)
          foreach (ToolBarGroup item in file.ToolBarGroups)
            item.CreateDockBar();
        // The overall layout is recalculated after every dock bar exists and before each visible
        // group control recomputes its own layout.
        DockBar.RecalcRhinoLayout();
        foreach (RuiFile file in returnlist)
          foreach (ToolBarGroup item in file.ToolBarGroups)
            if (item.Visible && item.DockBar != null && item.DockBar.GroupControl != null)
              item.DockBar.GroupControl.RecalcLayout(true, false);
      }

      RuiFile[] rc = returnlist.ToArray();
      returnlist.Clear();
      return rc;
    }

    /// <summary>
    /// Returns the collection's file name, or an empty string when the native call fails.
    /// </summary>
    static string CollectionFileName(IntPtr collection)
    {
      string sFile = string.Empty;
      using (StringHolder str = new StringHolder())
      {
        IntPtr ptrFile = str.NonConstPointer();
        if (UnsafeNativeMethods.CRhinoUiToolBarCollection_FileName(collection, ptrFile))
          sFile = str.ToString();
      }
      return sFile;
    }

    /// <summary>
    /// Builds the output name from the roaming-profile toolbar folder, the source file's base name
    /// and "_tb.rui". For example, "Default.tb" becomes the folder path followed by
    /// "Default_tb.rui". If the file collection already holds a file with that name, that file is
    /// returned and nothing is converted again.
    /// </summary>
    static RuiFile Convert(IntPtr collection, Boolean tabForEachLinkedButton, Boolean bCreateControlBars)
    {
      if (collection == IntPtr.Zero)
        return null;

      string roamingProfileFolder;
      Rhino.UI.Controls.Internal.Utilities.RhinoRoamingProfileToolBarFolder(out roamingProfileFolder);

      string fileName = CollectionFileName(collection);
      string newName = roamingProfileFolder + Path.GetFileNameWithoutExtension(fileName) + "_tb.rui";

      RuiFile existingFile = RuiEnvironment.FileCollection.File(newName);
      if (null != existingFile)
        return existingFile;

      RuiFile file = new RuiFile(false);
      ToolBarInfoList infolist = new ToolBarInfoList();
      file.FileName = newName;

      // Figure out what the toolbar should be named in the source converted file
      int count = UnsafeNativeMethods.CRhinoUiToolBarCollection_ToolBarCount(collection);
      for (int i = 0; i < count; i++)
      {
        IntPtr toolbar = UnsafeNativeMethods.CRhinoUiToolBarCollection_ToolBar(collection, i);
        if (toolbar == IntPtr.Zero)
          continue;
        infolist.Add(toolbar, RuiSettings.LanguageIdentifier);
      }

      // Sorts by ordinal comparison of the upper-case keys. FromName depends on this order,
      // because it expects keys with the same first character to sit next to each other.
      infolist.m_InfoList.Sort(Compare);

      foreach (ToolBarInfo info in infolist.m_InfoList)
      {
        ToolBarGroupItem group = new ToolBarGroupItem();
        group.CreateID();
        group.Text.CopyFrom(info.m_NewToolBar.Text);
        group.ToolBarID = info.m_NewToolBar.ID;
        // A toolbar without its own bitmap takes the image of its first button that yields a dib.
        // The loop stops as soon as one is found.
        if (info.m_NewToolBar.BitmapId == Guid.Empty)
        {
          IntPtr firstBitmap = IntPtr.Zero;
          int nToolBarButtons = UnsafeNativeMethods.CRhinoUiToolBar_ButtonCount(info.m_ToolBar);
          for (int i = 0; firstBitmap == IntPtr.Zero && i < nToolBarButtons; i++)
          {
            IntPtr toolbarButton = UnsafeNativeMethods.CRhinoUiToolBar_Button(info.m_ToolBar, i);
            if (toolbarButton != IntPtr.Zero)
              firstBitmap = UnsafeNativeMethods.CRhinoUiToolBarButton_ExtractRhinoDib(toolbarButton);
          }

          if (firstBitmap != IntPtr.Zero)
          {
            using (Bitmap bitmap = FromDib(firstBitmap))
            {
              info.m_NewToolBar.BitmapId = file.Bitmaps.AddItem(bitmap);
            }
          }
        }

        // The toolbar's own group item is added before its buttons are processed. It therefore
        // sits at index 0, ahead of any tabs for linked toolbars that AddButton appends.
        info.m_ToolBarGroup.AddItem(group);

        // Copy all the buttons in the toolbar into the file
        int nButtons = UnsafeNativeMethods.CRhinoUiToolBar_ButtonCount(info.m_ToolBar);
        for (int i = 0; i < nButtons; i++)
        {
          IntPtr button = UnsafeNativeMethods.CRhinoUiToolBar_Button(info.m_ToolBar, i);
          if (button == IntPtr.Zero)
            continue;
          AddButton(infolist, file, info, button, tabForEachLinkedButton);
        }

        file.ToolBars.AddItem(info.m_NewToolBar);
        ToolBarGroupItem active = null;
        // The body is empty and the work happens in the loop header. On the first pass active is
        // null, so it is set to item 0 and the loop ends. This makes the first item, the toolbar
        // itself, the active one. An empty group leaves active null.
        for (int i = 0; (active == null) && (i != info.m_ToolBarGroup.Count); active = info.m_ToolBarGroup[i], i++)
        {
        }
        if (active != null)
        {
          info.m_ToolBarGroup.ActiveGroupItem = active.ID;
        }
        file.ToolBarGroups.AddItem(info.m_ToolBarGroup);
      }

      // Only the single-file path asks for dock bars here. ConvertAll creates them itself once all
      // files are built.
      if (bCreateControlBars)
      {
        foreach (ToolBarGroup grp in file.ToolBarGroups)
          grp.CreateDockBar();
      }

      return file;
    }

    /// <summary>
    /// Null entries sort first, and everything else sorts by ordinal key comparison. This keeps the
    /// order consistent with the character-by-character checks in FromName.
    /// </summary>
    static int Compare(ToolBarInfo x, ToolBarInfo y)
    {
      if (x == null && y == null)
        return 0;
      if (x == null)
        return -1;
      if (y == null)
        return 1;
      return string.CompareOrdinal(x.m_Key, y.m_Key);
    }

    /// <summary>
    /// Holds the ToolBarInfo of every toolbar in one collection. It is filled in one pass and
    /// sorted before any lookup by name.
    /// </summary>
    class ToolBarInfoList
    {
      public readonly List<ToolBarInfo> m_InfoList = new List<ToolBarInfo>();

      public void Add(IntPtr toolBar, int iLocale)
      {
        ToolBarInfo info = new ToolBarInfo(toolBar, iLocale);
        m_InfoList.Add(info);
      }

      /// <summary>
      /// Search for the requested name in the list of already exported toolbars
      /// </summary>
      /// <param name="sName">Name of the toolbar to find</param>
      /// <returns>info about named toolbar; null fo not found</returns>
      public ToolBarInfo FromName(string sName)
      {
        // An empty or null name returns null. Otherwise the name is upper-cased to match the keys.
        if (string.IsNullOrEmpty(sName))
          return null;

        string sUpper = sName.ToUpper();

        // The list is sorted, use that sorted list to find the entry
        char ch = sUpper[0];
        // Skips ahead to the first key that starts with the same character, then walks only that
        // run of keys. It stops at the first key that begins with a different character. For
        // example, with keys CURVE, CURVETOOLS and MAIN, looking up "curvetools" enters the run at
        // CURVE and matches CURVETOOLS.
        for (int i = 0; i < m_InfoList.Count; i++)
        {
          if (ch == m_InfoList[i].m_Key[0])
          {
            for (; i < m_InfoList.Count; i++)
            {
              ToolBarInfo info = m_InfoList[i];
              if (ch != info.m_Key[0])
                return null;
              if (sUpper.Equals(info.m_Key))
                return info;
            }
            return null;
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Pairs a native toolbar pointer with the new ToolBar and ToolBarGroup built from it. The key
    /// is the upper-case toolbar name used for sorting and link lookup.
    /// </summary>
    class ToolBarInfo
    {
      public readonly string m_Key;
      public readonly IntPtr m_ToolBar = IntPtr.Zero;
      public readonly ToolBar m_NewToolBar = new ToolBar();
      public readonly ToolBarGroup m_ToolBarGroup = new ToolBarGroup();

      /// <summary>
      /// The group gets the toolbar's localized text. Its placement and floating position are read
      /// from the native bar, and HideSingleTab is set on it.
      /// </summary>
      public ToolBarInfo(IntPtr toolBar, int iLocale)
      {
        m_ToolBar = toolBar;
        m_NewToolBar.CreateID();
        string sName = ToolBarName(toolBar);
        if (m_NewToolBar.Text != null)
          m_NewToolBar.Text.SetLocaleText(iLocale, sName);
        m_ToolBarGroup.CreateID();
        m_ToolBarGroup.Text.CopyFrom(m_NewToolBar.Text);
        m_Key = sName.ToUpper();
        ToolBarGroupPlacement p = m_ToolBarGroup.Placement;
        p.GetBarInfo(toolBar);
        m_ToolBarGroup.m_point_floating = p.MruFloatPos;
        m_ToolBarGroup.HideSingleTab = true;
      }

      /// <summary>
      /// Returns the native toolbar name, or an empty string when the native call fails.
      /// </summary>
      string ToolBarName(IntPtr toolBar)
      {
        string sName = string.Empty;
        using (StringHolder str = new StringHolder())
        {
          IntPtr ptrName = str.NonConstPointer();
          if (UnsafeNativeMethods.CRhinoUiToolBar_Name(toolBar, ptrName))
            sName = str.ToString();
        }
        return sName;
      }
    }

    /// <summary>
    /// This helper and the three that follow share one pattern: they fill a StringHolder through a
    /// native call and return an empty string if the call reports failure.
    /// </summary>
    static string ButtonText(IntPtr button)
    {
      string sName = string.Empty;
      using (StringHolder str = new StringHolder())
      {
        IntPtr ptrName = str.NonConstPointer();
        if (UnsafeNativeMethods.CRhinoUiToolBarButton_ButtonText(button, ptrName))
          sName = str.ToString();
      }
      return sName;
    }

    /// <summary>
    /// The left flag selects the tooltip for the left click (true) or the right click (false).
    /// ButtonMacro uses the flag the same way.
    /// </summary>
    static string ButtonToolTip(IntPtr button, bool left)
    {
      string sName = string.Empty;
      using (StringHolder str = new StringHolder())
      {
        IntPtr ptrName = str.NonConstPointer();
        if (UnsafeNativeMethods.CRhinoUiToolBarButton_Tooltip(button, left, ptrName))
          sName = str.ToString();
      }
      return sName;
    }

    static string ButtonMacro(IntPtr button, bool left)
    {
      string sName = string.Empty;
      using (StringHolder str = new StringHolder())
      {
        IntPtr ptrName = str.NonConstPointer();
        if (UnsafeNativeMethods.CRhinoUiToolBarButton_Macro(button, left, ptrName))
          sName = str.ToString();
      }
      return sName;
    }

    static string ButtonLink(IntPtr button)
    {
      string sName = string.Empty;
      using (StringHolder str = new StringHolder())
      {
        IntPtr ptrName = str.NonConstPointer();
        if (UnsafeNativeMethods.CRhinoUiToolBarButton_Link(button, ptrName))
          sName = str.ToString();
      }
      return sName;
    }

    /// <summary>
    /// Converts one native button into a ToolBarItem. Any macros the button needs are added to the
    /// file, and the item is appended to the toolbar held in info.
    /// </summary>
    static void AddButton(ToolBarInfoList convertList, RuiFile file, ToolBarInfo info, IntPtr btn, Boolean tabForEachLinkedButton)
    {
      ToolBarItem tbitem = new ToolBarItem();
      tbitem.CreateID();

      // 1. Text  -or- Tooltip
      string s = ButtonText(btn);
      // The item text falls back in order: button text, left tooltip, right tooltip, then a
      // generated name. The generated name uses the number of items already on the toolbar as two
      // digits, so the fourth item would be "ToolBarItem 03".
      if (string.IsNullOrEmpty(s))
        s = ButtonToolTip(btn, true);
      if (string.IsNullOrEmpty(s))
        s = ButtonToolTip(btn, false);
      if (string.IsNullOrEmpty(s))
        s = string.Format("ToolBarItem {0:d2}", info.m_NewToolBar.Count);
      tbitem.Text.SetLocaleText(RuiSettings.LanguageIdentifier, s);

      // 2. Button Style
      UnsafeNativeMethods.ToolBarButtonStyleConsts style = UnsafeNativeMethods.CRhinoUiToolBarButton_ButtonStyle(btn);
      switch (style)
      {
        case UnsafeNativeMethods.ToolBarButtonStyleConsts.ComboBoxButton:
          tbitem.ButtonType = ToolbarItemButtonType.ComboBox;
          break;
        case UnsafeNativeMethods.ToolBarButtonStyleConsts.Spacer:
          tbitem.ButtonType = ToolbarItemButtonType.Separator;
          break;
        case UnsafeNativeMethods.ToolBarButtonStyleConsts.StickyButton:
          tbitem.ButtonType = ToolbarItemButtonType.Sticky;
          break;
        default:
          tbitem.ButtonType = ToolbarItemButtonType.Bitmap;
          break;
      }
      // A plain bitmap button with no link, no macro on either click and no tooltip on either
      // click carries no action, so it becomes a separator.
      if (tbitem.ButtonType == ToolbarItemButtonType.Bitmap)
      {
        if (UnsafeNativeMethods.CRhinoUiToolBarButton_LinkStyle(btn) == UnsafeNativeMethods.ToolBarButtonLinkStyleConsts.NotLinked
          && string.IsNullOrEmpty(ButtonMacro(btn, true))
          && string.IsNullOrEmpty(ButtonMacro(btn, false))
          && string.IsNullOrEmpty(ButtonToolTip(btn, true))
          && string.IsNullOrEmpty(ButtonToolTip(btn, false)))
        {
          tbitem.ButtonType = ToolbarItemButtonType.Separator;
        }
      }

      // 3. Display Mode  -or- Alignment
      switch (UnsafeNativeMethods.CRhinoUiToolBarButton_ButtonDisplayMode(btn))
      {
        case UnsafeNativeMethods.ToolBarButtonDisplayModeConsts.TextOnly:
          tbitem.DisplayStyle = RuiSettings.ItemDisplayStyle.Text;
          break;
        case UnsafeNativeMethods.ToolBarButtonDisplayModeConsts.ControlAndText:
          tbitem.DisplayStyle = RuiSettings.ItemDisplayStyle.BitmapAndText;
          break;
        default:
          tbitem.DisplayStyle = RuiSettings.ItemDisplayStyle.Bitmap;
          break;
      }
      // Whenever the switch picks a style other than None, the item keeps its own display style
      // instead of inheriting the parent's.
      if (tbitem.DisplayStyle != RuiSettings.ItemDisplayStyle.None)
        tbitem.DisplayStyleFromParent = false;

      // 4. Link Style
      switch (UnsafeNativeMethods.CRhinoUiToolBarButton_LinkStyle(btn))
      {
        case UnsafeNativeMethods.ToolBarButtonLinkStyleConsts.NormalLink: tbitem.LinkStyle = ToolbarItemLinkStyle.Normal; break;
        case UnsafeNativeMethods.ToolBarButtonLinkStyleConsts.FloatToTopLink: tbitem.LinkStyle = ToolbarItemLinkStyle.FloatToTop; break;
        default: tbitem.LinkStyle = ToolbarItemLinkStyle.Unlinked; break;
      }

      // The link target is found by name in the sorted list. If no toolbar in this collection has
      // that name, the button is downgraded to unlinked.
      if(tbitem.LinkStyle != ToolbarItemLinkStyle.Unlinked)
      {
        ToolBarInfo linkInfo = convertList.FromName(ButtonLink(btn));
        if (null == linkInfo)
          tbitem.LinkStyle = ToolbarItemLinkStyle.Unlinked;
        else
        {
          tbitem.LinkedToolBarId = linkInfo.m_NewToolBar.ID;
          // Each linked button adds its own tab to this toolbar's group, with no check for
          // duplicates. Two buttons linking to the same toolbar therefore add two tabs.
          if(tabForEachLinkedButton)
          {
            ToolBarGroupItem linkItem = new ToolBarGroupItem();
            linkItem.CreateID();
            linkItem.Text.CopyFrom(linkInfo.m_NewToolBar.Text);
            linkItem.ToolBarID = linkInfo.m_NewToolBar.ID;
            info.m_ToolBarGroup.AddItem(linkItem);
          }
        }
      }

      // 5. Left Click Macro
      Macro leftMacro = AddMacro(file, info, btn, true);
      if (null != leftMacro)
        tbitem.LeftMacroId = leftMacro.ID;

      // 6. Right Click Macro
      Macro rightMacro = AddMacro(file, info, btn, false);
      if (null != rightMacro)
        tbitem.RightMacroId = rightMacro.ID;

      // A button with neither macro still gets a placeholder left-click macro. Its name is
      // numbered by the current macro count, so with 12 macros in the file it is "Empty macro 12".
      if (null == leftMacro && null == rightMacro)
      {
        Macro defaultMacro = new Macro();
        defaultMacro.CreateID();
        defaultMacro.TextString = Localization.LocalizeString("Empty macro ", 58) + file.Macros.Count;
        defaultMacro.ToolTipString = defaultMacro.TextString;
        IntPtr firstBitmap = UnsafeNativeMethods.CRhinoUiToolBarButton_ExtractRhinoDib(btn);
        if (firstBitmap != IntPtr.Zero)
        {
          using (Bitmap bitmap = FromDib(firstBitmap))
          {
            defaultMacro.BitmapId = file.Bitmaps.AddItem(bitmap);
          }
        }
        int index = file.Macros.AddItem(defaultMacro);
        if (index >= 0)
          tbitem.LeftMacroId = file.Macros[index].ID;
      }

      // 7. Add new item to named toolbar
      info.m_NewToolBar.AddItem(tbitem);
    }

    /// <summary>
    /// Convert a toolbar button macro to Rui Macro
    /// </summary>
    /// <param name="info">ToolBarInfo to attach the created macro object</param>
    /// <param name="btn">Toolbar button to convert</param>
    /// <param name="bLeft">true if left click, false if right click</param>
    /// <returns>new Rui Macro</returns>
    static Macro AddMacro(RuiFile file, ToolBarInfo info, IntPtr btn, Boolean bLeft)
    {
      // Returns null when the chosen click has neither a macro script nor a tooltip, so AddButton
      // then leaves that click without a macro.
      string sMacro = ButtonMacro(btn, bLeft);
      string sToolTip = ButtonToolTip(btn, bLeft);
      if (string.IsNullOrEmpty(sMacro) && string.IsNullOrEmpty(sToolTip))
        return null;

      Macro macro = new Macro();
      macro.CreateID();
      macro.Script = sMacro;

      IntPtr firstBitmap = UnsafeNativeMethods.CRhinoUiToolBarButton_ExtractRhinoDib(btn);
      if (firstBitmap != IntPtr.Zero)
      {
        // A failure while converting the image is reported but does not stop the macro from being
        // created. The macro simply has no bitmap.
        try
        {
          using (Bitmap bitmap = FromDib(firstBitmap))
          {
            macro.BitmapId = file.Bitmaps.AddItem(bitmap);
          }
        }
        catch(Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }

      if (!string.IsNullOrEmpty(sToolTip))
      {
        macro.HelpText.SetLocaleText(RuiSettings.LanguageIdentifier, sToolTip);
        macro.ToolTip.SetLocaleText(RuiSettings.LanguageIdentifier, sToolTip);
      }

      // Button text prefers the button's own text and falls back to this click's tooltip.
      string s = ButtonText(btn);
      if (string.IsNullOrEmpty(s))
        s = ButtonToolTip(btn, bLeft);
      if (!string.IsNullOrEmpty(s))
        macro.ButtonText.SetLocaleText(RuiSettings.LanguageIdentifier, s);

      // The macro name prefers the tooltip, then the button text, then a name numbered by the
      // macro count, such as "Macro 05".
      s = ButtonToolTip(btn, bLeft);
      if (string.IsNullOrEmpty(s))
        s = ButtonText(btn);
      if (string.IsNullOrEmpty(s))
        s = string.Format("Macro {0:d2}", file.Macros.Count);

      // When the toolbar has text, its name and a dot are put in front of the macro name. Toolbar
      // "Main" with tooltip "Line" gives Text "Main.Line" and MenuText "Line".
      string sToolBarName = (null == info.m_NewToolBar.Text) ? string.Empty : info.m_NewToolBar.Text.Text;
      if (null == sToolBarName)
        sToolBarName = "";
      else
        sToolBarName += ".";

      macro.Text.SetLocaleText(RuiSettings.LanguageIdentifier, sToolBarName + s);
      macro.MenuText.SetLocaleText(RuiSettings.LanguageIdentifier, s);

      // Returns the macro as stored in the file at the returned index. A negative index means it
      // was not added, and the method returns null.
      int index = file.Macros.AddItem(macro);
      if (index >= 0)
        return file.Macros[index];

      return null;
    }

    /// <summary>
    /// Converts a native dib to a Bitmap, returning null if the conversion fails. The finally block
    /// deletes the dib on every path, including the early return, so callers must not use the
    /// pointer afterwards.
    /// </summary>
    static Bitmap FromDib(IntPtr dib)
    {
      if (dib == IntPtr.Zero) return null;

      Bitmap piBmp = null;
      try
      {
        // 30 Aug 2010 - need to check the bitmap's format
        int colorDepth = UnsafeNativeMethods.CRhinoUiToolBarButton_DibColorDepth(dib);

        // For 32-bit dibs, there is no documented public way to
        // get the pixel data, so I need to build a Bitmap from bits
        if (32 == colorDepth)
        {
          // Start by getting the pointer to the the dib structure's 32-bpp 'pixels' array - unmanaged
          IntPtr pixelData = UnsafeNativeMethods.CRhinoUiToolBarButton_DibFindBits(dib);
          // The 32-bit pixel buffer is wrapped as ARGB with a stride of four bytes per pixel.
          if (pixelData != IntPtr.Zero)
          {
            int nWidth = UnsafeNativeMethods.CRhinoUiToolBarButton_DibWidth(dib);
            int nHeight = UnsafeNativeMethods.CRhinoUiToolBarButton_DibHeight(dib);
            // Rotate180FlipX amounts to a vertical flip. It reverses the row order of the buffer
            // so the image appears upright.
            piBmp = new Bitmap(nWidth, nHeight, 4 * nWidth, System.Drawing.Imaging.PixelFormat.Format32bppArgb, pixelData);
            // flip it around
            piBmp.RotateFlip(RotateFlipType.Rotate180FlipX);
          }
        }
        else
        {
          // Images at any depth other than 32 bits go through the dib's bitmap handle instead. A
          // null handle returns null.
          IntPtr bmp = UnsafeNativeMethods.CRhinoUiToolBarButton_DibBitmap(dib);
          if (bmp == IntPtr.Zero)
            return null;
          piBmp = System.Drawing.Image.FromHbitmap(bmp);
        }
      }
      catch(Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
      finally
      {
        UnsafeNativeMethods.CRhinoUiToolBarButton_DibDelete(dib);
      }
      return piBmp;
    }
  }
}
