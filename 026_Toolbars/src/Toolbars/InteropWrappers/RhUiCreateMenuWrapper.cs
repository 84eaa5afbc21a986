/*
 * Converts menu descriptions between managed MRuiCreateMenu trees and native CRuiCreateMenu trees,
 * setting and reading each field through UnsafeNativeMethods calls keyed by small slot numbers.
 * RuiUtilities builds a native tree from a managed one and passes it to a native menu-bar call. On
 * success it writes the native handle and item index back into the managed nodes, then deletes the
 * native tree. A master list ties the two sides together: every managed node sits in it at the
 * index stored in the native node's int slot 1. MCreateFromCCreate goes the other way, building a
 * new managed tree from a native pointer.
 */
#pragma warning disable CA1416 // Validate platform compatibility

using System;
using System.Collections.Generic;
using Rhino.Runtime.InteropWrappers;

namespace Toolbars.InteropWrappers
{
  /// <summary>
  /// A .Net wrapper for CRuiCreateMenu
  /// </summary>
  internal class MRuiCreateMenu
  {
    public string m_sMenuString = string.Empty;
    public string m_sExtendRhinoMenuString = string.Empty;
    public bool m_bIsSeporator;
    public bool m_bChecked;
    public uint m_RuntimeMenuItemID;
    public IntPtr m_hBitmap = IntPtr.Zero;
    public Guid m_idFile = Guid.Empty;
    public Guid m_idMenu = Guid.Empty;
    public Guid m_idMenuItem = Guid.Empty;
    public bool m_bEnabled = true;
    public MRuiCreateMenu m_SubMenu = null;
    /// <summary>
    /// Filled from the native node by UpdateMasterList after a successful add or modify, and by
    /// CopyCCreateToMCreate when reading a native tree.
    /// </summary>
    public IntPtr m_hMenu = IntPtr.Zero; //origin hMenu
    public int m_iMenuItemIndex = -1;
    /// <summary>
    /// Child items in display order; each becomes a native item appended to the parent in the same
    /// order.
    /// </summary>
    public readonly List<MRuiCreateMenu> m_MenuItems = new List<MRuiCreateMenu>();
    /// <summary>
    /// The default -2 lies below every custom_menu_type value, whose lowest is -1; it is copied
    /// unchanged to native int slot 2.
    /// </summary>
    public int m_iCustomMenuType = -2;

    internal enum custom_menu_type
    {
      afx_special_menu = -1,

      plug_in_menu = 0,
      plug_in_help_menu = 1,

      render_plug_in_menu = 2,

      skin_menu = 3,

      dynamic_menu = 4,

      context_menu = 5,

      xml_menu = 6
    }

    /// <summary>
    /// Fills an already allocated native node from one managed node, depth first. The submenu gets
    /// a freshly created native object, and each item gets one appended to this node.
    /// </summary>
    private static void CopyMCreateToCCreate(MRuiCreateMenu menu, IntPtr dest, ref List<MRuiCreateMenu> masterList)
    {
      if (IntPtr.Zero == dest || null == menu)
        return;

      // Int slot 1 is set to the list count before the node is added, so the stored number is this
      // node's list index. For a root whose submenu has no items and which has two items, the root
      // gets 0, the submenu 1, and the items 2 and 3.
      UnsafeNativeMethods.CRuiCreateMenu_SetInt(dest, 1, masterList.Count);
      masterList.Add(menu); //Keep the current object alive during UI process
      UnsafeNativeMethods.CRuiCreateMenu_SetString(dest, 0, menu.m_sMenuString);
      UnsafeNativeMethods.CRuiCreateMenu_SetString(dest, 1, menu.m_sExtendRhinoMenuString);

      // With no bitmap handle the native bitmap is never set, so it keeps whatever the new native
      // object starts with.
      if (IntPtr.Zero != menu.m_hBitmap)
      {
        UnsafeNativeMethods.CRuiCreateMenu_Bitmap(dest, true, menu.m_hBitmap);
      }

      UnsafeNativeMethods.CRuiCreateMenu_SetGuid(dest, 0, menu.m_idFile);
      UnsafeNativeMethods.CRuiCreateMenu_SetGuid(dest, 1, menu.m_idMenu);
      UnsafeNativeMethods.CRuiCreateMenu_SetGuid(dest, 2, menu.m_idMenuItem);
      UnsafeNativeMethods.CRuiCreateMenu_SetBool(dest, 0, menu.m_bIsSeporator);
      UnsafeNativeMethods.CRuiCreateMenu_SetBool(dest, 1, menu.m_bChecked);
      UnsafeNativeMethods.CRuiCreateMenu_SetBool(dest, 2, menu.m_bEnabled);
      UnsafeNativeMethods.CRuiCreateMenu_SetUInt(dest, 0, menu.m_RuntimeMenuItemID);

      // A null m_SubMenu yields IntPtr.Zero, which is still passed to the native submenu setter.
      IntPtr pSubMenu = CCreateFromMCreate(menu.m_SubMenu, ref masterList);
      UnsafeNativeMethods.CRuiCreateMenu_SubMenu(dest, true, pSubMenu);

      UnsafeNativeMethods.CRuiCreateMenu_SetInt(dest, 2, menu.m_iCustomMenuType);

      foreach (MRuiCreateMenu item in menu.m_MenuItems)
      {
        IntPtr itemIntPtr = UnsafeNativeMethods.CRuiCreateMenu_MenuItems_AppendNew(dest);
        CopyMCreateToCCreate(item, itemIntPtr, ref masterList);
      }
    }

