using System;
using System.Collections.Generic;
using System.Xml;
using Rhino.UI;
using Rhino.UI.Generic;

namespace Toolbars
{
  /// <summary>
  /// The macro library of one customization file, stored under the "macros" element.
  /// </summary>
  internal sealed class MacroCollection : Collection<Macro>
  {
    public static string RuiFileNodeName
    {
      get { return "macros"; }
    }

    public static MacroCollection CreateFromXmlNode(RuiFile parentFile, XmlNode node)
    {
      if (string.Compare(node.Name, RuiFileNodeName, StringComparison.Ordinal) != 0)
        return null;
      MacroCollection col = new MacroCollection(parentFile);
      col.Parse(node);
      return col;
    }

    public MacroCollection(RuiFile file)
      : base(file)
    {
    }

    public Macro this[int index]
    {
      get { return Item(index); }
    }

    public override string DefaultNewNamePrefix
    {
      get { return Localization.LocalizeString("Macro", 480); }
    }

    public override string RuiTag
    {
      get { return RuiFileNodeName; }
    }

    public override string RuiItemTag
    {
      get { return "macro_item"; }
    }

    /// <summary>
    /// Replaces the stored macro's contents and keeps its ID, so the buttons and menu items that
    /// name it by ID run the new script. Handlers get a clone of the old state and the live macro.
    /// </summary>
    public override bool ModifyItem(Guid guidItemToModify, Macro itemToModify)
    {
      Macro macro = ItemFrom(guidItemToModify);
      if (null == macro)
        return false;
      Guid id = macro.ID;
      Macro old_macro = macro.Clone();
      macro.CopyFrom(itemToModify);
      macro.m_Guid = id;
      macro.m_ImportedFromFile = Guid.Empty;
      macro.m_ImportedFromItem = Guid.Empty;
      macro.IsModified = true;
      if (ItemModified != null)
        ItemModified(this, old_macro, macro);
      return true;
    }

    /// <summary>
    /// Finds the menu items and toolbar buttons of this file that use a macro, adds them to the lists
    /// and returns how many were found. libraryId names the macro's library file; Guid.Empty means
    /// the macro is in this file.
    /// </summary>
    public int MacroReferenceCount(Guid libraryId, Guid macroId, ref List<MenuItem> menuItems, ref List<ToolBarItem> leftButtonItems, ref List<ToolBarItem> rightButtonItems)
    {
      menuItems = menuItems ?? new List<MenuItem>();
      leftButtonItems = leftButtonItems ?? new List<ToolBarItem>();
      rightButtonItems = rightButtonItems ?? new List<ToolBarItem>();
      RuiFile file = File;
      if (null == file || Guid.Empty == macroId)
        return 0;
      int count = 0;
      Func<Guid, bool> same_library = id => Guid.Empty == libraryId ? (Guid.Empty == id || file.ID == id) : libraryId == id;
      var menus = new List<Menu>();
      foreach (Menu m in file.Menus)
        menus.Add(m);
      foreach (Menu m in file.ExtendRhinoMenus)
        menus.Add(m);
      for (int i = 0; i < menus.Count; i++)
      {
        foreach (MenuItem item in menus[i])
        {
          if (item.IsSubMenu)
            menus.Add(item.SubMenu);
          else if (item.MacroId == macroId && same_library(item.MacroLibraryId))
          {
            menuItems.Add(item);
            count++;
          }
        }
      }
      foreach (ToolBar tb in file.ToolBars)
      {
        foreach (ToolBarItem item in tb)
        {
          if (item.LeftMacroId == macroId && same_library(item.LeftMacroLibraryId))
          {
            leftButtonItems.Add(item);
            count++;
          }
          if (item.RightMacroId == macroId && same_library(item.RightMacroLibraryId))
          {
            rightButtonItems.Add(item);
            count++;
          }
        }
      }
      return count;
    }
  }
}
