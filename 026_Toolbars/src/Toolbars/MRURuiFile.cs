/*
 * Keeps a most-recently-used toolbar as its own RUI file. When a button from another loaded RUI
 * file is used, AddMRUToolbarItem copies it, with its macros and images, to the front of a single
 * toolbar, or moves an existing copy to the front, and keeps at most 20 buttons. Two dictionaries
 * map each copied button and macro back to its source file and item. MRUInitialize reads them from
 * a companion ".dictionary" XML file, and MRUSave writes them back. Handlers on source toolbars
 * and source macro collections carry later edits of the originals into the copies. Deletion
 * handlers on this file's own toolbar and macros drop the matching macros, bitmaps and dictionary
 * entries.
 */
namespace Toolbars
{
  using Rhino.UI;
  using Rhino.UI.Controls.Internal;
  using Rhino.UI.Generic;
  using Rhino.UI.XML;
  using SD = System.Drawing;
  using SDI = System.Drawing.Imaging;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Text;
  using System.Windows.Forms;
  using System.Xml;

  sealed class MRURuiFile : RuiFile
  {
    /// <summary>
    /// AddMRUToolbarItem compares a clicked button's file ID with this value to tell whether the
    /// button is already one of the MRU copies.
    /// </summary>
    public static readonly Guid MRUFileID = new Guid("{F0563424-62A6-4d2c-BD8B-151A6976D34B}");

    /// <summary>
    /// Maximum number of buttons on the MRU toolbar; surplus buttons are deleted from the end after
    /// each new button is added at the front.
    /// </summary>
    const int MaxMRUItems = 20;
    static readonly Guid MRUGroupID = new Guid("{F1113449-DA7D-4b08-A3E8-436CA39FBBB2}");
    static readonly Guid MRUToolBarID = new Guid("{D633DD21-70B6-49ee-986F-0DB60110F931}");

    /// <summary>
    /// Key is the ID of a button on the MRU toolbar; the value holds the source file, source
    /// toolbar and source button IDs it was copied from.
    /// </summary>
    readonly Dictionary<Guid, MRUToolBarItem> m_MruToolBarDictionary = new Dictionary<Guid, MRUToolBarItem>();
    /// <summary>
    /// Key is the ID of a macro in this file; the value holds the source file and source macro IDs.
    /// </summary>
    readonly Dictionary<Guid, MRUItem> m_MruMacroDictionary = new Dictionary<Guid, MRUItem>();
    /// <summary>
    /// Source file IDs whose Macros.ItemModified event already has a handler, so each file is
    /// subscribed only once.
    /// </summary>
    readonly List<Guid> m_MruFileEventList = new List<Guid>();

    public MRURuiFile()
    : base(false)
    {
      m_file_id = MRUFileID;
      // The file lives under Rhino's data folder, or under the roaming application data folder
      // when Rhino returns no path.
      string path = Rhino.ApplicationSettings.FileSettings.GetDataFolder(true);
      if ( string.IsNullOrEmpty(path) )
        path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      // For example, <data>\UI\System\$$MRU_Tool_Bar$$.rui; the dictionary file is this same path
      // with ".dictionary" added.
      m_filename = System.IO.Path.Combine(path, @"UI", "System", @"$$MRU_Tool_Bar$$.rui");
      m_filealias = @"$$MRU_Tool_Bar$$";
    }

    void Clear()
    {
      // Deletes from the end so the remaining indexes stay valid while each collection shrinks to
      // empty.
      while ( this.ToolBarGroups.Count > 0 )
        this.ToolBarGroups.DeleteItem(this.ToolBarGroups.Count - 1);
      while ( this.ToolBars.Count > 0 )
        this.ToolBars.DeleteItem(this.ToolBars.Count - 1);
      while ( this.Macros.Count > 0 )
        this.Macros.DeleteItem(this.Macros.Count - 1);
      this.Bitmaps.Clear();
    }

