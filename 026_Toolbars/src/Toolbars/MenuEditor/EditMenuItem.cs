/*
 * Wraps one entry of a menu being edited. It keeps the interop menu record the entry came from,
 * plus editable macro links, item type and enabled/checked flags. The constructor sorts the record
 * into three origins: built into Rhino, from some RUI file, or from the file being edited. For
 * RUI-file records it then pulls the type, macro ids and flags from the matching MenuItem in that
 * file. Setters that change a value raise IsModified, which also flags the owning sub-menu editor.
 * NewRhinoUiMenuItem turns the edit state back into a MenuItem, and an entry with no record stands
 * for the "click here to add" slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Rhino;

using Rhino.UI;

namespace Toolbars.MenuEditor
{
  class EditMenuItem : IDisposable
  {
    #region static
    /// <summary>
    /// Values compared against m_iCustomMenuType; IncludeInBrowser returns false for any type other
    /// than these three and the types below -1.
    /// </summary>
    const int MenuTypeUndefined = -1;
    const int MenuTypePlugIn = 0;
    const int MenuTypeRuiFile = 6;

    /// <summary>
    /// Built on the first read of AllowedPlugInList and reused after that; every caller gets the
    /// same list instance, so adding to it changes later IncludeInBrowser results.
    /// </summary>
    static List<Guid> g_allowed_plug_in_list;
    public static List<Guid> AllowedPlugInList
    {
      get
      {
        if (null == g_allowed_plug_in_list)
        {
          g_allowed_plug_in_list = new List<Guid>(10);
          g_allowed_plug_in_list.Add(new Guid("1C7A3523-9A8F-4CEC-A8E0-310F580536A7"));
          g_allowed_plug_in_list.Add(new Guid("16592D58-4A2F-401D-BF5E-3B87741C1B1B"));
          g_allowed_plug_in_list.Add(new Guid("3789F0C3-04B5-426C-86B8-083524504A7E"));
        }
        return g_allowed_plug_in_list;
      }
    }
    #endregion

    #region IsFromRuiFile

    /// <summary>
    /// Plug-in records pass only if their file id is in AllowedPlugInList. RUI-file records pass if
    /// they carry no file id or the given fileId. Example: type 6 with m_idFile equal to fileId
    /// gives true, type 6 from another file gives false, and type 3 gives false.
    /// </summary>
    public static bool IncludeInBrowser(InteropWrappers.MRuiCreateMenu rcm, Guid fileId)
    {
      if (rcm == null)
        return false;

      // Any type at or below MenuTypeUndefined is always listed; -1 itself is included.
      if (rcm.m_iCustomMenuType <= MenuTypeUndefined)
        return true;

      if (rcm.m_iCustomMenuType == MenuTypePlugIn && AllowedPlugInList.Contains(rcm.m_idFile))
        return true;

      if (rcm.m_iCustomMenuType == MenuTypeRuiFile && (rcm.m_idFile == Guid.Empty || rcm.m_idFile == fileId))
        return true;
      return false;
    }

    #endregion

    /// <summary>
    /// Layout rectangle stored for the owning control; NewCopyOf copies it as is.
    /// </summary>
    public Rectangle Rect;
    public SubMenuEditorUserControl SubMenu;
    EditMenuItem m_parent;
    System.Windows.Forms.Control m_owner;
    bool m_bIsRhinoItem;
    bool m_bFromEditRuiFile;
    bool m_bFromRuiFile;

    /// <summary>
    /// m_idEditFile is the file open in the editor and is what RuiFileID returns. The macro ids
    /// start empty and are filled from the file's MenuItem in the constructor or through the
    /// setters.
    /// </summary>
    Guid m_idEditFile = Guid.Empty;
    Guid m_idMacroLibrary = Guid.Empty;
    Guid m_idMacro = Guid.Empty;

    /// <summary>
    /// New for each instance, so a copy gets a different ID; NewRhinoUiMenuItem falls back to it
    /// when the record has no menu item id.
    /// </summary>
    Guid m_ID = Guid.NewGuid();
    /// <summary>
    /// A null rcm makes an add item. The origin flags are fixed here. A type-6 record is from a RUI
    /// file, and counts as from the edit file only when idEditFile is non-empty and equals its file
    /// id. Any other non-null record counts as a Rhino item.
    /// </summary>
    public EditMenuItem(EditMenuItem parent, System.Windows.Forms.Control owner, Guid idEditFile, InteropWrappers.MRuiCreateMenu rcm, bool bNewMenuItem)
    {
      m_parent = parent;
      m_owner = owner;
      m_idEditFile = idEditFile;
      m_bNewMenuItem = bNewMenuItem;

      m_bIsRhinoItem = (null != rcm) && (rcm.m_iCustomMenuType != MenuTypeRuiFile);
      m_bFromEditRuiFile = (null != rcm) && (rcm.m_iCustomMenuType == MenuTypeRuiFile) && (idEditFile != Guid.Empty && rcm.m_idFile == idEditFile);
      m_bFromRuiFile = (null != rcm) && (rcm.m_iCustomMenuType == MenuTypeRuiFile);
      // Setting ItemType here goes through its setter, which raises IsModified whenever the value
      // differs from the field's default. m_owner is assigned first, so the owning editor is
      // flagged as well.
      if (null != rcm)
      {
        if (rcm.m_bChecked)
          ItemType = MenuItem.kItemType.Check;
        else
        {
          if (rcm.m_bIsSeporator)
            ItemType = MenuItem.kItemType.Separator;
          else ItemType = MenuItem.kItemType.Normal;
        }
      }

      // The record is kept by reference, and the values loaded below are written back into this
      // same object.
      m_RuiCreateMenu = rcm;
      if (null != rcm)
      {
        if (IsFromRuiFile)
        {
          // Looks up the record's own file, which need not be the edit file.
          RuiFile file = RuiEnvironment.FileCollection.File(rcm.m_idFile);

          if (null != file)
          {
            Rhino.UI.Generic.ItemWithSubItems<Menu, MenuItem> itemsCollection = null;

            // A record whose menu id is the extend-Rhino top menu uses that menu's items directly;
            // otherwise the menu is searched for by id.
            if (rcm.m_idMenu == file.ExtendRhinoMenus.ExtendRhinoMenusTopMenu.ID)
              itemsCollection = file.ExtendRhinoMenus.ExtendRhinoMenusTopMenu;
            else
            {
              Menu m = file.Menus.FindMenu(rcm.m_idMenu); // can live in the first group or the extend group
              if (null == m)
                m = file.ExtendRhinoMenus.FindMenu(rcm.m_idMenu);


              if (null != m)
                itemsCollection = m;
            }
            // If the file, menu or item is missing, the entry keeps the type derived from the
            // record's flags and empty macro ids.
            if (null != itemsCollection)
            {
              MenuItem item = itemsCollection.ItemFrom(rcm.m_idMenuItem);
              if (null != item)
              {
                // Writes fields directly rather than through the setters, so loading from the file
                // does not raise IsModified. The record's flags are overwritten with the file
                // item's values.
                m_ItemType = item.ItemType;
                m_idMacroLibrary = item.MacroLibraryId;
                m_idMacro = item.MacroId;
                m_bDemandLoadUpdatePlugIn = item.IsDemandLoadUpdatePlugIn;
                m_RuiCreateMenu.m_bChecked = item.IsChecked;
                m_RuiCreateMenu.m_bEnabled = item.IsEnabled;
                m_RuiCreateMenu.m_bIsSeporator = item.IsSeparator;
              }
            }



          }
        }
      }
    }

    #region IDisposable Members

    /// <summary>
    /// Clears the references to owner, parent and sub-menu control; it disposes none of them.
    /// </summary>
    public void Dispose()
    {
      m_owner = null;
      m_parent = null;
      SubMenu = null;
    }

    #endregion

    #region public properties

    /// <summary>
    /// Sub-menus show the sub-menu record's string. Ampersands are stripped, so "&amp;File" shows
    /// as "File", and an empty string shows as a localized "Unnamed".
    /// </summary>
    public string MenuItemTextString
    {
      get
      {
        if (IsAddItem)
          return Localization.LocalizeString("Click here to add", 298);
        if (IsSeparator)
          return string.Empty;
        string strMenu = string.Empty;
        if (null != m_RuiCreateMenu)
        {
          strMenu = (null == m_RuiCreateMenu.m_SubMenu) ? m_RuiCreateMenu.m_sMenuString : m_RuiCreateMenu.m_SubMenu.m_sMenuString;
        }
        if (string.IsNullOrEmpty(strMenu))
          return Localization.LocalizeString("Unnamed", 299);
        return strMenu.Replace("&", "");
      }
      // Writes to the record, and for sub-menus also to the sub-menu record, without raising
      // IsModified; add items ignore the value.
      set
      {
        if (null != m_RuiCreateMenu)
        {
          if (IsSubMenu)
            m_RuiCreateMenu.m_SubMenu.m_sMenuString = value;

          m_RuiCreateMenu.m_sMenuString = value;
        }
      }
    }
    /// <summary>
    /// Tests are taken in order: edit-file items are highlighted, other RUI-file items and add
    /// items are grey, and the rest use normal menu text. MenuItemTextPen follows the same order.
    /// </summary>
    public Brush MenuItemTextBrush
    {
      get
      {
        if (IsFromEditRuiFile)
          return SystemBrushes.MenuHighlight;

        if (IsFromRuiFile)
          return SystemBrushes.GrayText;
        if (IsAddItem)
          return SystemBrushes.GrayText;

        return SystemBrushes.MenuText;
      }
    }
    public Pen MenuItemTextPen
    {
      get
      {
        if (IsFromEditRuiFile)
          return SystemPens.MenuHighlight;

        if (IsFromRuiFile)
          return SystemPens.GrayText;
        if (IsAddItem)
          return SystemPens.GrayText;

        return SystemPens.MenuText;
      }
    }
    /// <summary>
    /// Separators and sub-menus get null. A normal item whose macro or macro file can't be resolved
    /// also gets null; otherwise it gets the small bitmap from the macro's own file.
    /// </summary>
    public Bitmap Bitmap
    {
      get
      {
        if (this.IsAddItem)
          return Toolbars.Properties.Resources.add;

        if (!this.IsSubMenu) // we can have an insert command
        {
          if (this.ItemType == MenuItem.kItemType.Check)
            return Toolbars.Properties.Resources.menu_check_black_simple;
          if (this.ItemType == MenuItem.kItemType.Radio)
            return Toolbars.Properties.Resources.radio_black_dot;
          if (this.ItemType == MenuItem.kItemType.Normal)
          {
            Macro macro = this.Macro;
            if (null != macro && null != macro.File)
            {
              return macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, macro.BitmapId);
            }
          }
        }
        return null;
      }
    }

    public Guid ID
    {
      get { return m_ID; }
    }

    public bool IsSeparator
    {
      get { return (null != m_RuiCreateMenu) && (m_RuiCreateMenu.m_bIsSeporator); }
    }
    public bool IsSubMenu
    {
      get { return (null != m_RuiCreateMenu) && (null != m_RuiCreateMenu.m_SubMenu); }
    }
    public bool IsRhinoItem
    {
      get { return m_bIsRhinoItem; }
    }
    public bool IsAddItem
    {
      get { return (null == m_RuiCreateMenu); }
    }

    public bool IsFromEditRuiFile
    {
      get { return m_bFromEditRuiFile; }
    }
    public bool IsFromRuiFile
    {
      get { return m_bFromRuiFile; }
    }

    public bool IsNewMenuItem
    {
      get { return m_bNewMenuItem; }
    }
    /// <summary>
    /// IsAddItem being false guarantees a non-null record before m_idFile is read. The arrow is
    /// drawn for plain items with no file id or from the edit file.
    /// </summary>
    public bool ShouldDrawDropDownArrow
    {
      get
      {
        return (IsSeparator==false)&&(IsSubMenu == false) && (IsAddItem == false) && ((m_RuiCreateMenu.m_idFile == Guid.Empty) || IsFromEditRuiFile);
      }
    }

    /// <summary>
    /// Setting true also marks the owning sub-menu editor; setting false clears only this entry.
    /// </summary>
    public bool IsModified
    {
      get { return m_bModified; }
      set
      {
        m_bModified = value;
        if (value && (null!=OwnerSumMenuEditor))
          OwnerSumMenuEditor.IsModified = true;
      }
    }

    public InteropWrappers.MRuiCreateMenu RuiCreateMenu
    {
      get { return m_RuiCreateMenu; }
    }
    /// <summary>
    /// Resolves through the library id. When that id is empty and no file was found, the edit file
    /// is searched instead; a non-empty id that matches no file gives null.
    /// </summary>
    public Macro Macro
    {
      get
      {
        RuiFile file = RuiEnvironment.GetRuiFile(this.MacroLibraryID);
        if (null == file && Guid.Empty == this.MacroLibraryID)
          file = RuiEnvironment.FileCollection.File(this.RuiFileID);
        if (null != file)
        {
          return file.Macros.ItemFrom(MacroID);
        }
        return null;
      }
      // Stores only the ids, which are empty for a null macro or a macro without a file, and
      // raises IsModified only when one of them changes.
      set
      {
        Guid idLib = (null==value || null== value.File) ?Guid.Empty:value.File.ID;
        Guid idMacro = (null == value) ? Guid.Empty:value.ID;

        if (idLib != m_idMacroLibrary || idMacro != m_idMacro)
        {
          IsModified = true;
          m_idMacroLibrary = idLib;
          m_idMacro = idMacro;
        }

      }
    }

    public Guid MacroLibraryID
    {
      get { return m_idMacroLibrary; }
      set
      {
        if (value != m_idMacroLibrary)
        {
          IsModified = true;
          m_idMacroLibrary = value;
        }
      }
    }
    public Guid MacroID
    {
      get { return m_idMacro; }
      set
      {
        if (value != m_idMacro)
        {
          IsModified = true;
          m_idMacro = value;
        }
      }
    }

    /// <summary>
    /// With no record, both getters report true and the setters do nothing. Otherwise the value is
    /// always written, but IsModified is raised only on a real change.
    /// </summary>
    public bool IsEnabled
    {
      get { return null==RuiCreateMenu || RuiCreateMenu.m_bEnabled; }
      set
      {
        if (null != RuiCreateMenu)
        {
          if (value != RuiCreateMenu.m_bEnabled)
          {
            IsModified = true;
          }
          RuiCreateMenu.m_bEnabled = value;
        }
      }
    }
    public bool IsChecked
    {
      get { return null == RuiCreateMenu || RuiCreateMenu.m_bChecked; }
      set
      {
        if (null != RuiCreateMenu)
        {
          if (value != RuiCreateMenu.m_bChecked)
          {
            IsModified = true;
          }
          RuiCreateMenu.m_bChecked = value;
        }
      }
    }
    public bool IsDemandLoadUpdatePlugIn
    {
      get { return m_bDemandLoadUpdatePlugIn; }
      set
      {
        if (value != m_bDemandLoadUpdatePlugIn)
        {
          IsModified = true;
          m_bDemandLoadUpdatePlugIn = value;
        }

      }
    }
    /// <summary>
    /// Returns the edit file's id given to the constructor, not the record's own file id.
    /// </summary>
    public Guid RuiFileID
    {
      get { return m_idEditFile; }
    }


    #region protected members
    bool m_bNewMenuItem;
    bool m_bDemandLoadUpdatePlugIn;
    InteropWrappers.MRuiCreateMenu m_RuiCreateMenu;
    bool m_bModified = false;

    MenuItem.kItemType m_ItemType;

    public MenuItem.kItemType ItemType
    {
      get { return m_ItemType; }
      set
      {
        if (value != m_ItemType)
        {
          m_ItemType = value;
          IsModified = true;
        }
      }
    }
    #endregion

    #endregion
    /// <summary>
    /// Used by NewCopyOf to build a copy field by field.
    /// </summary>
    EditMenuItem() { }
    /// <summary>
    /// The copy gets a new ID and a new record from NewMRuiCreateMenu, and is marked modified.
    /// Parent, SubMenu and the demand-load flag are not carried over, so they come back as null and
    /// false.
    /// </summary>
    public EditMenuItem NewCopyOf()
    {
      return new EditMenuItem()
      {
        Rect = this.Rect, 
        m_owner = this.m_owner, 
        m_bIsRhinoItem = this.m_bIsRhinoItem, 
        m_bFromEditRuiFile = this.m_bFromEditRuiFile, 
        m_bFromRuiFile = this.m_bFromRuiFile,
        m_RuiCreateMenu = Rhino.UI.Controls.Internal.Utilities.NewMRuiCreateMenu(m_RuiCreateMenu),
        m_bModified = true,
        m_idEditFile = this.RuiFileID,
        m_idMacroLibrary = MacroLibraryID,
        m_idMacro = MacroID,
        m_ItemType = m_ItemType
      };
    }

    /// <summary>
    /// Uses the record's menu item id when it has one, else this entry's own ID. Sub-menus take
    /// their children from SubMenu.NewRhinoUiMenu and skip the macro and flag fields.
    /// </summary>
    public MenuItem NewRhinoUiMenuItem()
    {
      MenuItem item = new MenuItem();
      item.m_Guid = ((null != RuiCreateMenu)&&(Guid.Empty!=RuiCreateMenu.m_idMenuItem))?RuiCreateMenu.m_idMenuItem:ID;
      item.TextString = m_RuiCreateMenu.m_sMenuString;
      item.ItemType = m_ItemType;

      if (IsSubMenu)
        item.SubMenu = SubMenu.NewRhinoUiMenu();
      else
      {
        item.IsDemandLoadUpdatePlugIn = IsDemandLoadUpdatePlugIn;
        item.IsChecked = null!= RuiCreateMenu &&RuiCreateMenu.m_bChecked;
        item.IsEnabled = null != RuiCreateMenu && RuiCreateMenu.m_bEnabled;

        item.MacroLibraryId = (this.MacroLibraryID);
        item.MacroId = this.MacroID;
      }
      return item;
    }


    public System.Windows.Forms.Control Owner
    {
      get { return m_owner; }
    }
    public SubMenuEditorUserControl OwnerSumMenuEditor
    {
      get { return m_owner as SubMenuEditorUserControl;}
    }

    public EditMenuItem Parent
    {
      get { return m_parent; }
    }

    /// <summary>
    /// Joins the ancestors' record strings with "::", root first; the entry itself is left out, and
    /// an ancestor with no record adds "$empty_string$". Example: parent "Edit" under root "Main"
    /// gives "Main::Edit". A top-level entry gives an empty string.
    /// </summary>
    public string PathString
    {
      get
      {
        string s = string.Empty;
        EditMenuItem item = this.Parent;
        while (null != item)
        {
          string str = (null == item.RuiCreateMenu) ? "$empty_string$" : item.RuiCreateMenu.m_sMenuString;
          if (string.IsNullOrEmpty(s))
            s = str;
          else
            s = str + "::" + s;
          item = item.Parent;
        }
        return s;
      }
    }
  }
}
