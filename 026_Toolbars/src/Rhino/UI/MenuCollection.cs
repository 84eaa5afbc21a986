using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Rhino;
using Rhino.UI.Generic;
using Toolbars;
using Toolbars.InteropWrappers;

namespace Rhino.UI
{
  /// <summary>
  /// A collection usually associated with a RUI file to store menu objects
  /// </summary>
  sealed class MenuCollection : Collection<Menu>
  {
    public static string RuiFileNodeName(bool extendRhinoMenus)
    {
      return extendRhinoMenus ? "extend_rhino_menus" : "menus";
    }

    public static MenuCollection CreateFromXmlNode(RuiFile parentFile, XmlNode node, bool extendRhinoMenus)
    {
      if (String.Compare(node.Name, RuiFileNodeName(extendRhinoMenus), StringComparison.Ordinal) != 0)
        return null;

      MenuCollection mc = new MenuCollection(parentFile, extendRhinoMenus);

      mc.Parse(node);

      return mc;
    }

    readonly bool m_bExtendRhinoMenus;

    public MenuCollection(RuiFile file, bool bExtendRhinoMenus)
      : base(file)
    {
      m_bExtendRhinoMenus = bExtendRhinoMenus;
      ItemAdded += MenuCollection_ItemAdded;
    }

    public bool ExtendRhinoMenus { get { return m_bExtendRhinoMenus; } }

    /// <summary>
    /// Returns the extend Rhino menus top level menu object for the rui file
    /// </summary>
    public Menu ExtendRhinoMenusTopMenu
    {
      get
      {
        //If collection has these menus and a top level extend Rhino menu dummy
        //item has not be created yet, then create one and return it.
        if (ExtendRhinoMenus)
        {
          if (Count < 1)
          {
            Menu extend_menu = new Menu {m_Guid = new Guid("{D58CEAE7-FDB0-4104-80DA-274B94AD44A9}"), TextString = "Extend Rhino Menus"};
            AddItem(extend_menu);
            extend_menu.Dispose();
          }

          return ItemFrom(0);
        }

        return null;
      }
    }