    void CreateDefaultItems()
    {
      // Builds one empty toolbar and one floating, visible group with a single tab showing that
      // toolbar, docked to the MRU sidebar.
      Clear();

      //Create ToolBar
      ToolBar tool_bar = new ToolBar();
      tool_bar.m_Guid = MRUToolBarID;
      tool_bar.TextString = Rhino.UI.Localization.LocalizeString("MRU Tool Bar", 314);
      this.ToolBars.AddItem(tool_bar);
      tool_bar.Dispose();

      //Create ToolBarGroup
      ToolBarGroup tool_bar_group = new ToolBarGroup();
      tool_bar_group.m_Guid = MRUGroupID;
      tool_bar_group.IsFloating = true;
      tool_bar_group.Visible = true;
      tool_bar_group.HideSingleTab = true;
      tool_bar_group.TextString = Rhino.UI.Localization.LocalizeString("MRU Group", 315);
      tool_bar_group.DockBarId = RhinoXmlUiRuiManager.SidebarMRUID;

      //Create ToolBarGroupItem
      var tool_bar_group_item = new Rhino.UI.ToolBarGroupItem();
      tool_bar_group_item.CreateID();
      tool_bar_group_item.ToolBarID = MRUToolBarID;
      // The single tab is made the active one, so the group shows the MRU toolbar; HideSingleTab
      // suppresses the tab strip for it.
      tool_bar_group.ActiveGroupItem = tool_bar_group_item.ID;
      tool_bar_group.AddItem(tool_bar_group_item);
      tool_bar_group_item.Dispose();

      //Add ToolBarGroup to collection and dispose of it
      this.ToolBarGroups.AddItem(tool_bar_group);
      tool_bar_group.Dispose();
    }

    private static void ReadAndParseXmlFile(string filename, Action<XmlNode> parseFunction)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        // A null resolver keeps the document from fetching external DTDs or entities.
        doc.XmlResolver = null;
        doc.Load(filename);

