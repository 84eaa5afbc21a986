/*
 * Builds, clones, parses and writes a tree of menus, where a menu item can hold a whole sub-menu,
 * and turns that tree into native menu descriptions. Parsing reads the "menu" XML element, and
 * each nested "menu" element becomes an item wrapping a sub-menu. Writing stores the
 * ExtendRhinoMenu attribute with backspace characters encoded as "^b". NewRuiCreateMenu walks the
 * tree recursively. It gives each clickable item a process-wide runtime id and makes one GDI
 * bitmap handle per item image. The menu keeps those handles until Dispose deletes them, and
 * ItemFrom later uses the runtime ids to map a native click back to its MenuItem.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;

namespace Toolbars
{
  internal sealed class Menu : Rhino.UI.Generic.ItemWithSubItems<Menu, MenuItem>
  {
    /// <summary>
    /// Backing store for ExtendRhinoMenu, kept in decoded form (real backspace characters rather
    /// than "^b").
    /// </summary>
    private string m_extend_rhino_menu = string.Empty;
    /// <summary>
    /// Owns every HBITMAP made by NewRuiCreateMenu, so the handles outlive the call and are freed
    /// only in Dispose.
    /// </summary>
    private readonly List<IntPtr> m_rhino_menu_bitmap_cache = new List<IntPtr>();

    public Menu()
      : base()
    {
      // Each time an item is added, this handler fixes up the parent links in any sub-menu tree it
      // brings along.
      ItemAdded += new ItemEventHandler(Menu_ItemAdded);
    }

    public Menu(Menu src)
      : base(src)
    {
      // Copies the extend string on top of what the base copy constructor already did.
      CopyFrom(src);
      ItemAdded += new ItemEventHandler(Menu_ItemAdded);
    }

    public override void Dispose()
    {
      base.Dispose();
      // Runs after base disposal; the GDI handles are released whether or not the native menu
      // still shows them.
      CacheBitmapDispose();
    }

    private void CacheBitmapDispose()
    {
      if (null != m_rhino_menu_bitmap_cache)
      {
        foreach (IntPtr bmaphandle in m_rhino_menu_bitmap_cache)
        {
          if (IntPtr.Zero != bmaphandle)
            RhInteropServices.DeleteObject(bmaphandle);
        }
        // Clearing the list means a second Dispose finds no handles and so deletes none twice.
        m_rhino_menu_bitmap_cache.Clear();
      }
    }

    private void Menu_ItemAdded(Menu sender, int index, MenuItem item)
    {
      if (null == item || null == item.SubMenu)
        return;

      // The list works as a breadth-first queue: the loop's upper bound grows as nested sub-menus
      // are appended, so every level is visited without recursion.
      List<Menu> menus = new List<Menu>();
      menus.Add(item.SubMenu);
      for (int i = 0; i < menus.Count; i++)
      {
        Menu m = menus[i];
        // Every menu in the added tree shares this menu's item collection, and each item's
        // ParentItem points at the menu that directly contains it.
        m.m_ItemCollection = m_ItemCollection;
        for (int j = 0; j < m.Count; j++)
        {
          MenuItem mi = m[j];
          mi.ParentItem = m;
          if (null != mi.SubMenu)
            menus.Add(mi.SubMenu);
        }
      }
    }

    public override Menu Clone()
    {
      return new Menu(this);
    }

    public override void CopyFrom(Menu src)
    {
      BaseCopyFrom(src);

      // Assigned to the field directly, so copying does not mark this menu as modified the way the
      // ExtendRhinoMenu setter would.
      m_extend_rhino_menu = src.m_extend_rhino_menu;
    }

    /// <summary>
    /// Searches this Menu and child menu click items to find a
    /// MenuItem from its run-time menu item id
    /// </summary>
    /// <returns></returns>
    internal MenuItem ItemFrom(uint runtimeId)
    {
      // Depth-first search, in item order. The loop condition stops as soon as a match is found,
      // including one returned from a sub-menu. If a sub-menu returns null, the search moves on to
      // the next item.
      MenuItem rc = null;

      // Zero means "no menu item", so it always returns null without searching.
      if (runtimeId > 0)
      {
        for (int i = 0; null == rc && i < Count; i++)
        {
          MenuItem n = base.ItemFrom(i);
          if (n.RuntimeMenuItemId == runtimeId)
          {
            rc = n;
          }
          else if (null != n.SubMenu)
          {
            rc = n.SubMenu.ItemFrom(runtimeId);
          }
        }
      }
      return rc;
    }

    public override string DefaultNewNamePrefix
    { get { return Rhino.UI.Localization.LocalizeString("Menu item", 94); } }

    public override bool ModifyItem(Guid guidItemToModify, MenuItem itemToModify)
    {
      // Returns false and changes nothing when no item has this Guid.
      MenuItem fromItem = base.ItemFrom(guidItemToModify);
      bool rc = (null != fromItem);
      if (null != fromItem)
      {
        Guid guidFromItem = fromItem.ID;
        // The clone captures the old state so ItemModified listeners receive both the before and
        // after item.
        MenuItem oldItem = fromItem.Clone();
        fromItem.CopyFrom(itemToModify);
        // Restores the original Guid after the copy, so the item keeps its identity even though
        // its contents come from itemToModify.
        fromItem.m_Guid = guidFromItem;

        // Reset these fields so they don't get written out as part of
        // the XML that gets written out to the .rui file
        fromItem.m_ImportedFromFile = Guid.Empty;
        fromItem.m_ImportedFromItem = Guid.Empty;
        if (null != ItemModified)
          ItemModified(this, oldItem, fromItem);
      }
      return rc;
    }

    public override string RuiTag
    { get { return "menu"; } }

    public override string RuiSubItemTag
    { get { return "menu_item"; } }

    internal override void ParseChildNodes(System.Xml.XmlNode node)
    {
      base.ParseChildNodes(node);

      // The comparison is ordinal and case-sensitive, so only an element named exactly "menu"
      // becomes a sub-menu item; other child names are left to the base parser.
      if (0 == string.Compare(node.Name, RuiTag, StringComparison.Ordinal))
      {
        Menu menu = new Menu();
        if (menu.Parse(node))
        {
          MenuItem mi = new MenuItem();
          mi.SetSubMenu = menu;
          base.m_CollectionItems.AddItem(mi);
        }
      }
    }

    internal override bool Parse(System.Xml.XmlNode node)
    {
      bool rc = base.Parse(node);
      if (rc)
      {
        string extend_rhino_menu = m_extend_rhino_menu;

        Rhino.UI.XML.StringParse.GetNodeAttributeString(node, "ExtendRhinoMenu", ref extend_rhino_menu);
        // Decodes the escaped form, for example "A^bB" becomes "A\bB"; WriteItemAttributes does
        // the reverse.
        m_extend_rhino_menu = extend_rhino_menu.Replace("^b", "\b");
      }
      return rc;
    }

    internal override void WriteItemAttributes(System.Xml.XmlWriter writer)
    {
      base.WriteItemAttributes(writer);
      if (!string.IsNullOrEmpty(ExtendRhinoMenu))
      {
        string extend_rhino_menu = ExtendRhinoMenu.Replace("\b", "^b");

        writer.WriteAttributeString("ExtendRhinoMenu", extend_rhino_menu);
      }
    }

    /// <summary>
    /// Prints the tree recursively, adding one tab per nesting level and printing "null" when an
    /// item has no text.
    /// </summary>
    public void Dump(string sTab)
    {
      if (null == sTab)
        sTab = "";

      RhinoApp.WriteLine(sTab + "Menu <id:" + TextString + "> Text<" + (null == Text ? "null" : Text.Text) + ">");
      foreach (MenuItem it in this)
      {
        if (null == it.SubMenu)
        {
          string text = "null";
          if (it.Text != null)
            text = it.Text.Text;
          RhinoApp.WriteLine(sTab + "\tMenu item <id:" + it.TextString + "> Label<" + text + ">");
        }
        else
          it.SubMenu.Dump(sTab + "\t");
      }
    }


    // Not thread-safe...
    private static uint g_next_runtime_id = 1; // 0 = no associated menu item

    /// <summary>
    /// Builds the native description for this menu and recursively for its sub-menus. Calling it
    /// again gives a fresh set of bitmap handles, which also collect in the cache.
    /// </summary>
    internal InteropWrappers.MRuiCreateMenu NewRuiCreateMenu()
    {
      InteropWrappers.MRuiCreateMenu rumMenu = new InteropWrappers.MRuiCreateMenu();

      rumMenu.m_idFile = File.ID;
      rumMenu.m_idMenu = ID;
      rumMenu.m_iCustomMenuType = (int)InteropWrappers.RuiNative.RUIAPI_CUSTOM_MENU_TYPE.CMT_RHINO_MENU;
      rumMenu.m_sMenuString = TextString;
      rumMenu.m_sExtendRhinoMenuString = ExtendRhinoMenu;

      // A single scaled bitmap and Graphics object are reused for every item. Each item's image is
      // exported as its own handle by GetHbitmap before the bitmap is cleared for the next item.
      Size bitmapSize = RhInteropServices.ScaleSizeForDpi(BitmapCollection.SmallBitmapSize);
      // Now get the bitmaps...
      using (Bitmap bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
      {
        using (Graphics gfx = Graphics.FromImage(bitmap))
        {

          // Go through every menu item
          // create menu commands
          for (int iMenuItem = 0; iMenuItem < Count; iMenuItem++)
          {
            MenuItem menuItem = this[iMenuItem];
            if (null != menuItem)
            {
              InteropWrappers.MRuiCreateMenu rcm = new InteropWrappers.MRuiCreateMenu();
              rcm.m_idFile = rumMenu.m_idFile;
              rcm.m_idMenu = rumMenu.m_idMenu;
              rcm.m_idMenuItem = menuItem.ID;
              rcm.m_iCustomMenuType = (int)InteropWrappers.RuiNative.RUIAPI_CUSTOM_MENU_TYPE.CMT_RHINO_MENU;
              rcm.m_sExtendRhinoMenuString = menuItem.ExtendRhinoMenu;

              // Create into the bitmap
              if (menuItem.ItemType == MenuItem.kItemType.Normal)
              {
                Bitmap itemBitmap = menuItem.CachedBitmap(bitmapSize);
                if (null != itemBitmap)
                {
                  gfx.Clear(SystemColors.Menu);
                  gfx.DrawImageUnscaled(itemBitmap, 0, 0);
                  rcm.m_hBitmap = bitmap.GetHbitmap();
                  m_rhino_menu_bitmap_cache.Add(rcm.m_hBitmap);
                }
              }

              // Set the runtime menu item id
              if ((0 >= menuItem.RuntimeMenuItemId) && (!menuItem.IsSeparator) && (!menuItem.IsSubMenu))
              {
                menuItem.RuntimeMenuItemId = g_next_runtime_id;
                g_next_runtime_id++;
              }
              rcm.m_RuntimeMenuItemID = menuItem.RuntimeMenuItemId;

              Macro macro = menuItem.Macro;
              if (null != macro)
              {
                rcm.m_sMenuString = macro.MenuTextString;
              }
              // The macro's menu text wins; the item's own text is used when there is no macro or
              // its text is null or empty.
              if (String.IsNullOrEmpty(rcm.m_sMenuString))
              {
                rcm.m_sMenuString = menuItem.TextString;
              }
              rcm.m_bIsSeporator = menuItem.IsSeparator;
              rcm.m_bChecked = menuItem.IsChecked;
              rcm.m_bEnabled = menuItem.IsEnabled;

              // Handle the sub-menu
              if (menuItem.IsSubMenu && null != menuItem.SubMenu)
              {
                rcm.m_SubMenu = menuItem.SubMenu.NewRuiCreateMenu();
              }

              // add the pointer to the List<> 
              rumMenu.m_MenuItems.Add(rcm);
            }
          }//next
        }
      }
      return rumMenu;
    }

    /// <summary>
    /// Succeeds when a parent handle is found and the index is not negative, so a sub-menu at
    /// index 0 is found too.
    /// </summary>
    internal bool ParentHMenuAndSubMenuIndex(out IntPtr hMenuParent, out int iSubMenuIndex)
    {
      iSubMenuIndex = -1;

      hMenuParent = InteropWrappers.RuiUtilities.FindExtendMenuItem(ExtendRhinoMenu, File.ID, ID, Guid.Empty, ref iSubMenuIndex);
      return (IntPtr.Zero != hMenuParent && iSubMenuIndex >= 0);
    }

    internal bool CreateMenu()
    {
      InteropWrappers.MRuiCreateMenu menu = this.NewRuiCreateMenu();
      InteropWrappers.RuiUtilities.AddMenuToMenuBar(ref menu);
      return false;
    }

    #region Public Properties

    /// <summary>
    /// The setter marks the menu modified even when the value is unchanged.
    /// </summary>
    public string ExtendRhinoMenu
    {
      get { return m_extend_rhino_menu; }
      set { m_extend_rhino_menu = value; IsModified = true; }
    }
    #endregion Public Properties
  }
}