    /// <summary>
    /// Convert a DotNetMMenu to a pointer to CRuiCreateMenu
    /// </summary>
    /// <param name="menu"> The menu you want to convert </param>
    /// <param name="masterList"> The master list to store all the MRuiCreateMenu object.
    /// During the UI process, C# GC may collect the object, so the master list is used
    /// to keep one extra ref for the object to prevent GC collection. </param>
    /// <returns> The pointer to the C CRuiCreateMenu object or IntPtr.Zero if input null </returns>
    public static IntPtr CCreateFromMCreate(MRuiCreateMenu menu, ref List<MRuiCreateMenu> masterList)
    {
      if (null == menu)
        return IntPtr.Zero;

      // If native allocation fails, Zero is returned and nothing is added to the master list.
      IntPtr intPtr = UnsafeNativeMethods.CRuiCreateMenu_New();
      if (IntPtr.Zero != intPtr)
      {
        CopyMCreateToCCreate(menu, intPtr, ref masterList);
      }
      return intPtr;
    }

    /// <summary>
    /// Walks a native tree built by CCreateFromMCreate and finds each node's managed twin through
    /// the index in int slot 1. An index outside the list skips that node and everything below it.
    /// For each match it copies back the item index from int slot 0 and the menu handle. It then
    /// recurses into the items counted in int slot 3, and afterwards into the submenu.
    /// </summary>
    public static void UpdateMasterList(IntPtr menu, ref List<MRuiCreateMenu> masterList)
    {
      int menuIndex = UnsafeNativeMethods.CRuiCreateMenu_GetInt(menu, 1);
      if (menuIndex < 0 || menuIndex >= masterList.Count)
        return;
      MRuiCreateMenu mMenu = masterList[menuIndex];
      mMenu.m_iMenuItemIndex = UnsafeNativeMethods.CRuiCreateMenu_GetInt(menu, 0);
      mMenu.m_hMenu = UnsafeNativeMethods.CRuiCreateMenu_MenuHandle(menu);

      {
        int sub_menu_count = UnsafeNativeMethods.CRuiCreateMenu_GetInt(menu, 3);
        for (int i = 0; i < sub_menu_count; i++)
        {
          UpdateMasterList(UnsafeNativeMethods.CRuiCreateMenu_MenuItems_GetAt(menu, i), ref masterList);
        }
      }

      {
        IntPtr subMenu = UnsafeNativeMethods.CRuiCreateMenu_SubMenu(menu, false, IntPtr.Zero);
        if (subMenu != IntPtr.Zero)
          UpdateMasterList(subMenu, ref masterList);
      }
    }