        // The root element and any sibling nodes after it are each passed to parseFunction.
        XmlNode node = doc.DocumentElement;
        while ( node != null )
        {
          parseFunction(node);
          node = node.NextSibling;
        }
      }
      catch ( Exception ex )
      {
        // Any failure, including a missing file, malformed XML or an exception thrown by
        // parseFunction, is reported rather than rethrown, so loading continues with whatever was
        // parsed.
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    public void MRUInitialize()
    {
      Clear();

      // Order matters: bad buttons are removed before the dictionary is parsed, because a
      // dictionary entry is accepted only if its button is still on the toolbar.
      LoadFile(m_filename, false, false);
      RemoveBadItemsFromMru();
      // If the saved file lacks the MRU toolbar or group, defaults are created and the dictionary
      // file is not read.
      if ( (MRUToolBar == null) || (MRUToolBarGroup == null) )
      {
        CreateDefaultItems();
      }
      else
      {
        // Only the known group and toolbar IDs are kept; anything else loaded from the file is
        // deleted, iterating backwards so indexes stay valid.
        ReadAndParseXmlFile((m_filename + ".dictionary"), MRUParseDictionary);

        //remove any extra toolbargroup entries
        for ( int i = ToolBarGroups.Count - 1 ; i >= 0 ; i-- )
          if ( ToolBarGroups.Item(i).ID != MRUGroupID )
            this.ToolBarGroups.DeleteItem(i);

        //remove any extra toolbar entries
        for ( int i = ToolBars.Count - 1 ; i >= 0 ; i-- )
          if ( ToolBars.Item(i).ID != MRUToolBarID )
            this.ToolBars.DeleteItem(i);
      }

      //Add delete item event handlers to trap deletions of MRU items
      if ( MRUToolBar != null )
        MRUToolBar.ItemDeleted += new ItemWithSubItems<ToolBar, ToolBarItem>.ItemEventHandler(this.ToolBar_ItemDeleted);
      // This handler runs for every macro deletion in this file, including deletions triggered by
      // ToolBar_ItemDeleted and by the pruning in MRUWriteEvent.
      Macros.ItemDeleted += new Rhino.UI.Generic.Collection<Macro>.ItemEventHandler(this.Macros_ItemDeleted);

      //Assign MRU tool bar to sidebar
      if ( RhinoXmlUiRuiManager.SidebarMRU != null )
      {
        // The sidebar embeds this file's group and toolbar, so changes to them appear in the
        // sidebar.
        RhinoXmlUiRuiManager.SidebarMRU.GroupControl.EmbeddedToolBarGroup = MRUToolBarGroup;
        RhinoXmlUiRuiManager.SidebarMRU.GroupControl.ToolBarControl.EmbeddedToolBar = MRUToolBar;
      }
    }

    /// <summary>
    /// Keeps the first button for each (left macro ID, right macro ID) pair. Null buttons, buttons
    /// with neither macro, and later duplicates are deleted. For example, A(L1,R1), B(no macros),
    /// C(L1,R1) leaves only A.
    /// </summary>
    void RemoveBadItemsFromMru()
    {
      //Remove empty items and duplicate macro pairs from the MRU
      if ( MRUToolBar != null )
      {
        ToolBar tool_bar = MRUToolBar;
        HashSet<Tuple<Guid, Guid>> macro_pairs = new HashSet<Tuple<Guid, Guid>>();
        int count = tool_bar.Count;
        for ( int i = 0 ; i < count ; i++ )
        {
          bool remove_me = true;
          var item = tool_bar[i];
          if ( item != null )
          {
            if ( item.LeftMacro != null || item.RightMacro != null )
            {
              var pair = new Tuple<Guid, Guid>(item.LeftMacroId, item.RightMacroId);
              if ( !macro_pairs.Contains(pair) )
              {
                remove_me = false;
                macro_pairs.Add(pair);
              }
            }
          }

          if ( remove_me )
          {
            // After a deletion the next button shifts into slot i, so i and count are both
            // decremented to examine it and to stop at the new end.
            tool_bar.DeleteItem(i);
            i--;
            count--;
          }
        }
      }
    }

    public void MRUParseDictionary(XmlNode node)
    {
      // The root element name is matched case-insensitively; other root siblings are ignored.
      if ( string.Compare("MRU_Dictionaries", node.Name, true) == 0 )
        NodeIterator.IterateSiblings(node.FirstChild, MRUParseDictionaryNodes);
    }

    void MRUParseDictionaryNodes(XmlNode node)
    {
      var first = node.FirstChild;
      // Dictionary elements with no children are skipped.
      if ( first == null )
        return;

      if ( string.Compare(node.Name, "ToolBarDictionary", true) == 0 )
        NodeIterator.IterateSiblings(first, MRUParseToolBarDictionary);
      else if ( string.Compare(node.Name, "MacroDictionary", true) == 0 )
        NodeIterator.IterateSiblings(first, MRUParseMacroDictionary);
    }

    /// <summary>
    /// An entry is accepted only when all four attributes parse to non-empty GUIDs, its id is not
    /// already present and is still a button on the MRU toolbar, and the source file is loaded and
    /// contains the source toolbar.
    /// </summary>
    void MRUParseToolBarDictionary(XmlNode node)
    {
      if ( string.Compare("Entry", node.Name, true) == 0 )
      {
        Guid id = Guid.Empty;
        Guid guid_file = Guid.Empty;
        Guid guid_tool_bar = Guid.Empty;
        Guid guid_tool_bar_item = Guid.Empty;

        if ( StringParse.GetNodeAttributeGuid(node, "id", ref id)
        && id != Guid.Empty
        && !m_MruToolBarDictionary.ContainsKey(id)
        && MRUToolBar.IndexOf(id) >= 0
        && StringParse.GetNodeAttributeGuid(node, "file_id", ref guid_file)
        && guid_file != Guid.Empty
        && StringParse.GetNodeAttributeGuid(node, "tool_bar_id", ref guid_tool_bar)
        && guid_tool_bar != Guid.Empty
        && StringParse.GetNodeAttributeGuid(node, "item_id", ref guid_tool_bar_item)
        && guid_tool_bar_item != Guid.Empty
        )
        {
          var src_file = RuiEnvironment.FileCollection.File(guid_file);
          if ( src_file != null )
          {
            var src_tool_bar = src_file.ToolBars.ItemFrom(guid_tool_bar);
            if ( src_tool_bar != null )
            {
              // This check runs before the Add below, so only the first entry for each source
              // toolbar subscribes its handler.
              if ( MRUToolBarFromSourceItem(src_tool_bar) == null )
                src_tool_bar.ItemModified += MRUSrcToolBar_ItemModified;
              m_MruToolBarDictionary.Add(id, new MRUToolBarItem(guid_file, guid_tool_bar, guid_tool_bar_item));
            }
          }
        }
      }
    }

    void MRUParseMacroDictionary(XmlNode node)
    {
      if ( string.Compare("Entry", node.Name, true) == 0 )
      {
        Guid id = Guid.Empty;
        Guid guid_file = Guid.Empty;
        Guid guid_macro = Guid.Empty;

        // A macro entry is accepted only when its GUIDs are non-empty, its id is new and names a
        // macro in this file, and the source file is loaded.
        if ( StringParse.GetNodeAttributeGuid(node, "id", ref id)
        && id != Guid.Empty
        && !m_MruMacroDictionary.ContainsKey(id)
        && Macros.IndexOf(id) >= 0
        && StringParse.GetNodeAttributeGuid(node, "file_id", ref guid_file)
        && guid_file != Guid.Empty
        && StringParse.GetNodeAttributeGuid(node, "item_id", ref guid_macro)
        && guid_macro != Guid.Empty
        )
        {
          var src_file = RuiEnvironment.FileCollection.File(guid_file);
          if ( src_file != null )
          {
            if ( !m_MruFileEventList.Contains(guid_file) )
            {
              src_file.Macros.ItemModified += MRUSrcMacros_ItemModified;
              m_MruFileEventList.Add(guid_file);
            }
            m_MruMacroDictionary.Add(id, new MRUItem(guid_file, guid_macro));
          }
        }
      }
    }

    void ToolBar_ItemDeleted(ToolBar sender, int index, ToolBarItem item)
    {
      // Only buttons tracked in the toolbar dictionary are handled; their macros are deleted,
      // which in turn runs Macros_ItemDeleted to drop bitmaps and macro entries.
      if ( item != null && m_MruToolBarDictionary.ContainsKey(item.ID) )
      {
        //Just marshall macro stuff because we likely won't refresh toolbar
        Macro left_macro = item.LeftMacro;
        Macro right_macro = item.RightMacro;
        if ( left_macro != null || right_macro != null )
        {
          // When both sides use the same macro it is deleted only once.
          bool left_eq_right = (left_macro != null) && (right_macro != null) && (left_macro.ID == right_macro.ID);
          if ( left_macro != null )
            this.Macros.DeleteItem(left_macro.ID);
          if ( !left_eq_right && (right_macro != null) )
            this.Macros.DeleteItem(right_macro.ID);
        }

        m_MruToolBarDictionary.Remove(item.ID);
      }
    }

    void Macros_ItemDeleted(Rhino.UI.Generic.Collection<Macro> sender, int index, Macro item)
    {
      if ( item != null )
      {
        // The macro's image goes with it, so bitmaps of deleted MRU macros are removed from this
        // file.
        if ( Guid.Empty != item.BitmapId )
          this.Bitmaps.DeleteItem(item.BitmapId);

        if ( m_MruMacroDictionary.ContainsKey(item.ID) )
          m_MruMacroDictionary.Remove(item.ID);
      }
    }

    /// <summary>
    /// Linear search for any entry whose source file and toolbar match src; callers use it to avoid
    /// subscribing to the same source toolbar twice.
    /// </summary>
    private MRUToolBarItem MRUToolBarFromSourceItem(ToolBar src)
    {
      if ( src != null )
        foreach ( var pair in m_MruToolBarDictionary )
          if ( pair.Value.Equals(src) )
            return pair.Value;
      return null;
    }

    /// <summary>
    /// Matches only on the source button ID and returns the key of the first matching MRU button
    /// through item_id, or Guid.Empty and null when none matches.
    /// </summary>
    private MRUToolBarItem MRUToolBarItemFromSourceItem(ToolBarItem tool_bar_source_item, out Guid item_id)
    {
      item_id = Guid.Empty;
      if ( tool_bar_source_item != null )
      {
        foreach ( var pair in m_MruToolBarDictionary )
        {
          if ( pair.Value.ItemID == tool_bar_source_item.ID )
          {
            item_id = pair.Key;
            return pair.Value;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Matches on both source file and source macro ID; item_id receives the MRU macro's ID, or
    /// Guid.Empty when there is no match.
    /// </summary>
    private MRUItem MRUMacroItemFromSourceItem(Macro src, out Guid item_id)
    {
      item_id = Guid.Empty;
      if ( src != null )
      {
        foreach ( var pair in m_MruMacroDictionary )
        {
          if ( pair.Value.Equals(src) )
          {
            item_id = pair.Key;
            return pair.Value;
          }
        }
      }
      return null;
    }

    public void AddMRUToolbarItem(ToolBarItem mru_item_src)
    {
      if ( mru_item_src == null )
        return;
      var mru_tbar = MRUToolBar;
      if ( mru_tbar == null )
        return;

      //create new button item from button clicked
      ToolBarItem mru_item = mru_item_src.Clone();
      if ( mru_item != null && mru_item.File != null )
      {
        // The copy is unlinked so it does not follow a linked toolbar of its source.
        mru_item.LinkedToolBarId = Guid.Empty;
        mru_item.LinkStyle = ToolbarItemLinkStyle.Unlinked;

        //Gets associated MRU source item
        bool is_from_this_file = (MRURuiFile.MRUFileID == mru_item_src.File.ID);
        Guid tbar_item_id = is_from_this_file ? mru_item_src.ID : Guid.Empty;
        MRUToolBarItem item;
        if ( is_from_this_file )
          m_MruToolBarDictionary.TryGetValue(mru_item_src.ID, out item);
        else
          item = MRUToolBarItemFromSourceItem(mru_item, out tbar_item_id);

        // A button from this file with no dictionary entry matches neither branch, so nothing
        // happens.
        if ( item == null && !is_from_this_file )
        {
          //To generate a new MRU item
          Guid[,] macros = ImportToolBarItemFromOtherFile(mru_item);
          // The result is an n-by-2 array: column 0 holds the macro ID and column 1 the library
          // ID, with row 0 for left and row 1 for right. Length counts every cell, so the row
          // count is read with GetLength(0).
          if ( macros != null && macros.Length > 0 )
          {
            // The copy gets a fresh ID so it cannot collide with existing MRU buttons.
            mru_item.CreateID();
            mru_item.m_ImportedFromFile = mru_item.File.ID;
            mru_item.m_ImportedFromItem = mru_item.ID;
            // NewItemName may change the text to keep button names distinct on the MRU toolbar.
            mru_item.TextString = mru_tbar.NewItemName(mru_item.TextString);  //may alter item name !!

            mru_item.LeftMacroId = macros[0, 0];
            mru_item.LeftMacroLibraryId = macros[0, 1];
            // PushMacroID is reached only when both rows exist, so a one-row result records no
            // macro dictionary entries here.
            if ( macros.GetLength(0) > 1 )
            {
              mru_item.RightMacroId = macros[1, 0];
              mru_item.RightMacroLibraryId = macros[1, 1];

              PushMacroID(mru_item.LeftMacroId, mru_item_src.File.ID, mru_item_src.LeftMacroId);
              PushMacroID(mru_item.RightMacroId, mru_item_src.File.ID, mru_item_src.RightMacroId);
            }

            //Add new button to ToolBar
            int new_index = mru_tbar.AddItemAtIndex(mru_item, 0);
            // The ID is read before Dispose so it can key the dictionary entry.
            Guid new_id = mru_item.ID;
            mru_item.Dispose();

            if ( new_index >= 0 )
            {
              if ( MRUToolBarFromSourceItem(mru_item_src.ParentItem) == null && mru_item_src.ParentItem != null )
                mru_item_src.ParentItem.ItemModified += MRUSrcToolBar_ItemModified;

              // Keyed by the new MRU button's ID; a source button without a parent toolbar records
              // Guid.Empty as its toolbar ID.
              m_MruToolBarDictionary.Add(new_id, new MRUToolBarItem(mru_item_src.File.ID, ((mru_item_src.ParentItem == null) ? Guid.Empty : mru_item_src.ParentItem.ID), mru_item_src.ID));
              if ( !m_MruFileEventList.Contains(mru_item_src.File.ID) )
              {
                mru_item_src.File.Macros.ItemModified += MRUSrcMacros_ItemModified;
                m_MruFileEventList.Add(mru_item_src.File.ID);
              }

              //Remove old buttons from the end of the list
              while ( mru_tbar.Count > MRURuiFile.MaxMRUItems )
                mru_tbar.DeleteItem(mru_tbar.Count - 1);
            }
          }
        }
        else if ( item != null )
        {
          //To move the MRU item to top
          int index = mru_tbar.IndexOf(tbar_item_id);
          // IndexOf gives -1 when the button is missing and 0 when it is already first; only a
          // later position is moved.
          if ( index > 0 )
            mru_tbar.MoveItemToIndex(index, 0);
        }
      }
    }

    /// <summary>
    /// Creates the folder if needed and saves the .rui file. Only on success does it back up the
    /// current dictionary to "_bak", overwriting an older backup, and write a new one. A failed
    /// backup is reported but does not stop the write.
    /// </summary>
    internal void MRUSave()
    {
      try
      {
        var dir = new DirectoryInfo(FileFolder);
        if ( !dir.Exists )
          dir.Create();

        if ( SaveFile(true, true) )
        {
          string dictionary_filename = m_filename + ".dictionary";

          //First backup existing dictionary file
          if ( File.Exists(dictionary_filename) )
          {
            try
            {
              File.Copy(dictionary_filename, (dictionary_filename + "_bak"), true);
            }
            catch ( System.Exception ex )
            {
              Rhino.Runtime.HostUtils.ExceptionReport(ex);
            }
          }

          //Write new dictionary file
          FileWriter.WriteNew(m_filename + ".dictionary", Encoding.UTF8, MRUWriteEvent);
        }
      }
      catch ( System.Exception ex )
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Writes MRU_Dictionaries version 1.0 with ToolBarDictionary and MacroDictionary sections of
    /// Entry elements, skipping entries whose MRU button or macro no longer exists.
    /// </summary>
    void MRUWriteEvent(XmlWriter writer)
    {
      writer.WriteStartElement("MRU_Dictionaries");
      writer.WriteAttributeString("major_ver", "1");
      writer.WriteAttributeString("minor_ver", "0");

      //Write out tool bar items dictionary
      writer.WriteStartElement("ToolBarDictionary");

      foreach ( var pair in m_MruToolBarDictionary )
      {
        if ( MRUToolBar.IndexOf(pair.Key) >= 0 )
        {
          writer.WriteStartElement("Entry");
          writer.WriteAttributeString("id", pair.Key.ToString());
          writer.WriteAttributeString("file_id", pair.Value.FileID.ToString());
          writer.WriteAttributeString("tool_bar_id", pair.Value.ToolBarID.ToString());
          writer.WriteAttributeString("item_id", pair.Value.ItemID.ToString());
          writer.WriteEndElement();
        }
      }
      writer.WriteEndElement();


      //Remove unwanted macros
      List<Guid> macro_id_list = new List<Guid>();
      for ( int i = 0 ; i < ToolBars.Count ; i++ )
      {
        ToolBar tbar = ToolBars.Item(i);
        for ( int j = 0 ; j < tbar.Count ; j++ )
        {
          ToolBarItem tbari = tbar.ItemFrom(j);
          if ( Guid.Empty != tbari.LeftMacroId && !macro_id_list.Contains(tbari.LeftMacroId) )
            macro_id_list.Add(tbari.LeftMacroId);

          if ( Guid.Empty != tbari.RightMacroId && !macro_id_list.Contains(tbari.RightMacroId) )
            macro_id_list.Add(tbari.RightMacroId);
        }
      }
      // Iterates backwards so deleting a macro does not skip the next one.
      for ( int i = Macros.Count - 1 ; i >= 0 ; i-- )
        if ( !macro_id_list.Contains(Macros.Item(i).ID) )
          Macros.DeleteItem(Macros.Item(i).ID);

      //Write out macro dictionary
      writer.WriteStartElement("MacroDictionary");

      foreach ( var pair in m_MruMacroDictionary )
      {
        if ( Macros.IndexOf(pair.Key) >= 0 )
        {
          writer.WriteStartElement("Entry");
          writer.WriteAttributeString("id", pair.Key.ToString());
          writer.WriteAttributeString("file_id", pair.Value.FileID.ToString());
          writer.WriteAttributeString("item_id", pair.Value.ItemID.ToString());
          writer.WriteEndElement();
        }
      }
      writer.WriteEndElement();

      writer.WriteEndElement();   //Close MRU_Dictionaries tag
    }

    void PushMacroID(Guid macro, Guid file, Guid id)
    {
      // The first mapping recorded for an MRU macro wins; an empty source ID records nothing.
      if ( Guid.Empty != id && !m_MruMacroDictionary.ContainsKey(macro) )
        m_MruMacroDictionary.Add(macro, new MRUItem(file, id));
    }

    /// <summary>
    /// Reacts to an edit of a source button. It finds the MRU copy, clones it, and copies the
    /// button type, text and display style. For each side whose macro object changed, it relinks to
    /// an existing MRU macro copy or imports a new one, then replaces the copy on the MRU toolbar.
    /// </summary>
    private void MRUSrcToolBar_ItemModified(ToolBar sender, ToolBarItem oldItem, ToolBarItem newItem)
    {
      Guid toolbar_id;
      var item = MRUToolBarItemFromSourceItem(newItem, out toolbar_id);
      if ( item != null )
      {
        ToolBar mru_tbar = MRUToolBar;
        if ( mru_tbar != null )
        {
          ToolBarItem old_item = mru_tbar.ItemFrom(toolbar_id);
          if ( old_item != null )
          {
            ToolBarItem itemNew = old_item.Clone();
            if ( itemNew != null )
            {
              //ToolBarItem properties
              itemNew.ButtonType = newItem.ButtonType;
              if ( itemNew.ButtonText != null )
                itemNew.ButtonText.CopyFrom(newItem.ButtonText);
              itemNew.DisplayStyle = newItem.DisplayStyle;
              itemNew.DisplayStyleFromParent = newItem.DisplayStyleFromParent;

              //ToolBarItem macros
              var left_right = new[] { oldItem.LeftMacro, newItem.LeftMacro, oldItem.RightMacro, newItem.RightMacro };
              for ( int i = 0 ; i < 2 ; i++ )
              {
                // The same macro object on both sides means that side is unchanged and keeps its
                // current MRU macro.
                if ( !ReferenceEquals(left_right[i * 2], left_right[(i * 2) + 1]) )
                {
                  //Reset macro id for left (i==0) or right (1) macros
                  if ( i < 1 )
                    itemNew.LeftMacroId = Guid.Empty;
                  else
                    itemNew.RightMacroId = Guid.Empty;

                  // If the new side has no macro, the ID stays Guid.Empty and that side of the
                  // copy is cleared.
                  if ( left_right[i * 2 + 1] != null )
                  {
                    Guid mru_id;
                    var mru_file_item = MRUMacroItemFromSourceItem(left_right[i * 2 + 1], out mru_id);
                    if ( mru_file_item == null )
                    {
                      //To generate a new MRU macro item
                      Macro mru_item = left_right[i * 2 + 1].Clone();
                      mru_item.CreateID();

                      //Create mru macro's image
                      if ( Guid.Empty != left_right[i * 2 + 1].BitmapId )
                      {
                        var bitmap16 = left_right[i * 2 + 1].File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, left_right[i * 2 + 1].BitmapId);
                        var bitmap24 = left_right[i * 2 + 1].File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Medium, left_right[i * 2 + 1].BitmapId);
                        var bitmap32 = left_right[i * 2 + 1].File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Large, left_right[i * 2 + 1].BitmapId);
                        // An image is added to this file only when all three sizes can be
                        // extracted from the source file.
                        if ( (bitmap16 != null) && (bitmap24 != null) && (bitmap32 != null) )
                          mru_item.BitmapId = this.Bitmaps.AddItem(bitmap16, bitmap24, bitmap32);
                      }

                      //Add new macro to ToolBar
                      var new_macro = Macros.ItemFrom(Macros.AddItem(mru_item));
                      // If the macro cannot be retrieved after adding, that side stays empty.
                      if ( new_macro != null )
                      {
                        PushMacroID(new_macro.ID, left_right[i * 2 + 1].File.ID, left_right[i * 2 + 1].ID);
                        if ( i < 1 )
                          itemNew.LeftMacroId = new_macro.ID;
                        else
                          itemNew.RightMacroId = new_macro.ID;
                      }
                    }
                    else
                    {
                      //To re-link the MRU item
                      if ( i < 1 )
                        itemNew.LeftMacroId = mru_id;
                      else
                        itemNew.RightMacroId = mru_id;
                    }
                  }
                }
              }

              //Modify MRU Tool Bar
              mru_tbar.ModifyItem(toolbar_id, itemNew);
              // The sidebar is redrawn only when it exists and is visible.
              if ( (RhinoXmlUiRuiManager.SidebarMRU != null) && RhinoXmlUiRuiManager.SidebarMRU.IsVisible )
                Utilities.RefreshControl(RhinoXmlUiRuiManager.SidebarMRU.GroupControl.ToolBarControl);
            }
          }
        }
      }
    }

    /// <summary>
    /// Reacts to an edit of a source macro that has an MRU copy, updating that copy's script and
    /// the images in its existing bitmap slot.
    /// </summary>
    void MRUSrcMacros_ItemModified(Rhino.UI.Generic.Collection<Macro> sender, Macro old_item, Macro new_item)
    {
      Guid mru_id;
      var item = MRUMacroItemFromSourceItem(new_item, out mru_id);
      if ( item != null )
      {
        var existing_item = Macros.ItemFrom(mru_id);
        if ( existing_item != null )
        {
          var macro_new = existing_item.Clone();
          if ( macro_new != null )
          {
            //Copy new script for the macro if different
            if ( string.Compare(old_item.Script, new_item.Script, false) != 0 )
              macro_new.Script = new_item.Script;

            //Update existing macro's images
            var bitmap16 = new_item.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, new_item.BitmapId);
            if ( bitmap16 != null )
              this.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Small, existing_item.BitmapId, bitmap16);
            var bitmap24 = new_item.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Medium, new_item.BitmapId);
            if ( bitmap24 != null )
              this.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Medium, existing_item.BitmapId, bitmap24);
            var bitmap32 = new_item.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Large, new_item.BitmapId);
            if ( bitmap32 != null )
              this.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Large, existing_item.BitmapId, bitmap32);

            //Modify existing Macro
            this.Macros.ModifyItem(mru_id, macro_new);
            macro_new.Dispose();
            if ( (RhinoXmlUiRuiManager.SidebarMRU != null) && RhinoXmlUiRuiManager.SidebarMRU.IsVisible )
              Utilities.RefreshControl(RhinoXmlUiRuiManager.SidebarMRU.GroupControl.ToolBarControl);
          }
        }
      }
    }

    public ToolBar MRUToolBar
    {
      // Null when the toolbar is missing, which MRUInitialize uses to decide whether to create
      // defaults.
      get { return this.ToolBars.ItemFrom(MRUToolBarID); }
    }

    public ToolBarGroup MRUToolBarGroup
    {
      get { return this.ToolBarGroups.ItemFrom(MRUGroupID); }
    }

    /// <summary>
    /// Adds the source toolbar ID; Equals(ToolBar) matches a toolbar by source file ID and toolbar
    /// ID.
    /// </summary>
    private class MRUToolBarItem : MRUItem
    {
      public MRUToolBarItem(Guid guid_source_file, Guid guid_source_tool_bar, Guid guid_source_tool_bar_item)
        : base(guid_source_file, guid_source_tool_bar_item)
      {
        this.ToolBarID = guid_source_tool_bar;
      }

      public bool Equals(ToolBar item)
      {
        return (item != null) && (item.File != null) && (item.File.ID == base.FileID) && (item.ID == this.ToolBarID);
      }

      public Guid ToolBarID { get; private set; }
    }

    /// <summary>
    /// Records a source file ID and a source item ID; Equals(Macro) matches a macro by both.
    /// </summary>
    private class MRUItem
    {
      public MRUItem(Guid guid_source_file, Guid guid_source_tool_bar_item)
      {
        this.FileID = guid_source_file;
        this.ItemID = guid_source_tool_bar_item;
      }

      public virtual bool Equals(Macro item)
      {
        return (item != null) && (item.File != null) && (item.File.ID == this.FileID) && (item.ID == this.ItemID);
      }

      public Guid FileID { get; private set; }

      public Guid ItemID { get; private set; }
    }
  }
}
