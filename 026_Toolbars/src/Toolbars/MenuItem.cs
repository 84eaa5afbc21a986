#pragma warning disable 1591

using System;
using System.Drawing;

namespace Toolbars
{
  /// <summary>
  /// A menu entry: a command bound to a macro, a separator, a check or radio item, or the owner of
  /// a sub-menu.
  /// </summary>
  internal sealed class MenuItem : Rhino.UI.Generic.SubItem<MenuItem, Menu>
  {
    internal enum kItemType
    {
      Normal = 0,
      Separator,
      Check,
      Radio,
    }

    #region Toolbars local fields
    private Guid m_macro_id = Guid.Empty;
    private Guid m_macro_library_id = Guid.Empty;
    /// <summary>
    /// Lives only at run time and is never written to XML.
    /// </summary>
    private uint m_runtime_id = 0; // 0 = no associated menu item

    private Menu m_submenu = null;
    private kItemType m_item_type = kItemType.Normal;
    private bool m_enabled = true;
    private bool m_checked = false;
    private bool m_demand_load_update_plugin;
    private string m_extend_rhino_menu = string.Empty;
    #endregion Toolbars local fields

    public MenuItem()
      : base()
    {
    }

    public MenuItem(MenuItem src)
      : base(src)
    {
      CopyFrom(src);
    }

    public override void Dispose()
    {
      // The item owns its sub-menu, so disposing the item disposes the whole subtree.
      if (null != m_submenu)
        m_submenu.Dispose();
      m_submenu = null;
      base.Dispose();
    }

    public override MenuItem Clone()
    {
      return new MenuItem(this);
    }

    public override void CopyFrom(MenuItem src)
    {
      BaseCopyFrom(src);

      m_macro_id = src.m_macro_id;
      m_macro_library_id = src.m_macro_library_id;

      // A copy keeps the source's runtime id, so both answer to the same id in Menu.ItemFrom.
      m_runtime_id = src.m_runtime_id;
      m_item_type = src.m_item_type;
      m_enabled = src.m_enabled;
      m_checked = src.m_checked;

      m_demand_load_update_plugin = src.m_demand_load_update_plugin;

      if (null == src.SubMenu)
        m_submenu = null;
      else
      {
        // An existing sub-menu is overwritten in place rather than replaced, so other references
        // to it stay valid.
        if (null == SubMenu)
          m_submenu = new Menu(src.SubMenu);
        else
          m_submenu.CopyFrom(src.SubMenu);
      }
      // The field is assigned directly, not through the setter, so the sub-menu's value and
      // IsModified are not touched.
      m_extend_rhino_menu = src.m_extend_rhino_menu;
    }

    public override string RuiTag { get { return "menu_item"; } }

    public bool IsSubMenu { get { return null != m_submenu; } }

    public Menu SubMenu
    {
      get { return m_submenu; }
      internal set { if (m_submenu != value) IsModified = true; m_submenu = value; }
    }

    public Menu SetSubMenu
    {
      // A write-only twin of SubMenu that Menu.ParseChildNodes uses. It marks the item modified
      // only when the reference changes.
      set { if (m_submenu != value) IsModified = true; m_submenu = value; }
    }

    internal kItemType ItemType
    {
      get { return m_item_type; }
      set { if (value != m_item_type) { m_item_type = value; IsModified = true; } }
    }

    public bool IsSeparator
    {
      get { return kItemType.Separator == ItemType; }
    }

    public bool IsDemandLoadUpdatePlugIn
    {
      get { return m_demand_load_update_plugin; }
      set
      {
        if (value != m_demand_load_update_plugin)
        {
          m_demand_load_update_plugin = value;
          IsModified = true;
        }
      }
    }

    public bool IsChecked
    {
      get { return m_checked; }
      set { if (value != m_checked) { m_checked = value; IsModified = true; } }
    }

    public bool IsEnabled
    {
      get { return m_enabled; }
      set { if (value != m_enabled) { m_enabled = value; IsModified = true; } }
    }