    /// <summary>
    /// Of the three flags, only the separator flag is read back here. Checked and enabled keep
    /// their field defaults, and m_hBitmap stays zero.
    /// </summary>
    private static void CopyCCreateToMCreate(IntPtr source, MRuiCreateMenu dest)
    {
      if (IntPtr.Zero == source || null == dest)
        return;

      // Each string is read through its own StringHolder, which is disposed as soon as the text
      // has been copied out.
      using (StringHolder sh = new StringHolder())
      {
        IntPtr ptr_this = sh.NonConstPointer();
        UnsafeNativeMethods.CRuiCreateMenu_GetString(source, 0, ptr_this);
        dest.m_sMenuString = sh.ToString();
      }

      using (StringHolder sh = new StringHolder())
      {
        IntPtr ptr_this = sh.NonConstPointer();
        UnsafeNativeMethods.CRuiCreateMenu_GetString(source, 1, ptr_this);
        dest.m_sExtendRhinoMenuString = sh.ToString();
      }


      dest.m_bIsSeporator = UnsafeNativeMethods.CRuiCreateMenu_GetBool(source, 0, false);

      dest.m_RuntimeMenuItemID = UnsafeNativeMethods.CRuiCreateMenu_GetUInt(source, 0);
      dest.m_iMenuItemIndex = UnsafeNativeMethods.CRuiCreateMenu_GetInt(source, 0);
      dest.m_idFile = UnsafeNativeMethods.CRuiCreateMenu_GetGuid(source, 0);
      dest.m_idMenu = UnsafeNativeMethods.CRuiCreateMenu_GetGuid(source, 1);
      dest.m_idMenuItem = UnsafeNativeMethods.CRuiCreateMenu_GetGuid(source, 2);

      // Recursive; the field becomes null when the native node has no submenu.
      dest.m_SubMenu = MCreateFromCCreate(UnsafeNativeMethods.CRuiCreateMenu_SubMenu(source, false, IntPtr.Zero));
      dest.m_hMenu = UnsafeNativeMethods.CRuiCreateMenu_MenuHandle(source);
      dest.m_iCustomMenuType = UnsafeNativeMethods.CRuiCreateMenu_GetInt(source, 2);


      int sub_menu_count = UnsafeNativeMethods.CRuiCreateMenu_GetInt(source, 3);
      for (int i = 0; i < sub_menu_count; i++)
      {
        IntPtr subMenu = UnsafeNativeMethods.CRuiCreateMenu_MenuItems_GetAt(source, i);
        // Zero entries are skipped, so m_MenuItems can end up with fewer entries than the native
        // count.
        if (IntPtr.Zero == subMenu)
          continue;
        MRuiCreateMenu currentMenuItem = MCreateFromCCreate(subMenu);
        if (null != currentMenuItem)
          dest.m_MenuItems.Add(currentMenuItem);
      }
    }

    /// <summary>
    /// Convert a CRhinoCreateMenu object to a DotNetMMenu object.
    /// </summary>
    /// <param name="pointer"> The CRhinoCreateMenu pointer </param>
    /// <returns> The converted MRuiCreateMenu or null if given pointer is null </returns>
    public static MRuiCreateMenu MCreateFromCCreate(IntPtr pointer)
    {
      if (IntPtr.Zero == pointer)
      {
        return null;
      }
      MRuiCreateMenu menu = new MRuiCreateMenu();
      CopyCCreateToMCreate(pointer, menu);
      return menu;
    }
  }

  static class RuiUtilities
  {
    /// <summary>
    /// The native tree is deleted whether or not the call succeeds. The managed nodes, reached
    /// through the master list, receive their handle and index only when it succeeds. The ref
    /// parameter is never reassigned.
    /// </summary>
    public static bool AddMenuToMenuBar(ref MRuiCreateMenu menu)
    {
      if (null == menu)
        return false;

      List<MRuiCreateMenu> masterList = new List<MRuiCreateMenu>();

      IntPtr pMenu = MRuiCreateMenu.CCreateFromMCreate(menu, ref masterList);

      if (IntPtr.Zero == pMenu)
        return false;

      bool rc = UnsafeNativeMethods.CRuiCreateMenu_AddMenuToMenuBar(pMenu);

      if (rc)
      {
        MRuiCreateMenu.UpdateMasterList(pMenu, ref masterList);
      }

      UnsafeNativeMethods.CRuiCreateMenu_Delete(pMenu);

      return rc;
    }