    /// <summary>
    /// Calls the Rui Api to convert the extended Rhino menus collection into
    /// a real menu associated with the rui file.
    /// </summary>
    /// <returns></returns>
    public bool ExtendRhinoMenuAddToRhino()
    {
      if (!ExtendRhinoMenus)
        return false;

      Menu menuExtendRhinoMenu = ExtendRhinoMenusTopMenu;

      //No Extend Rhino Menus, nothing to do
      if (menuExtendRhinoMenu == null)
        return false;

      //No commands, nothing to do
      if (menuExtendRhinoMenu.Count < 1)
        return true;

      //Create the extend Rhino menus association
      var extend_rhino_menus = menuExtendRhinoMenu.NewRuiCreateMenu();
      if (extend_rhino_menus == null || extend_rhino_menus.m_MenuItems == null)
        return false;
      if (extend_rhino_menus.m_MenuItems.Count < 1)
        return true;

      for (int i = extend_rhino_menus.m_MenuItems.Count - 1; i >= 0; i--)
      {
        var item = extend_rhino_menus.m_MenuItems[i];
        if (item == null) 
          continue;

        if (!RuiUtilities.ExtendRhinoMenu(ref item))
        {
          var sub_menu = item.m_SubMenu;
          if ( sub_menu != null && !String.IsNullOrEmpty(sub_menu.m_sExtendRhinoMenuString) )
          {
            item.m_sExtendRhinoMenuString = sub_menu.m_sExtendRhinoMenuString;
            sub_menu.m_sExtendRhinoMenuString = "";

            RuiUtilities.ExtendRhinoMenu(ref item);
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Calls the Rui API to remove an associated and extended Rhino menu that
    /// is currently loaded from the main Rhino menus.
    /// </summary>
    internal void DeleteExtendedItems()
    {
      if (ExtendRhinoMenusTopMenu != null)
        DeleteExtendedMenu(0);
    }

    public override bool DeleteItem(int index)
    {
      if (ExtendRhinoMenus)
        DeleteExtendedMenu(index);
      else
        DeleteLocalMenu(index);

      return base.DeleteItem(index);
    }

    void DeleteExtendedMenu(int index)
    {
      if (ExtendRhinoMenus)
      {
        try
        {
          Menu menu = ItemFrom(index);
          if (menu == ExtendRhinoMenusTopMenu) //Deleting everything, remove items from menus
          {
            Guid fileId = File.ID;
            while (menu.Count > 0)
            {
              MenuItem mi = menu[0];
              bool isSubItem = (mi.SubMenu != null);

              string path = isSubItem ? mi.SubMenu.ExtendRhinoMenu : mi.ExtendRhinoMenu;
              if (!String.IsNullOrEmpty(path))
              {
                Guid menuId = isSubItem ? mi.SubMenu.ID : menu.ID;
                Guid miid = isSubItem ? Guid.Empty : mi.ID;

                int itemIndex = -1;
                IntPtr hMenu = RuiUtilities.FindExtendMenuItem(path, fileId, menuId, miid, ref itemIndex);
                if (hMenu != IntPtr.Zero && itemIndex >= 0)
                  RhInteropServices.DeleteMenu(hMenu, (uint)itemIndex, RuiMenuConstants.MF_BYPOSITION);
              }

              menu.DeleteItem(0);
            }
          }
        }
        catch (Exception ex)
        { Runtime.HostUtils.ExceptionReport(ex); }
      }
    }

    private void DeleteLocalMenu(int index)
    {
      try
      {
        Menu menu = ItemFrom(index);
        if (menu != null)
        {
          int pos = -1;
          IntPtr menuHandle = RuiUtilities.FindExtendMenuItem(menu.ExtendRhinoMenu, File.ID, menu.ID, Guid.Empty, ref pos);
          if (IntPtr.Zero != menuHandle && pos > 0 && RhInteropServices.DeleteMenu(menuHandle, (uint)pos, RuiMenuConstants.MF_BYPOSITION) > 0)
            RhInteropServices.DrawMenuBar(menuHandle);

          var menu_stack = new List<Menu> {menu};
          for (int i = 0; i < menu_stack.Count; i++)
          {
            for (int j = 0; j < menu_stack[i].Count; j++)
            {
              var it = menu_stack[i].ItemFrom(j);
              if (it.SubMenu != null)
                menu_stack.Add(it.SubMenu);
            }
          }

          menu.Dispose();
        }
      }
      catch (Exception ex)
      { Runtime.HostUtils.ExceptionReport(ex); }
    }

    /// <summary>
    /// Event handler called when the collection has an added item.  Goes through
    /// the added menu item, and finds all the sub menus so proper references can
    /// be updated.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="index"></param>
    /// <param name="menu"></param>
    void MenuCollection_ItemAdded(Collection<Menu> sender, int index, Menu menu)
    {
      if (menu != null)
      {
        var sub_menus = new List<Menu>();
        for (int i = 0; i < menu.Count; i++)
        {
          MenuItem item = menu[i];
          if (item.SubMenu != null)
            sub_menus.Add(item.SubMenu);
        }

        for (int i = 0; i < sub_menus.Count; i++)
        {
          Menu sub_menu = sub_menus[i];
          sub_menu.m_ItemCollection = this;
          for (int j = 0; j < sub_menu.Count; j++)
          {
            MenuItem item = sub_menu[j];
            item.ParentItem = sub_menu;
            if (item.SubMenu != null)
              sub_menus.Add(item.SubMenu);
          }
        }
      }
    }

    /// <summary>
    /// Searches for a menu with a matching id in this collection.
    /// </summary>
    /// <param name="id">Id to match against.</param>
    /// <returns>First menu with the id.</returns>
    public Menu FindMenu(Guid id)
    {
      if (!ExtendRhinoMenus && File != null && id == File.ExtendRhinoMenus.ExtendRhinoMenusTopMenu.ID)
        return File.ExtendRhinoMenus.ExtendRhinoMenusTopMenu;
      Menu menu = null;
      for (int i = 0; menu == null && i < Count; menu = FindMenu(Item(i), id), i++)
      {
      }
      return menu;
    }
    public Menu FindMenu(Menu menu, Guid id)
    {
      Menu mnu = null;
      if (menu != null)
      {
        if (menu.ID == id)
          mnu = menu;

        for (int i = 0; mnu == null && i < menu.Count; i++)
        {
          var item = menu.ItemFrom(i);
          if (item != null && item.SubMenu != null)
            mnu = (item.SubMenu.ID == id) ? item.SubMenu : FindMenu(item.SubMenu, id);
        }
      }

      return mnu;
    }

    public override string DefaultNewNamePrefix { get { return Localization.LocalizeString("Menu", 95); } }

    public override bool ModifyItem(Guid guidItemToModify, Menu itemToModify)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public override string RuiTag
    {
      get { return RuiFileNodeName(ExtendRhinoMenus); }
    }

    public override string RuiItemTag
    {
      get { return "menu"; }
    }

    internal void Dump()
    {
      foreach (Menu menu in this)
        menu.Dump("");
    }
  }
}