    /// <summary>
    /// Gets or sets the id of the Macro in an external or the internal ruifile
    /// </summary>
    public Guid MacroId
    {
      get { return m_macro_id; }
      set { if (m_macro_id != value) IsModified = true; m_macro_id = value; }
    }

    /// <summary>
    /// Gets or sets the id of the ruifile containing the Macro to use
    /// </summary>
    public Guid MacroLibraryId
    {
      get { return m_macro_library_id; }
      set { if (m_macro_library_id != value) { IsModified = true; } m_macro_library_id = value; }
    }

    /// <summary>
    /// Gets the macro the menu item uses, 
    /// null if MacroId is empty or if the item does not use a Macro
    /// </summary>
    public Macro Macro
    {
      get
      {
        // Returns null when MacroId is empty, when no library file can be found, or when the file
        // has no macro with that id.
        if (Guid.Empty != MacroId)
        {
          RuiFile macroLibraryFile = MacroLibraryFile;
          if (null != macroLibraryFile)
            return macroLibraryFile.Macros.ItemFrom(MacroId);
        }

        return null;
      }
    }

    public override Guid BitmapId
    {
      get
      {
        Macro macro = Macro;
        if (null != macro)
          return macro.BitmapId;
        return Guid.Empty;
      }
    }

    /// <summary>
    /// Gets the ruifile that the menu item uses for the macro,
    /// can return the containing file, null if MacroId is empty or if
    /// the item uses a Macro and the file is unknown...
    /// </summary>
    public RuiFile MacroLibraryFile
    {
      // With no library id this returns the containing file, which may be null. A library id equal
      // to the containing file's id returns that file without a lookup; any other id is looked up
      // and may give null.
      get
      {
        RuiFile rc = File;
        if (null != rc)
        {
          if (MacroLibraryId != Guid.Empty && rc.ID == MacroLibraryId)
            return rc;
        }
        if (MacroLibraryId != Guid.Empty)
          rc = Rhino.UI.RuiEnvironment.GetRuiFile(MacroLibraryId);

        return rc;
      }
    }

    /// <summary>
    /// Gets the item's cached bitmap
    /// </summary>
    /// <param name="bitmapSize">size of bitmap</param>
    /// <returns>image from the cache or null</returns>
    public Bitmap CachedBitmap(Size bitmapSize)
    {
      Bitmap rc = null;
      RuiFile macroLibraryFile = MacroLibraryFile;
      if (null != macroLibraryFile)
      {
        Macro macro = macroLibraryFile.Macros.ItemFrom(MacroId);
        if (null != macro)
        {
          rc = macroLibraryFile.Bitmaps.GetBitmap(macro.BitmapId, bitmapSize);
        }
      }
      return rc;
    }

    public Bitmap ExtractBitmap()
    {
      RuiFile macroLibraryFile = MacroLibraryFile;
      if (null != macroLibraryFile)
      {
        Macro macro = macroLibraryFile.Macros.ItemFrom(MacroId);
        if (null != macro)
        {
          // Always extracts the small image size.
          return macroLibraryFile.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Small, macro.BitmapId);
        }
      }
      return null;
    }

    public uint RuntimeMenuItemId
    {
      get { return m_runtime_id; }
      set { m_runtime_id = value; } // Toolbars local member - not saved to xml
    }