    /// <summary>
    /// Same sequence as AddMenuToMenuBar, but the native call receives the file and menu ids of the
    /// menu to change.
    /// </summary>
    public static bool ModifyMenuBarMenu(Guid idRuiFile, Guid idRuiMenu, MRuiCreateMenu menu)
    {
      if (null == menu)
        return false;

      List<MRuiCreateMenu> masterList = new List<MRuiCreateMenu>();

      IntPtr pMenu = MRuiCreateMenu.CCreateFromMCreate(menu, ref masterList);

      if (IntPtr.Zero == pMenu)
        return false;

      bool rc = UnsafeNativeMethods.CRuiCreateMenu_ModifyMenuBar(idRuiFile, idRuiMenu, pMenu);

      if (rc)
      {
        MRuiCreateMenu.UpdateMasterList(pMenu, ref masterList);
      }

      UnsafeNativeMethods.CRuiCreateMenu_Delete(pMenu);

      return rc;
    }

    /// <summary>
    /// Unlike the two calls above, this one makes no write-back, so handles and indexes in the
    /// managed tree stay as they were.
    /// </summary>
    public static bool ExtendRhinoMenu(ref MRuiCreateMenu menu)
    {

      if (null == menu)
        return false;

      List<MRuiCreateMenu> masterList = new List<MRuiCreateMenu>();

      IntPtr pMenu = MRuiCreateMenu.CCreateFromMCreate(menu, ref masterList);

      if (IntPtr.Zero == pMenu)
        return false;

      bool rc = UnsafeNativeMethods.CRuiCreateMenu_ExtendRhinoMenu(pMenu);

      UnsafeNativeMethods.CRuiCreateMenu_Delete(pMenu);

      return rc;
    }

    /// <summary>
    /// Appends the top-level main menu items to menus.m_MenuItems without clearing existing
    /// entries; menus must be non-null whenever items are copied.
    /// </summary>
    public static bool GetRhinoMainMenus(ref MRuiCreateMenu menus)
    {
      IntPtr pMenu = UnsafeNativeMethods.CRuiCreateMenu_New();
      if (IntPtr.Zero == pMenu)
        return false;

      UnsafeNativeMethods.CRuiCreateMenu_GetRhinoMenuItems(pMenu);
      int count = UnsafeNativeMethods.CRuiCreateMenu_GetInt(pMenu, 3);

      // Items are copied only when the count exceeds 1, yet the result is count > 0. A count of 1
      // therefore returns true with nothing appended; a count of 0 returns false.
      if (count > 1)
      {
        // Add each menu item to the collection
        for (int i = 0; i < count; i++)
        {
          IntPtr subMenu = UnsafeNativeMethods.CRuiCreateMenu_MenuItems_GetAt(pMenu, i);
          if (IntPtr.Zero == subMenu)
            continue;
          MRuiCreateMenu currentMenuItem = MRuiCreateMenu.MCreateFromCCreate(subMenu);
          if (null != currentMenuItem)
            menus.m_MenuItems.Add(currentMenuItem);
        }
      }

      UnsafeNativeMethods.CRuiCreateMenu_Delete(pMenu);

      return (count > 0);
    }

    /// <summary>
    /// itemIndex is passed by ref to the native lookup, which may update it along with the returned
    /// pointer.
    /// </summary>
    public static IntPtr FindExtendMenuItem(string englishMenuPath, Guid idFile, Guid idMenu, Guid idMenuItem, ref int itemIndex)
    {
      return UnsafeNativeMethods.CRuiCreateMenu_FindExtendMenuItem(englishMenuPath, idFile, idMenu, idMenuItem, ref itemIndex);
    }

    public static IntPtr MainMenu()
    {
      return UnsafeNativeMethods.CRuiCreateMenu_MainMenu();
    }

    /// <summary>
    /// All four flags are forwarded unchanged to the native toolbar manager, and its result is
    /// returned as is.
    /// </summary>
    public static bool ReadToolbarFile(string fileName, bool createToolBars, bool recalcLayout, bool showProgressControl)
    {
      return UnsafeNativeMethods.CRhinoUiToolBarManager_ReadTBFile(fileName, createToolBars, recalcLayout, showProgressControl);
    }
  }
}
