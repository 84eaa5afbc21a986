/*
 * Holds one RUI user-interface file in memory: its identity, plug-in link, locale and lazily
 * created collections of macros, menus, toolbar groups, toolbars and bitmaps. LoadFile reads the
 * XML root attributes, then passes each child node to the matching collection factory, and
 * IsReadingFile keeps IsModified from being set during the parse. SaveFile writes through
 * WriteEvent into a temporary file, then replaces or moves it onto the target. The import methods
 * copy toolbars, items, macros and bitmaps from another RuiFile, give each copy a new id and
 * rewrite cross references through id maps. Static helpers get a file name from a dialog or the
 * command line and remember the last save folder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Toolbars // Name is historical, Toolbar/Rui is now broader than toolbars.
{
  /// <summary>
  /// Disposing releases every collection created so far; afterwards the lazy getters near the end
  /// of the class create new empty ones if they are touched again.
  /// </summary>
  internal class RuiFile : IDisposable
  {
    #region public members

    /// <summary>
    /// Gets the rui file name.
    /// </summary>
    public string FileName
    {
      get { return m_filename; }
      // The alias is rebuilt only when the name changes, and the comparison is case-sensitive, so
      // changing only the letter case still rebuilds it. Setting the name does not mark the file
      // modified.
      internal set
      {
        // string.Compare with false for ignoreCase also counts a null old name against a non-null
        // new one as a change, so the first assignment always builds an alias.
        if ( 0 != string.Compare(m_filename, value, false) )
        {
          m_filename = value;
          m_filealias = string.Empty;
          m_filealias = Rhino.UI.RuiEnvironment.FileCollection.BuildFileAlias(value);
        }
      }
    }

    /// <summary>
    /// Gets the rui file ID.
    /// </summary>
    public Guid ID => m_file_id;

    public Guid PlugInId
    {
      get { return m_plugin_id; }
      // Only a real change of the plug-in id marks the file modified, so assigning the same id
      // again leaves the modified state alone.
      set
      {
        if ( value != m_plugin_id )
        {
          m_plugin_id = value;
          IsModified = true;
        }
      }
    }

    public string FileAlias => m_filealias;

    /// <summary>
    /// Returns null for an unnamed file instead of letting Path.GetDirectoryName work on an empty
    /// string.
    /// </summary>
    public string FileFolder => string.IsNullOrEmpty(FileName) ? null : System.IO.Path.GetDirectoryName(FileName);

    public uint DefaultLocale
    {
      get { return m_default_locale; }
      // The modified flag is raised only on a real change, but the value is stored either way.
      set
      {
        if ( m_default_locale != value )
        {
          IsModified = true;
        }
        m_default_locale = value;
      }
    }

    /// <summary>
    /// Wraps the general import with no item, so only the toolbar, the toolbars it links to and
    /// their macros and bitmaps are copied; returns the first copy added to this file, or null.
    /// </summary>
    public ToolBar ImportToolBarFromOtherFile(ToolBar tbSrc)
    {
      ToolBar tbOut;
      Guid leftMacroIdOut;
      Guid leftMacroLibIdOut;
      Guid rightMacroIdOut;
      Guid rightMacroLibIdOut;
      ImportToolBarOrItemFromOtherFile(tbSrc, null, out tbOut, out leftMacroIdOut, out leftMacroLibIdOut, out rightMacroIdOut, out rightMacroLibIdOut);
      return tbOut;
    }

    /// <summary>
    /// Imports one toolbar item's macros and any linked toolbar, then packs the results into a 3x2
    /// grid: row 0 is the left macro id and library id, row 1 the right pair, row 2 the new id of
    /// the linked toolbar in column 0. Returns null when the import reports failure or neither
    /// macro id came back non-empty.
    /// </summary>
    public Guid[,] ImportToolBarItemFromOtherFile(ToolBarItem tbItemSrc)
    {
      List<ToolBar> tbOut;
      Guid leftMacroIdOut;
      Guid leftMacroLibIdOut;
      Guid rightMacroIdOut;
      Guid rightMacroLibIdOut;
      if ( ImportToolBarOrItemFromOtherFile(null, tbItemSrc, out tbOut, out leftMacroIdOut, out leftMacroLibIdOut, out rightMacroIdOut, out rightMacroLibIdOut) )
      {
        if ( Guid.Empty != leftMacroIdOut || Guid.Empty != rightMacroIdOut )
        {
          // A library id in column 1 stays Guid.Empty whenever the macro was copied into this
          // file; it keeps the original library id only when the macro is referenced from another
          // library.
          Guid[,] id_pairs = new Guid[,] { { leftMacroIdOut, leftMacroLibIdOut }, { rightMacroIdOut, rightMacroLibIdOut }, { Guid.Empty, Guid.Empty } };
          // Note: [2,0] the new id of the toolbar btn, assuming one was specified in the tbItemSrc.IsToolBarLinkButton
          id_pairs[2, 0] = (null != tbOut && tbOut.Count > 0 && null != tbItemSrc.LinkedToolBar) ? tbOut[0].ID : Guid.Empty;
          id_pairs[2, 1] = Guid.Empty;
          return id_pairs;
        }
      }
      return null;
    }
    /// <summary>
    /// Single-toolbar overload: wraps tbSrc in a one-element list (or passes null) and hands back
    /// only the first toolbar the list overload added.
    /// </summary>
    public bool ImportToolBarOrItemFromOtherFile(ToolBar tbSrc, ToolBarItem tbiSrc, out ToolBar tbOut, out Guid macLeftOut, out Guid macLeftLibOut, out Guid macRightOut, out Guid macRightLibOut)
    {
      List<ToolBar> tbSrcs = null;
      if (null != tbSrc)
      {
        tbSrcs = new List<ToolBar>();
        tbSrcs.Add(tbSrc);
      }
      tbOut = null;
      List<ToolBar> tbLnsOut;
      bool rc = ImportToolBarOrItemFromOtherFile(tbSrcs, tbiSrc, out tbLnsOut, out macLeftOut, out macLeftLibOut, out macRightOut, out macRightLibOut);
      if ( rc && null != tbLnsOut && tbLnsOut.Count > 0 )
      {
        tbOut = tbLnsOut[0];
      }
      return rc;
    }
    /// <summary>
    /// Core import. Every out parameter starts empty so the callers can test for Guid.Empty even
    /// when nothing was imported. The source file comes from the first toolbar or else from the
    /// item. Nothing is copied when that file is this file or is unknown. Errors are reported and
    /// swallowed, and the cursor is restored afterwards.
    /// </summary>
    public bool ImportToolBarOrItemFromOtherFile(List<ToolBar> tbSrc, ToolBarItem tbiSrc, out List<ToolBar> tbOut, out Guid macLeftOut, out Guid macLeftLibOut, out Guid macRightOut, out Guid macRightLibOut)
    {
      tbOut = new List<ToolBar>();
      macLeftOut = Guid.Empty;
      macLeftLibOut = Guid.Empty;
      macRightOut = Guid.Empty;
      macRightLibOut = Guid.Empty;
      Macro leftMacroSrc = null;
      Macro rightMacroSrc = null;

      // The previous cursor is saved so it can be put back after the try/catch, on both the
      // success path and the exception path.
      var cursor = System.Windows.Forms.Cursor.Current;
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

      try
      {
        // Only the first toolbar decides the source file; the method assumes every toolbar in the
        // list belongs to that same file.
        RuiFile fileSrc = (null != tbSrc && tbSrc.Count > 0) ? tbSrc[0].File : null;
        if ( null == fileSrc && null != tbiSrc )
        {
          fileSrc = tbiSrc.File;
        }

        // An item that opens a linked toolbar brings that toolbar along, so its link can be
        // remapped to the copy.
        if ( null == tbSrc && null != tbiSrc && null != tbiSrc.LinkedToolBar )
        {
          tbSrc = new List<ToolBar>();
          tbSrc.Add(tbiSrc.LinkedToolBar);
        }

        // The three maps go from a source id to the id of its copy in this file. Guid.Empty means
        // the entry is queued or seen but not copied yet. They also stop any toolbar, macro or
        // bitmap from being queued twice.
        if ( null != fileSrc && ID != fileSrc.ID )
        {
          // the toolbars/macros/bitmaps will be imported unless they already exist (checked for identical guid) in the current file
          Dictionary<Guid, Guid> tbDict = new Dictionary<Guid, Guid>();
          Dictionary<Guid, Guid> macDict = new Dictionary<Guid, Guid>();
          Dictionary<Guid, Guid> bmDict = new Dictionary<Guid, Guid>();

          RuiFile tbFileSrc = null;
          if ( null != tbSrc )
          {
            foreach ( var tbSrcTmp in tbSrc )
            {
              if ( null != tbSrcTmp )
              {
                if ( null == tbFileSrc )
                {
                  tbFileSrc = tbSrcTmp.File;
                }
                if ( !tbDict.ContainsKey(tbSrcTmp.ID) )
                {
                  tbDict.Add(tbSrcTmp.ID, Guid.Empty);
                }
              }
            }
          }
          var tbsToImport = new List<ToolBar>();
          if ( null != tbSrc )
          {
            tbsToImport.AddRange(tbSrc);
          }

          var macsToImport = new List<Macro>();
          if ( null != tbiSrc )
          {
            leftMacroSrc = tbiSrc.LeftMacro;
            rightMacroSrc = tbiSrc.RightMacro;
            // A macro counts as from another file only when it names a library that is not this
            // file. Such a macro is not copied: its original id and library id go straight to the
            // out parameters.
            bool leftFromOtherFile = tbiSrc.LeftMacroLibraryId != Guid.Empty ? (tbiSrc.LeftMacroLibraryId != ID) : false;
            bool rightFromOtherFile = tbiSrc.RightMacroLibraryId != Guid.Empty ? (tbiSrc.RightMacroLibraryId != ID) : false;
            if ( leftFromOtherFile )
            {
              macLeftLibOut = tbiSrc.LeftMacroLibraryId;
              macLeftOut = tbiSrc.LeftMacroId;
            }
            if ( rightFromOtherFile )
            {
              macRightLibOut = tbiSrc.RightMacroLibraryId;
              macRightOut = tbiSrc.RightMacroId;
            }
            // Only macros that are local to the source file are queued; a null entry (no macro, or
            // a library macro) is ignored by the helper.
            foreach ( var m in new Macro[] { (leftFromOtherFile) ? null : leftMacroSrc, (rightFromOtherFile) ? null : rightMacroSrc } )
            {
              ImportMacroHelper(fileSrc, m, ref macsToImport, ref macDict, ref bmDict);
            }
          }

          // collect toolbar items from the toolbar lines
          for ( int i = 0; i < tbsToImport.Count; ++i )
          {
            var tb = tbsToImport[i];
            for ( int j = 0; j < tb.Count; ++j )
            {
              var tbi = tb.ItemFrom(j);
              if ( null != tbi )
              {
                // Item macros with no library, or with this file's id as their library, are queued
                // for copying; references to other libraries are left for the remap step.
                foreach ( var m in new Macro[] { (tbi.LeftMacroLibraryId == Guid.Empty || tbi.LeftMacroLibraryId == ID) ? tbi.LeftMacro : null
                                                 , (tbi.RightMacroLibraryId == Guid.Empty || tbi.RightMacroLibraryId == ID) ? tbi.RightMacro : null } )
                {
                  ImportMacroHelper(fileSrc, m, ref macsToImport, ref macDict, ref bmDict);
                }
                var tbLinked = tbi.LinkedToolBar;
                if ( null != tbLinked && !tbDict.ContainsKey(tbLinked.ID) )
                {
                  tbDict.Add(tbLinked.ID, Guid.Empty);
                  tbsToImport.Add(tbLinked);
                }
              }
            }
          }

          // For each queued macro, an earlier import of the same source macro from the same file
          // is reused. Otherwise a clone gets its origin recorded, a name that is unique in this
          // collection, a new id and the id of its copied bitmap (or none), and the new id is
          // stored in macDict.
          for ( int i = 0; i < macsToImport.Count; ++i )
          {
            // see if the macro is already in the list
            Macro mExist = Macros.ImportedItemFrom(fileSrc.ID, macsToImport[i].ID);
            if ( null != mExist )
            {
              macDict[macsToImport[i].ID] = mExist.ID;
              continue;
            }
            Macro macro = macsToImport[i].Clone();
            if ( null != macro )
            {
              macro.m_ImportedFromFile = fileSrc.ID;
              macro.m_ImportedFromItem = macsToImport[i].ID;
              macro.TextString = Macros.NewItemName(macro.TextString);
              macro.CreateID();
              // A macro whose bitmap could not be copied ends up with no bitmap at all, rather
              // than holding an id from the source file.
              macro.BitmapId = bmDict.ContainsKey(macro.BitmapId) ? bmDict[macro.BitmapId] : Guid.Empty;

              int macroAdded = Macros.AddItem(macro);
              if ( macroAdded >= 0 )
              {
                macDict[macsToImport[i].ID] = Macros.Item(macroAdded).ID;
              }
            }
          }

          // After the copy, the out ids of the item's own macros become their new ids in this
          // file. The library ids stay empty because the macros now live here.
          if ( null != leftMacroSrc && macDict.ContainsKey(leftMacroSrc.ID) )
            macLeftOut = macDict[leftMacroSrc.ID];
          if ( null != rightMacroSrc && macDict.ContainsKey(rightMacroSrc.ID) )
            macRightOut = macDict[rightMacroSrc.ID];

          // Each queued toolbar is replaced in the list by a renamed clone with a new id and its
          // origin recorded. Its bitmap is copied only when the source has one that has not been
          // copied yet, and all three sizes must be extractable; otherwise the copy has no bitmap.
          for ( int i = 0; i < tbsToImport.Count; ++i )
          {
            var tbSrcTmp = tbsToImport[i];
            ToolBar tbCopy = tbSrcTmp.Clone();
            if ( null != tbCopy )
            {
              tbCopy.TextString = ToolBars.NewItemName(tbCopy.TextString);
              tbCopy.CreateID();
              tbCopy.m_ImportedFromFile = fileSrc.ID;
              tbCopy.m_ImportedFromItem = tbSrcTmp.ID;
              tbCopy.BitmapId = Guid.Empty;
              if ( Guid.Empty != tbSrcTmp.BitmapId && !bmDict.ContainsKey(tbSrcTmp.BitmapId) )
              {
                BitmapCollections.CollectionImageSize sizeSmall = BitmapCollections.CollectionImageSize.Small;
                BitmapCollections.CollectionImageSize sizeMedium = BitmapCollections.CollectionImageSize.Medium;
                BitmapCollections.CollectionImageSize sizeLarge = BitmapCollections.CollectionImageSize.Large;
                var bmSmall = fileSrc.Bitmaps.CachedExtractedBitmap(sizeSmall, tbSrcTmp.BitmapId);
                var bmMedium = fileSrc.Bitmaps.CachedExtractedBitmap(sizeMedium, tbSrcTmp.BitmapId);
                var bmLarge = fileSrc.Bitmaps.CachedExtractedBitmap(sizeLarge, tbSrcTmp.BitmapId);
                if ( null != bmSmall && null != bmMedium && null != bmLarge )
                {
                  Guid addedId = Bitmaps.AddItem(bmSmall, bmMedium, bmLarge);
                  if ( Guid.Empty != addedId )
                  {
                    bmDict.Add(tbSrcTmp.BitmapId, addedId);
                    tbCopy.BitmapId = addedId;
                  }
                }
              }

              // Filled in before any item is remapped, so links between toolbars imported in the
              // same call can point at each other's new ids.
              tbDict[tbSrcTmp.ID] = tbCopy.ID;
            }
            tbsToImport[i] = tbCopy;
          }

          // The file id used to decide which macro references are local: the file of the first
          // non-null source toolbar, else the item's file.
          Guid tbFileSrcId = (null != tbFileSrc) ? tbFileSrc.ID : (null != tbiSrc ? tbiSrc.File.ID : Guid.Empty);
          for ( int i = 0; i < tbsToImport.Count; ++i )
          {
            ToolBar tbImporting = tbsToImport[i];
            if ( null != tbImporting )
            {
              for ( int j = 0; j < tbImporting.Count; ++j )
              {
                ToolBarItem tbiInLn = tbImporting.ItemFrom(j);
                if ( null != tbiInLn )
                {
                  // get new unique ids for toolbar links
                  tbiInLn.CreateID();

                  // left/right macro 
                  for ( int k = 0; k < 2; ++k )
                  {
                    // k = 0 handles the left macro and k = 1 the right. A reference to a library
                    // other than the source file is kept as it is. A local reference is mapped
                    // through macDict. Anything else, such as a macro whose copy failed, is
                    // cleared to Guid.Empty.
                    var theLibId = (k < 1 ? tbiInLn.LeftMacroLibraryId : tbiInLn.RightMacroLibraryId);
                    var theId = (k < 1 ? tbiInLn.LeftMacroId : tbiInLn.RightMacroId);
                    Guid theOutId = Guid.Empty;
                    if ( Guid.Empty != theLibId && theLibId != tbFileSrcId )
                    {
                      // maro from another library - we can simply keep the ref
                      theOutId = theId;
                    }
                    else if ( Guid.Empty != theId && macDict.ContainsKey(theId) )
                    {
                      theOutId = macDict[theId];
                    }
                    if ( k < 1 )
                      tbiInLn.LeftMacroId = theOutId;
                    else
                      tbiInLn.RightMacroId = theOutId;
                  }

                  // get the new guids for any linked toolbars
                  if ( Guid.Empty != tbiInLn.LinkedToolBarId && tbDict.ContainsKey(tbiInLn.LinkedToolBarId) )
                  {
                    // A link is kept only when the linked toolbar was imported in this call. Links
                    // to toolbars that were not copied are cleared instead of pointing into the
                    // source file.
                    tbiInLn.LinkedToolBarId = tbDict[tbiInLn.LinkedToolBarId];
                  }
                  else
                  {
                    tbiInLn.LinkedToolBarId = Guid.Empty;
                  }
                }
              }
            }

            // tbOut gets the instance that ToolBars.Item returns for the new index, not the
            // working clone. The clone is then disposed and its slot cleared.
            int tbAdded = ToolBars.AddItem(tbImporting);
            if ( tbAdded >= 0 )
            {
              tbOut.Add(ToolBars.Item(tbAdded));
            }

            tbImporting.Dispose();
            tbsToImport[i] = null;
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      System.Windows.Forms.Cursor.Current = cursor;

      return ((null != tbOut) || Guid.Empty != macLeftOut || Guid.Empty != macRightOut);
    }
    /// <summary>
    /// Queues one macro for copying at most once. When this file already holds a copy imported from
    /// the same source macro and the two still compare equal, the existing id is recorded and
    /// nothing is queued. Otherwise the macro is queued with an Empty placeholder, and its bitmap
    /// is copied once when all three sizes can be extracted.
    /// </summary>
    private void ImportMacroHelper(RuiFile fileSrc, Macro m, ref List<Macro> macros, ref Dictionary<Guid, Guid> dictMacros, ref Dictionary<Guid, Guid> dictBitmaps)
    {
      if ( null != m && !dictMacros.ContainsKey(m.ID) )
      {
        Macro mExisting = Macros.ImportedItemFrom(fileSrc.ID, m.ID);
        if ( null != mExisting )
        {
          if ( !Macro.Equals(m, mExisting, false) )
          {
            // woops, some key classes think imported guids exist that are not really unique, check that the deep state is the same
            mExisting.m_ImportedFromFile = Guid.Empty;
            mExisting.m_ImportedFromItem = Guid.Empty;
            mExisting = null;
          }
        }
        if ( null != mExisting )
        {
          dictMacros.Add(m.ID, mExisting.ID);
          return;
        }

        macros.Add(m);
        dictMacros.Add(m.ID, Guid.Empty);
        if ( Guid.Empty != m.BitmapId && !dictBitmaps.ContainsKey(m.BitmapId) )
        {
          BitmapCollections.CollectionImageSize sizeSmall = BitmapCollections.CollectionImageSize.Small;
          BitmapCollections.CollectionImageSize sizeMedium = BitmapCollections.CollectionImageSize.Medium;
          BitmapCollections.CollectionImageSize sizeLarge = BitmapCollections.CollectionImageSize.Large;
          var bmSmall = fileSrc.Bitmaps.CachedExtractedBitmap(sizeSmall, m.BitmapId);
          var bmMedium = fileSrc.Bitmaps.CachedExtractedBitmap(sizeMedium, m.BitmapId);
          var bmLarge = fileSrc.Bitmaps.CachedExtractedBitmap(sizeLarge, m.BitmapId);
          if ( null != bmSmall && null != bmMedium && null != bmLarge )
          {
            // The id returned by Bitmaps.AddItem is stored as is, so a later lookup in bmDict
            // gives whatever AddItem produced for this bitmap.
            dictBitmaps.Add(m.BitmapId, Bitmaps.AddItem(bmSmall, bmMedium, bmLarge));
          }
        }
      }
    }
    public bool IsLibraryFile { get; set; }

    #endregion

    /// <summary>
    /// The library flag decides how much of a file is read and written: library files keep only
    /// macros, bitmaps and the load script, and must carry their own unique file id.
    /// </summary>
    public RuiFile(bool libraryFile)
    {
      IsLibraryFile = libraryFile;
    }
    /// <summary>
    /// Ratio of the current display DPI scale to the scale stored in the file, both as percentages.
    /// The stored value is raised to at least 100, so an unread 0 counts as 100. Example: current
    /// 150 and stored 100 give 1.5/1.0 = 1.5; current 100 and stored 200 give 0.5.
    /// </summary>
    public float DockBarInfoScale => ( (float)RhinoWindows.Forms.Dpi.DpiScale() / 100f) / ( (float)Math.Max(100, m_read_dpi_scale) / 100f);

    internal Guid LoadedByPlugIn { get; set; } = Guid.Empty;
    /// <summary>
    /// Set by whoever loads the file on a plug-in's behalf; any non-empty id counts as plug-in
    /// loaded.
    /// </summary>
    internal bool WasLoadedByPlugIn => LoadedByPlugIn != Guid.Empty;

    /// <summary>
    /// Shows the alias, or the full name when there is no alias. A localized read-only note is
    /// appended only when the file exists on disk with the read-only attribute.
    /// </summary>
    public override string ToString()
    {
      string s = FileAlias;
      if (string.IsNullOrEmpty(s))
      {
        s = FileName;
      }

      if (System.IO.File.Exists(FileName))
      {
        var info = new System.IO.FileInfo(FileName);
        if (info.IsReadOnly)
        {
          s = s + " " + Rhino.UI.Localization.LocalizeString("(read-only)", 268);
        }
      }
      return s;
    }

    /// <summary>
    /// Each collection is disposed and then nulled, so a second Dispose call does nothing, and
    /// later access through the properties builds fresh empty collections.
    /// </summary>
    public void Dispose()
    {
      if (null != m_MacroCollection)
        m_MacroCollection.Dispose();
      m_MacroCollection = null;

      if (null != m_MenuCollection)
        m_MenuCollection.Dispose();
      m_MenuCollection = null;

      if (null != m_ExtendRhinoMenus)
        m_ExtendRhinoMenus.Dispose();
      m_ExtendRhinoMenus = null;

      if (null != m_ToolBarGroupCollection)
        m_ToolBarGroupCollection.Dispose();
      m_ToolBarGroupCollection = null;

      if (null != m_ToolBarCollection)
        m_ToolBarCollection.Dispose();
      m_ToolBarCollection = null;

      if (null != m_bitmap_sets)
        m_bitmap_sets.Dispose();
      m_bitmap_sets = null;

    }

    #region global methods

    /// <summary>
    /// Gives the sort key for GetSortedToolbarAndGroupList; anything that is neither a group nor a
    /// toolbar gets an empty string and therefore sorts first.
    /// </summary>
    public static string TextFromObject(object obj)
    {
      ToolBarGroup tbg = obj as ToolBarGroup;
      if (null != tbg)
        return tbg.TextString;
      ToolBar tb = obj as ToolBar;
      if (null != tb)
        return tb.TextString;
      return string.Empty;
    }
    /// <summary>
    /// returns a List of toolbars and toolbar groups, sorted by their displayed name
    /// excluding the toolbars which are the only toolbar of a group
    /// </summary>
    public List<object> GetSortedToolbarAndGroupList()
    {
      // Toolbars that are the only member of a group are gathered here so they are listed once,
      // through their group. Example: group A holding only toolbar X, group B holding X and Y,
      // toolbars X and Y give A, B, Y: every group is kept, X is dropped because A represents it,
      // and Y is added. The sort ignores case.
      var dockables = new List<object>();
      var retList = new List<object>();
      foreach (ToolBarGroup group in ToolBarGroups)
      {
        if (1 == group.Count)
        {
          var tb = group.ItemFrom(0).ToolBar();
          if (null != tb)
          {
            dockables.Add(tb);
          }
        }
        retList.Add(group);
      }
      foreach (ToolBar tb in ToolBars)
      {
        if ( !dockables.Contains(tb))
          retList.Add(tb);
      }
      retList.Sort( delegate(object x, object y)
      {
        return string.Compare(TextFromObject(x), TextFromObject(y), StringComparison.InvariantCultureIgnoreCase);
      });
      return retList;
    }

    /// <summary>
    /// Static helper meant to be used by the toolbar and menu ribbon tabs' Read/Write UI commands
    /// This static method is merely a wrapper around the GetFileNameHelper()
    /// </summary>
    public static Rhino.Commands.Result GetRuiFileName(bool bOpen
                           , System.Windows.Forms.IWin32Window wParent
                           , bool bUseFileDialog
                           , string sDefFileName
                           , out string sFileName)
    {
      // Most likely an initial save/export and we'll default the save folder to the first loaded rui file
      if (!bOpen && string.IsNullOrEmpty(m_sInitialSaveRuiDirectory) && Rhino.UI.RuiEnvironment.FileCollection.Count > 0)
      {
        // Uses the folder of the file at the last index of the loaded collection; this runs only
        // for a save when no save folder has been remembered yet.
        m_sInitialSaveRuiDirectory = System.IO.Path.GetDirectoryName(Rhino.UI.RuiEnvironment.FileCollection.FileFrom(Rhino.UI.RuiEnvironment.FileCollection.Count - 1).FileName);
      }

      // Last Resort, get the default location for toolbar files
      if (string.IsNullOrEmpty(m_sInitialSaveRuiDirectory))
      {
        // When nothing is loaded, the roaming profile toolbar folder is used instead.
        Rhino.UI.Controls.Internal.Utilities.RhinoRoamingProfileToolBarFolder(out m_sInitialSaveRuiDirectory);
      }

      // Rhino 4- toolbars(.tb) are now supported in Read MenusToolbars
      string[] sDescriptions;
      string[] sExts;
      // Open dialogs offer .rui and .tb with an extra combined filter; save dialogs offer only
      // .rui.
      if (bOpen)
      {
        sDescriptions = new string[] { Rhino.UI.Localization.LocalizeString("RUI", 126), Rhino.UI.Localization.LocalizeString("V4 Toolbar files", 127) };
        sExts = new string[] { ".rui", ".tb" };
      }
      else
      {
        sDescriptions = new string[] { Rhino.UI.Localization.LocalizeString("RUI", 128) };
        sExts = new string[] { ".rui" };
      }

      // An open passes an empty start folder because the helper replaces it with the toolbar
      // folder anyway. A save starts in the remembered folder, and whatever folder the helper ends
      // on is stored back for the next save.
      string initialDirectory = (true == bOpen) ? string.Empty : m_sInitialSaveRuiDirectory;

      // m_sDefaultRuiFileName is static and passed by ref, so a successful pick becomes the
      // default name for the next request in any instance.
      Rhino.Commands.Result res = GetFileNameHelper(wParent, sDefFileName, sDescriptions, sExts, ref m_sDefaultRuiFileName, ref initialDirectory, bOpen, bUseFileDialog, out sFileName);

      // Save off the last directory used
      if (false == bOpen)
      {
        m_sInitialSaveRuiDirectory = initialDirectory;
      }
      return res;
    }
    /// <summary>
    /// Saved from LoadFile's argument so ParseXmlDocument, which takes only the document, knows
    /// whether to check the plug-in.
    /// </summary>
    bool LoadFileValidatePlugIn { get; set; }

    /// <summary>
    /// Save a rui file.
    /// </summary>
    public bool SaveFile(bool bPrintErrors)
    {
      return SaveFile(bPrintErrors, false);
    }

    public bool SaveFile(bool bPrintErrors, bool suppressMessageBox)
    {
      return SaveFile(FileName, bPrintErrors, suppressMessageBox);
    }

    public bool SaveFile(string fileName, bool printErrors)
    {
      return SaveFile(fileName, printErrors, false);
    }
    /// <summary>
    /// Checks run in order: a missing name, a folder in place of a file name, then a read-only
    /// existing file. Each failure returns false before anything is written. Console output follows
    /// printErrors, while the message box mostly depends only on suppressMessageBox (the
    /// unnamed-file case needs both). On success the name and alias are updated and the modified
    /// flags cleared.
    /// </summary>
    public bool SaveFile(string fileName, bool printErrors, bool suppressMessageBox)
    {
      string s;

      if (string.IsNullOrEmpty(fileName))
      {
        if (printErrors)
        {
          s = Rhino.UI.Localization.LocalizeString("Unable to save unnamed file.", 270);
          Rhino.RhinoApp.WriteLine(s);
          if ( !suppressMessageBox )
            RhinoXmlUiRuiManager.ErrorMessageBox(s, Rhino.UI.Localization.LocalizeString("Error Saving RUI File", 269));
        }
        return false;
      }

      if (System.IO.Directory.Exists(fileName))
      {
        if (printErrors)
          Rhino.RhinoApp.Write(string.Format(Rhino.UI.Localization.LocalizeString("File name is a folder name, unable to save file \"{0}\".\n", 134), fileName));
        if ( !suppressMessageBox )
          RhinoXmlUiRuiManager.ErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("File name is a folder name, unable to save file.\n\n{0}", 271), fileName), Rhino.UI.Localization.LocalizeString("Error Saving RUI File", 269));
        return false;
      }

      System.IO.FileAttributes attribs;
      if (System.IO.File.Exists(fileName))
      {
        attribs = System.IO.File.GetAttributes(fileName);
        if ((attribs & System.IO.FileAttributes.ReadOnly) != 0)
        {
          if (printErrors)
            Rhino.RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("File \"{0}\" is read-only.\n", 135), fileName));
          if ( !suppressMessageBox)
            RhinoXmlUiRuiManager.RhinoErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Unable to save read-only RUI file.\n\nFile name: {0}", 272), fileName), Rhino.UI.Localization.LocalizeString("Error Saving RUI File", 269));
          return false;
        }
      }

      /********************************************************************************************/
      // Save to a temporary file first, delete existing rui if it already exists, and move temp file into its place
      string sNewTempFileDir = (System.IO.Path.GetDirectoryName(fileName) ?? Rhino.UI.RuiEnvironment.TempFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar);
      string sNewTempFileNameNoPath = System.IO.Path.GetFileName(fileName);
      // The temp name is the target name plus $, the tick count and $.temp, for example
      // a.rui$12345$.temp beside a.rui. Disposing the helper deletes it if it still exists, so a
      // failed write or replace leaves no stray file.
      using (var tempFile = new TempFileHelper(sNewTempFileDir + System.IO.Path.DirectorySeparatorChar + sNewTempFileNameNoPath + "$" + Environment.TickCount + "$.temp"))
      {
        // write the internal data
        try
        {
          // save to a temp file
          if ( !Rhino.UI.XML.FileWriter.WriteNew(tempFile.FileName, Encoding.UTF8, WriteEvent) )
            return false;
        }
        catch (Exception ex)
        {
          if (printErrors)
            Rhino.RhinoApp.Write(string.Format(Rhino.UI.Localization.LocalizeString("Exception saving RUI file \"{0}\"\nException: {1}\n", 273), fileName, ex.Message));
          if ( !suppressMessageBox )
            RhinoXmlUiRuiManager.ErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Error, exception caught while saving RUI file.\n\nFile name: {0}\n\nException message: {1}", 274), fileName, ex.Message), Rhino.UI.Localization.LocalizeString("Error Saving RUI File", 269));
          return false;
        }

        // rename in place the original, if that fails delete the original and move the temp in its place
        try
        {
          var tempFileInfo = new System.IO.FileInfo(tempFile.FileName);
          if ( System.IO.File.Exists(fileName) )
          {
            // saving over an existing rui so attempt a replace (rather than deleting existing and replacing with temp)
            tempFileInfo.Replace(fileName, fileName + ".rui_bak", false);
          }
          else
          {
            // With no existing target the temp file is simply renamed, so the helper later finds
            // nothing to delete.
            tempFileInfo.MoveTo(fileName);
          }
        }
        catch (Exception ex)
        {
          if (printErrors)
          {
            Rhino.Runtime.HostUtils.ExceptionReport(ex);
            Rhino.RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error saving RUI file, unable to replace existing file \"{0}\" with temporary file \"{1}\".", 275), fileName, tempFile.FileName));
          }
          if ( !suppressMessageBox )
            RhinoXmlUiRuiManager.ErrorMessageBox(string.Format(Rhino.UI.Localization.LocalizeString("Error saving RUI file, unable to replace exiting file with temporary file.\n\nOriginal: {0}\n\nTemporary: {1}\n\nException: {2}", 276), fileName, tempFile.FileName, ex.Message), Rhino.UI.Localization.LocalizeString("Error Saving RUI File", 269));
          return false;
        }

        // Unlike the FileName setter, this comparison ignores case, so saving to the same path in
        // other letter case keeps the stored name and alias.
        if ( 0 != string.Compare(m_filename, fileName, StringComparison.InvariantCultureIgnoreCase) )
        {
          m_filename = fileName;
          m_filealias = string.Empty;
          m_filealias = Rhino.UI.RuiEnvironment.FileCollection.BuildFileAlias(fileName);
        }

        // Clearing the flag also clears the collections' flags through the setter; it runs only
        // after the file is in place.
        IsModified = false;
      }
      /********************************************************************************************/

      return true;
    }

    #endregion

    #region private helpers

    /// <summary>
    /// Static, so every RuiFile shares the remembered save folder.
    /// </summary>
    private static string m_sInitialSaveRuiDirectory = string.Empty;
    /// <summary>
    /// Stays 0 until a dpi_scale attribute is read; DockBarInfoScale treats anything below 100 as
    /// 100.
    /// </summary>
    private int m_read_dpi_scale = 0;

    protected bool m_bIsModified;

    MacroCollection m_MacroCollection;
    Rhino.UI.MenuCollection m_MenuCollection;
    Rhino.UI.MenuCollection m_ExtendRhinoMenus;
    Rhino.UI.ToolBarGroupCollection m_ToolBarGroupCollection;
    ToolBarCollection m_ToolBarCollection;
    BitmapCollections m_bitmap_sets;

    protected string m_filename;
    protected string m_filealias = string.Empty;
    /// <summary>
    /// Every instance starts with a random id; ParseXmlDocument may replace it with the id stored
    /// in the file.
    /// </summary>
    protected Guid m_file_id = Guid.NewGuid();
    private Guid m_plugin_id = Guid.Empty;
    private uint m_default_locale = 1033;
    /// <summary>
    /// Script text from the scripts node; LoadFile runs it after a successful load, and WriteEvent
    /// writes it back.
    /// </summary>
    private string m_LoadScript;

    /// <summary>
    /// Returns Success with a file name, Failure for invalid descriptions or extensions, Cancel
    /// when the dialog is dismissed or an exception is reported, and the command-line result when
    /// no dialog is used. On success the ref name and folder are updated for the caller to
    /// remember.
    /// </summary>
    private static Rhino.Commands.Result GetFileNameHelper
    (
      System.Windows.Forms.IWin32Window wParent,
      string sDefFileName,
      string[] sFileDescriptions,
      string[] sExts,
      ref string sInitialFileName,
      ref string sInitialDirectory,
      bool bOpen,
      bool bUseFileDialog,
      out string sFileName
    )
    {
      sFileName = null;

      try
      {
        // There must be at least one description, and exactly one extension per description.
        if (null == sFileDescriptions || null == sExts || sFileDescriptions.Length < 1 || sFileDescriptions.Length != sExts.Length)
        {
          return Rhino.Commands.Result.Failure;
        }

        for (int i = 0; i < sExts.Length; i++)
        {
          if (string.IsNullOrEmpty(sExts[i]))
          {
            return Rhino.Commands.Result.Failure;
          }
          if (sExts[i][0] != '.')
          {
            // A missing dot is added in place, so the caller's array itself is changed: "rui"
            // becomes ".rui".
            sExts[i] = "." + sExts[i];
          }
        }

        if (bUseFileDialog)
        {
          if (null == wParent)
          {
            wParent = RhinoWindows.RhinoWinApp.MainWindow;
          }

          System.Windows.Forms.FileDialog dlg;
          if (bOpen)
          {
            dlg = new System.Windows.Forms.OpenFileDialog();
          }
          else
          {
            dlg = new System.Windows.Forms.SaveFileDialog();
          }

          dlg.Filter = string.Empty;
          string sAllExts = string.Empty;
          string sAllDesc = string.Empty;

          // Builds the filter pairs and, when there is more than one type, a combined entry.
          // Example: RUI with .rui and V4 Toolbar files with .tb give RUI(*.rui)|*.rui|V4 Toolbar
          // files(*.tb)|*.tb|All (*.rui;*.tb)|*.rui;*.tb, where All ( is the localized prefix.
          // FilterIndex is then 3, so the combined entry is preselected.
          for (int i = 0; i < sFileDescriptions.Length; i++)
          {
            if (string.IsNullOrEmpty(dlg.Filter))
            {
              dlg.Filter = string.Format("{0}(*{1})|*{1}", sFileDescriptions[i], sExts[i]);
            }
            else
            {
              dlg.Filter += string.Format("|{0}(*{1})|*{1}", sFileDescriptions[i], sExts[i]);
            }

            if (sFileDescriptions.Length > 1)
            {
              if (string.IsNullOrEmpty(sAllDesc))
              {
                sAllDesc = Rhino.UI.Localization.LocalizeString("All (*",138) + sExts[i];
                sAllExts = "*" + sExts[i];
              }
              else
              {
                sAllDesc = sAllDesc + ";*" + sExts[i];
                sAllExts = sAllExts + ";*" + sExts[i];
              }
            }
          }

          if (!string.IsNullOrEmpty(sAllDesc))
          {
            sAllDesc += ")";
            dlg.Filter = dlg.Filter + "|" + sAllDesc + "|" + sAllExts;
            dlg.FilterIndex = sExts.Length + 1;
          }
          else
          {
            dlg.FilterIndex = 1;
          }

          dlg.RestoreDirectory = true;
          if (bOpen)
          {
            dlg.CheckFileExists = true;
          }
          // An explicit default name wins; otherwise the last name picked through this helper is
          // offered.
          if (string.IsNullOrEmpty(sDefFileName))
          {
            sDefFileName = sInitialFileName;
          }
          dlg.FileName = sDefFileName;

          if (bOpen)
          {
            // When opening use the default toolbar directory as the start point [2013/09/30]
            // This is now the default directory as TB and RUI files are not meant to be RhinoSDK build specific
            Rhino.UI.Controls.Internal.Utilities.RhinoRoamingProfileToolBarFolder(out sInitialDirectory);
          }
          else
          {
            if ( System.IO.File.Exists(sDefFileName) )
            {
              sInitialDirectory = System.IO.Path.GetDirectoryName(sDefFileName);
            }
          }
          dlg.InitialDirectory = sInitialDirectory;

          // An existing default file overrides the start folder with its own folder and shows only
          // its bare name in the dialog.
          if (!string.IsNullOrEmpty(sDefFileName) && System.IO.File.Exists(sDefFileName))
          {
            if (!string.IsNullOrEmpty(sDefFileName))
            {
              if (System.IO.File.Exists(sDefFileName))
              {
                dlg.FileName = System.IO.Path.GetFileName(sDefFileName);
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(sDefFileName);
              }
            }
          }

          if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog(wParent))
          {
            sFileName = dlg.FileName;
            sInitialFileName = dlg.FileName;
            sInitialDirectory = System.IO.Path.GetDirectoryName(sInitialFileName);
            return Rhino.Commands.Result.Success;
          }
        }
        else
        {
          // The command-line path has no dialog filter, so only the first extension is appended
          // when it is missing.
          Rhino.Commands.Result rc = GetFileNameString(sDefFileName, sExts[0], bOpen, out sFileName);
          if (Rhino.Commands.Result.Success == rc)
          {
            sInitialFileName = sFileName;
          }
          return rc;
        }

      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      return Rhino.Commands.Result.Cancel;
    }

    static string m_sDefaultRuiFileName;
    /// <summary>
    /// Prompts on the command line. An empty answer (GetResult.Nothing) takes the default name. A
    /// typed name gets sExt appended unless it already ends with it under a case-sensitive
    /// comparison: "foo" becomes "foo.rui", "bar.rui" is unchanged, and "x.RUI" becomes
    /// "x.RUI.rui". It fails when the result is still empty.
    /// </summary>
    private static Rhino.Commands.Result GetFileNameString(string sDefFileName, string sExt, bool bOpen, out string sFileName)
    {
      sFileName = null;

      Rhino.Input.Custom.GetString gs = new Rhino.Input.Custom.GetString();
      gs.SetCommandPrompt(bOpen ? Rhino.UI.Localization.LocalizeString("File to read", 139) : Rhino.UI.Localization.LocalizeString("Save file name", 140));
      if (string.IsNullOrEmpty(sDefFileName))
      {
        gs.AcceptNothing(false);
      }
      else
      {
        gs.AcceptNothing(false);
        gs.SetDefaultString(sDefFileName);
      }

      gs.Get();
      if (Rhino.Commands.Result.Success != gs.CommandResult())
      {
        return gs.CommandResult();
      }

      if (Rhino.Input.GetResult.Nothing == gs.Result())
      {
        sFileName = sDefFileName;
      }
      else if (Rhino.Input.GetResult.String == gs.Result())
      {
        sFileName = gs.StringResult();
        if (!string.IsNullOrEmpty(sExt))
        {
          // A name shorter than the extension plus one character cannot already carry it, and this
          // check also keeps Substring from going out of range.
          if (sFileName.Length < sExt.Length + 1)
          {
            sFileName += sExt;
          }
          else if (0 != string.Compare(sExt, sFileName.Substring(sFileName.Length - sExt.Length)))
          {
            sFileName += sExt;
          }
        }
      }

      if (!string.IsNullOrEmpty(sFileName))
      {
        return Rhino.Commands.Result.Success;
      }

      return Rhino.Commands.Result.Failure;
    }

    /// <summary>
    /// Writes the attribute only when the sidebar shows a group that belongs to this file;
    /// otherwise it is left out.
    /// </summary>
    private void WriteSideBarAttribut(System.Xml.XmlWriter writer, string sAtt, Rhino.UI.Controls.ToolBarGroupDockBar sidebar)
    {
      if (null != sidebar && sidebar.GroupControl.EmbeddedToolBarGroup != null && sidebar.GroupControl.EmbeddedToolBarGroup.File.ID == ID)
        writer.WriteAttributeString(sAtt, sidebar.GroupControl.EmbeddedToolBarGroup.ID.ToString());
    }

    /// <summary>
    /// Writes the RhinoUI root as version 3.0 with this file's id, optional plug-in id, locale,
    /// sidebar group and current DPI scale. Library files skip the menus and toolbars, matching
    /// what ParseMainCollectionNodes reads back for them. Macros, bitmaps and the script are always
    /// written.
    /// </summary>
    private void WriteEvent(System.Xml.XmlWriter writer)
    {
      writer.WriteStartElement("RhinoUI");
      writer.WriteAttributeString("major_ver", "3");
      writer.WriteAttributeString("minor_ver", "0");
      writer.WriteAttributeString("guid", ID.ToString());
      if (Guid.Empty != PlugInId)
      {
        writer.WriteAttributeString("plug_in_guid", PlugInId.ToString());
      }
      writer.WriteAttributeString("localize", Localize.ToString());
      writer.WriteAttributeString("default_language_id", m_default_locale.ToString());
      WriteSideBarAttribut(writer, "sidebar_one", RhinoXmlUiRuiManager.Sidebar1);
      writer.WriteAttributeString("dpi_scale", RhinoWindows.Forms.Dpi.DpiScale().ToString(System.Globalization.CultureInfo.InvariantCulture));

      if (!IsLibraryFile)
      {
        ExtendRhinoMenus.Write(writer);
        Menus.Write(writer);
        ToolBarGroups.Write(writer);
        ToolBars.Write(writer);
      }

      Macros.Write(writer);
      Bitmaps.Write(writer);

      writer.WriteElementString("scripts", m_LoadScript);

      writer.WriteEndElement();

      // Update sidebars in case one was created dynamically as the embedded content's file and guid ids will now be known
      Rhino.UI.Controls.ToolBarGroupDockBar[] sidebars = RhinoXmlUiRuiManager.Sidebars;
      if ( null != sidebars )
      {
        for ( int idx = 0; idx < sidebars.Length; idx++ )
        {
          var sb = sidebars[idx];
          if ( null != sb )
          {
            if ( null != sb.GroupControl && null != sb.GroupControl.EmbeddedToolBarGroup && sb.GroupControl.EmbeddedToolBarGroup.File.ID == ID )
            {
              sb.GroupControl.EmbeddedToolBarGroup = sb.GroupControl.EmbeddedToolBarGroup;
            }
          }
        }
      }
    }

    /// <summary>
    /// Order matters: the flag and the script are reset first, then IsReadingFile is raised before
    /// parsing so the collections cannot mark the file modified, and it is lowered before the load
    /// script runs. A missing file returns false without changing the name.
    /// </summary>
    public bool LoadFile(string filename, bool printErrors, bool validatePlugIn)
    {
      LoadFileValidatePlugIn = validatePlugIn;
      m_LoadScript = null;

      if (!System.IO.File.Exists(filename))
      {
        if (printErrors)
          Rhino.RhinoApp.Write(string.Format(Rhino.UI.Localization.LocalizeString("File \"{0}\" does not exist.\n", 131), filename));
        return false;
      }

      IsReadingFile = true;
      m_filename = filename;
      m_filealias = Rhino.UI.RuiEnvironment.FileCollection.BuildFileAlias(filename);

      bool ret;
      try
      {
        var doc = new System.Xml.XmlDocument();
        // A null resolver stops the XmlDocument from fetching external entities or DTDs while
        // loading.
        doc.XmlResolver = null;
        doc.Load(filename);
        ParseXmlDocument(doc);

        // update most recently used display for menus.
        for ( int tbgi = 0; tbgi < ToolBarGroups.Count; tbgi++)
        {
          var tbg = ToolBarGroups.Item(tbgi);
          if ( null != tbg )
            tbg.SynchToolBarItemDisplayStyle();          
        }

        ret = true;
      }
      catch (Exception ex)
      {
        if (printErrors)
          Rhino.RhinoApp.Write(string.Format(Rhino.UI.Localization.LocalizeString("Error loading toolbar file \"{0}\".\n", this,111), filename));
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
        ret = false;
      }

      IsReadingFile = false;

      // The script runs only after a successful parse; NoEcho ! RunScript wraps it so it runs as
      // one command.
      if (ret && !string.IsNullOrEmpty(m_LoadScript))
      {
        Rhino.RhinoApp.RunScript("NoEcho ! RunScript (" + m_LoadScript + ")", false);
      }
      return ret;
    }
    private void ParseXmlDocument(System.Xml.XmlDocument document)
    {
      // expects root node to be the RhinoUI tag.
      System.Xml.XmlNode node = document.DocumentElement;
      // A root that is not RhinoUI is ignored silently and nothing is loaded. Only major versions
      // 2 and 3 are accepted; any other version throws, and LoadFile reports it.
      if (null != node && 0 == String.Compare(node.Name, "RhinoUI", StringComparison.InvariantCultureIgnoreCase))
      {
        int major = 0;
        Rhino.UI.XML.StringParse.GetNodeAttributeInt(node, "major_ver", ref major);
        if (2 != major && 3 != major)
        {
          throw new System.Exception(Rhino.UI.Localization.LocalizeString("Invalid file version",141)); // must be version 2 or later
        }

        Guid ruiFileId;
        bool hasValidFileId = Rhino.UI.XML.StringParse.TryGetAttributeGuid(node, "guid", out ruiFileId);
        // A library file must bring a non-empty id that no loaded library uses; it throws
        // otherwise. A normal file takes the stored id only when that id is non-empty and unused
        // by both the normal and the library collections; otherwise it keeps the new id from
        // construction, so a copied file does not clash with its original.
        if (IsLibraryFile)
        {
          // RUI files need to be able to get guids from the user for library files.  Here
          // the strategy for programmatically falling back to the RhinoXmlUiRuiManager
          // create dynamically generated library guids is not used as there is no use case for that.
          if (!hasValidFileId || ruiFileId == Guid.Empty)
          {
            throw new System.ApplicationException(Rhino.UI.Localization.LocalizeString("Library file is missing file ID",142));
          }
          else if (Rhino.UI.RuiEnvironment.LibraryFileCollection.FileIndex(ruiFileId) >= 0)
          {
            throw new System.ApplicationException(Rhino.UI.Localization.LocalizeString("Library file ID is currently in use by another library: ",143) + ruiFileId.ToString());
          }
          else
          {
            m_file_id = ruiFileId;
          }
        }
        else
        {
          // Check to see if file id is unique.  If it is not then the
          // file has been copied and the constructor assigned it a
          // new guid value.
          if (hasValidFileId && m_file_id != ruiFileId)
          {
            if (Guid.Empty != ruiFileId)
            {
              if (Rhino.UI.RuiEnvironment.FileCollection.FileIndex(ruiFileId) < 0)
              {
                // file id is not used by any other loaded file
                if (Rhino.UI.RuiEnvironment.LibraryFileCollection.FileIndex(ruiFileId) < 0)
                {
                  m_file_id = ruiFileId;
                }
              }
            }
          }
        }

        // get id of plug-in associated with file
        Rhino.UI.XML.StringParse.TryGetAttributeGuid(node, "plug_in_guid", out m_plugin_id);

        // check if plug-in associated with the file can be located
        if (LoadFileValidatePlugIn)
        {
          if (!m_plugin_id.Equals(Guid.Empty))
          {
            bool loaded; bool loadProtected;
            bool found = Rhino.PlugIns.PlugIn.PlugInExists(m_plugin_id, out loaded, out loadProtected);
            if (!found)
            {
              throw new System.ApplicationException(string.Format(Rhino.UI.Localization.LocalizeString("The plug-in {0} associated with this file is not found",113), m_plugin_id.ToString().ToUpper()));
            }
            if (loadProtected && !loaded)
            {
              throw new System.ApplicationException(string.Format(Rhino.UI.Localization.LocalizeString("The plug-in {0} associated with this file is load protected", 114), m_plugin_id.ToString().ToUpper()));
            }
          }
        }

        {
          // The current value is the default, so a missing localize attribute leaves Localize
          // unchanged.
          bool localize = Localize;
          // get localization flag
          Rhino.UI.XML.StringParse.GetNodeAttributeBool(node, "localize", ref localize);
          Localize = localize;
        }
        Rhino.UI.XML.StringParse.GetNodeAttributeUInt(node, "default_language_id", ref m_default_locale);
        Rhino.UI.XML.StringParse.GetNodeAttributeInt(node, "dpi_scale", ref m_read_dpi_scale);

        var ruiSettings = Rhino.UI.Controls.RuiSettings.SideBar1;
        // The file's sidebar group is used only when no sidebar settings exist yet, or both of
        // their ids are empty; saved user settings are never overridden.
        if ((ruiSettings == null || (ruiSettings.GuidFile == Guid.Empty && ruiSettings.GuidGroup == Guid.Empty)) && Rhino.UI.XML.StringParse.TryGetAttributeGuid(node, "sidebar_one", out var sidebarGroupId) && sidebarGroupId != Guid.Empty)
        {
          var currentSidebarControl = RhinoXmlUiRuiManager.Sidebar1;
          if (null == ruiSettings && null != currentSidebarControl)
          {
            // New settings can be built only when a sidebar control already exists; with neither
            // settings nor a control, null is assigned back.
            ruiSettings = new Rhino.UI.Controls.SidebarSaveSettings(currentSidebarControl.Id, ID, sidebarGroupId,  currentSidebarControl.Id == RhinoXmlUiRuiManager.Sidebar1Id);
          }
          else if (null != ruiSettings)
          {
            ruiSettings.GuidFile = ID;
            ruiSettings.GuidGroup = sidebarGroupId;
          }
          Rhino.UI.Controls.RuiSettings.SideBar1 = ruiSettings;
        }

        // Parse the XML file after we have reset all of the settings
        m_LoadScript = null;
        foreach (System.Xml.XmlNode childNode in document.DocumentElement)
        {
          ParseMainCollectionNodes(childNode);
        }
      }
    }

    /// <summary>
    /// Called after checking to make sure version, etc, id, and loading flags
    /// are OK.  Simply makes checks against the collection names.
    /// </summary>
    /// <param name="node"></param>
    private void ParseMainCollectionNodes(System.Xml.XmlNode node)
    {
      if (0 == string.Compare(node.Name, MacroCollection.RuiFileNodeName, StringComparison.Ordinal))
      {
        // Do not ignore library macros
        // This is designed to allow library files to have macros
        m_MacroCollection = MacroCollection.CreateFromXmlNode(this, node);
      }
      else if (0 == string.Compare(node.Name, Rhino.UI.MenuCollection.RuiFileNodeName(false), StringComparison.Ordinal))
      {
        if (!IsLibraryFile)
          m_MenuCollection = Rhino.UI.MenuCollection.CreateFromXmlNode(this, node, false);
      }
      else if (0 == string.Compare(node.Name, Rhino.UI.MenuCollection.RuiFileNodeName(true), StringComparison.Ordinal))
      {
        if (!IsLibraryFile)
          m_ExtendRhinoMenus = Rhino.UI.MenuCollection.CreateFromXmlNode(this, node, true);
      }
      else if (0 == string.Compare(node.Name, ToolBarCollection.RuiFileNodeName, StringComparison.Ordinal))
      {
        if (!IsLibraryFile)
          m_ToolBarCollection = ToolBarCollection.CreateFromXmlNode(this, node);
      }
      else if (0 == string.Compare(node.Name, Rhino.UI.ToolBarGroupCollection.RuiFileNodeName, StringComparison.Ordinal))
      {
        if (!IsLibraryFile)
          m_ToolBarGroupCollection = Rhino.UI.ToolBarGroupCollection.CreateFromXmlNode(this, node);
      }
      else if (0 == string.Compare(node.Name, "scripts", StringComparison.Ordinal))
      {
        m_LoadScript = node.InnerText;
      }
      else if (0 == string.Compare(node.Name, BitmapCollections.RuiFileNodeName, StringComparison.Ordinal))
      {
        m_bitmap_sets = BitmapCollections.CreateFromXmlNode(this, node);
      }
    }

    public bool IsReadingFile { get; private set; }


    /// <summary>
    /// The getter ORs this file's own flag with the macro, menu, group and toolbar flags, so
    /// reading it creates any of those collections not yet created. Setting false clears all of
    /// them, setting true sets only the own flag, and setting true while reading is ignored.
    /// </summary>
    public bool IsModified
    {
      get
      {
        return (Macros.IsModified || Menus.IsModified || ToolBarGroups.IsModified || ToolBars.IsModified || m_bIsModified) ;
      }
      set
      {
        if ( value && IsReadingFile )
        {
          // so the modified flag doesn't stay set after clearing it while reading the file
          return;
        }
        m_bIsModified = value;

        if (!value)
        {
          Macros.IsModified = false;
          Menus.IsModified = false;
          ToolBarGroups.IsModified = false;
          ToolBars.IsModified = false;
        }

      }
    }

    bool Localize { get; set; }

    /// <summary>
    /// This and the other collection properties create an empty collection bound to this file on
    /// first access, so callers never get null.
    /// </summary>
    internal MacroCollection Macros
    {
      get
      {
        return m_MacroCollection ?? (m_MacroCollection = new MacroCollection(this));
      }
    }

    internal Rhino.UI.MenuCollection Menus
    {
      get
      {
        return m_MenuCollection ?? (m_MenuCollection = new Rhino.UI.MenuCollection(this, false));
      }
    }

    internal Rhino.UI.MenuCollection ExtendRhinoMenus
    {
      get
      {
        return m_ExtendRhinoMenus ?? (m_ExtendRhinoMenus = new Rhino.UI.MenuCollection(this, true));
      }
    }

    internal Rhino.UI.ToolBarGroupCollection ToolBarGroups
    {
      get
      {
        return m_ToolBarGroupCollection ?? (m_ToolBarGroupCollection = new Rhino.UI.ToolBarGroupCollection(this));
      }
    }
    internal ToolBarCollection ToolBars
    {
      get
      {
        return m_ToolBarCollection ?? (m_ToolBarCollection = new ToolBarCollection(this));
      }
    }
    internal BitmapCollections Bitmaps
    {
      get
      {
        return m_bitmap_sets ?? (m_bitmap_sets = new BitmapCollections(this));
      }
    }

    /// <summary>
    /// Owns a temp path for the length of a using block: Dispose deletes the file if it still
    /// exists and reports any failure without throwing, so disposal cannot hide the save result.
    /// </summary>
    class TempFileHelper : IDisposable
    {
      public TempFileHelper(string fileName)
      {
        FileName = fileName;
      }

      public string FileName { get; private set; }

      public void Dispose()
      {
        try
        {
          if (System.IO.File.Exists(FileName))
            System.IO.File.Delete(FileName);
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
    }
    #endregion
  }
}