    internal override bool Parse(System.Xml.XmlNode node)
    {
      bool rc = base.Parse(node);
      if (rc)
      {
        // Extract the enabled, visible for non-main window.
        // Remember "enabled" is optional and so
        // it's initial value is either false or true.
        // The behavior we want is if the item doesn't
        // exist in the xml we should assume it's true.

        // Now if the value is specified by the xml use
        // that value.
        string sType = "normal";
        // A missing item_type leaves the current type unchanged. An unknown value becomes Normal,
        // and matching ignores case.
        if (Rhino.UI.XML.StringParse.GetNodeAttributeString(node, "item_type", ref sType))
        {
          if (0 == string.Compare(sType, "separator", StringComparison.InvariantCultureIgnoreCase))
            m_item_type = kItemType.Separator;
          else if (0 == string.Compare(sType, "check", StringComparison.InvariantCultureIgnoreCase))
            m_item_type = kItemType.Check;
          else if (0 == string.Compare(sType, "radio", StringComparison.InvariantCultureIgnoreCase))
            m_item_type = kItemType.Radio;
          else
            m_item_type = kItemType.Normal;
        }
        // Like enabled, checked and DemandLoadUpdatePlugIn keep their current values when the
        // attributes are absent, and both start false.
        Rhino.UI.XML.StringParse.GetNodeAttributeBool(node, "enabled", ref m_enabled);
        Rhino.UI.XML.StringParse.GetNodeAttributeBool(node, "checked", ref m_checked);
        Rhino.UI.XML.StringParse.GetNodeAttributeBool(node, "DemandLoadUpdatePlugIn", ref m_demand_load_update_plugin);

        Rhino.UI.XML.StringParse.GetNodeAttributeString(node, "ExtendRhinoMenu", ref m_extend_rhino_menu);
      }
      return rc;
    }

    internal override void ParseChildNodes(System.Xml.XmlNode node)
    {
      base.ParseChildNodes(node);

      if (!String.IsNullOrEmpty(node.Name) && 0 == string.Compare(node.Name, "macro_id", StringComparison.InvariantCultureIgnoreCase))
      {
        Rhino.UI.XML.StringParse.GetNodeGuid(node, ref m_macro_id);
      }
      else if (!String.IsNullOrEmpty(node.Name) && 0 == string.Compare(node.Name, "macro_lib_id", StringComparison.InvariantCultureIgnoreCase))
      {
        Rhino.UI.XML.StringParse.GetNodeGuid(node, ref m_macro_library_id);
      }
    }

    internal override void WriteItemAttributes(System.Xml.XmlWriter writer)
    {
      base.WriteItemAttributes(writer);

      // Only values that differ from the defaults are written, which matches the parse defaults.
      // Check is written as "check", and booleans are written as "True" or "False".
      if (kItemType.Normal != ItemType)
        writer.WriteAttributeString("item_type", ItemType.ToString().ToLowerInvariant());
      if (!IsEnabled)
        writer.WriteAttributeString("enabled", IsEnabled.ToString());
      if (IsChecked)
        writer.WriteAttributeString("checked", IsChecked.ToString());
      if (IsDemandLoadUpdatePlugIn)
        writer.WriteAttributeString("DemandLoadUpdatePlugIn", IsDemandLoadUpdatePlugIn.ToString());
      if (!string.IsNullOrEmpty(ExtendRhinoMenu))
        writer.WriteAttributeString("ExtendRhinoMenu", ExtendRhinoMenu);
    }

    internal override void Write(System.Xml.XmlWriter writer)
    {
      // An item with a sub-menu is written as the sub-menu's own menu element. This is the shape
      // Menu.ParseChildNodes wraps back into an item, and the item's own attributes and macro ids
      // are not written.
      if (IsSubMenu && null != SubMenu)
      {
        SubMenu.Write(writer);
        return;
      }
      else
      {
        base.Write(writer);
      }
    }

    /// <summary>
    /// Writes out the macro_id and macro_lib_id elements when they are set
    /// </summary>
    /// <param name="writer">xml writer</param>
    internal override void WriteItem(System.Xml.XmlWriter writer)
    {
      if (Guid.Empty != MacroId)
        writer.WriteElementString("macro_id", MacroId.ToString());

      if (Guid.Empty != MacroLibraryId)
        writer.WriteElementString("macro_lib_id", MacroLibraryId.ToString());
    }

    #region Public Properties

    public string ExtendRhinoMenu
    {
      get { return m_extend_rhino_menu; }
      // Also pushes the value into the sub-menu, and always marks the item modified.
      set { m_extend_rhino_menu = value; if (null != SubMenu) SubMenu.ExtendRhinoMenu = value; IsModified = true; }
    }

    #endregion Public Properties
  }
}
