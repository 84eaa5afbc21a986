/*
 * Represents one toolbar as a collection of toolbar items, adding a bitmap id, an item display
 * style and a menu-bitmap cache flag to the generic item container. Copying, XML parsing and XML
 * writing each run the base class step first and then handle these extra fields. The bitmap id and
 * display style setters mark the bar modified only when a value changes. Items can link to other
 * toolbars, which drives the self-link check on insertion and the recursive bitmap caching.
 * PopUpToolBar shows the bar in a pop-up control placed relative to a screen point.
 */
using System;
using System.Windows.Forms;

namespace Toolbars
{
  internal sealed class ToolBar : Rhino.UI.Generic.ItemWithSubItems<ToolBar, ToolBarItem>
  {
    public ToolBar() { }
    /// <summary>
    /// The base copy runs first, then CopyFrom copies the base state again through BaseCopyFrom
    /// along with this class's three fields, so a copy carries the bitmap id, display style and
    /// cached flag.
    /// </summary>
    public ToolBar(ToolBar src) : base(src) { CopyFrom(src); }

    public override ToolBar Clone()
    {
      return new ToolBar(this);
    }

    public override void CopyFrom(ToolBar src)
    {
      BaseCopyFrom(src);

      if (null != src)
      {
        m_bitmap_id = src.m_bitmap_id;
        m_item_display_style = src.m_item_display_style;
        m_menu_bitmaps_cached = src.m_menu_bitmaps_cached;
      }
    }

    public override string DefaultNewNamePrefix { get { return Rhino.UI.Localization.LocalizeString("Toolbar item", 185); } }

    public override bool ModifyItem(Guid guidItemToModify, ToolBarItem itemToModify)
    {
      // This function replaces the properties of item given by guidItemToModify with those of itemToModify.
      // The ID of the modified item does not change.

      ToolBarItem mod_item = ItemFrom(guidItemToModify);
      // When no item has the given id, the method returns false and does not raise ItemModified.
      bool success = (null != mod_item);
      if (null != mod_item)
      {
        Guid guid = mod_item.ID;
        // The snapshot is taken before overwriting, so ItemModified receives the old state
        // alongside the modified item.
        ToolBarItem change_item = mod_item.Clone();
        mod_item.CopyFrom(itemToModify);
        // CopyFrom brings over the source item's id and import origin. The id is restored and both
        // import fields are emptied, so the item keeps its own identity.
        mod_item.m_Guid = guid;
        mod_item.m_ImportedFromFile = Guid.Empty;
        mod_item.m_ImportedFromItem = Guid.Empty;

        if (null != ItemModified)
          ItemModified(this, change_item, mod_item);
      }
      return success;
    }

    public override string RuiTag { get { return "tool_bar"; } }
    public override string RuiSubItemTag { get { return "tool_bar_item"; } }

    private Rhino.UI.Controls.RuiSettings.ItemDisplayStyle m_item_display_style;
    internal Rhino.UI.Controls.RuiSettings.ItemDisplayStyle ToolBarItemItemDisplayStyle
    {
      get { return m_item_display_style; }
      set
      {
        // Only a real change sets the modified flag, so assigning the current value leaves the bar
        // unmodified. BitmapId follows the same rule.
        if (value != m_item_display_style)
        {
          m_bIsModified = true;
          m_item_display_style = value;
        }
      }
    }

    public bool BitmapExists
    {
      get
      {
        // Returns false when the bar belongs to no file. Otherwise it checks the file's bitmaps
        // for BitmapId at the current toolbar image size setting.
        return (null != File && File.Bitmaps.Exists(Rhino.UI.Controls.RuiSettings.ToolBar, BitmapId));
      }
    }

    private Guid m_bitmap_id = Guid.Empty;
    public override Guid BitmapId
    {
      get { return m_bitmap_id; }
      set
      {
        if (value != m_bitmap_id)
        {
          m_bIsModified = true;
          m_bitmap_id = value;
        }
      }
    }

    public bool IncludesLinkedItem
    {
      get
      {
        // Stops at the first item whose link style is not Unlinked, so an empty bar yields false.
        for (int i = 0; i < Count; i++)
        {
          if (ItemFrom(i).LinkStyle != ToolbarItemLinkStyle.Unlinked)
            return true;
        }
        return false;
      }
    }

    public override int AddItemAtIndex(ToolBarItem itemToAdd, int insertAt)
    {
      // An item linked to this bar's own id is refused with a printed message and a result of -1.
      // Every other item, including null, goes to the base insert.
      if( null != itemToAdd && itemToAdd.LinkedToolBarId == ID)
      {
        Rhino.RhinoApp.Write(String.Format(Rhino.UI.Localization.LocalizeString("Can not add item \"{0}\" to toolbar \"{1}\", can not be linked to itself\n", 186), itemToAdd, this));
        return -1;
      }
      return base.AddItemAtIndex(itemToAdd, insertAt);
    }

    internal override bool Parse(System.Xml.XmlNode node)
    {
      bool success = base.Parse(node);
      // The extra attributes are read only when the base parse succeeds.
      if (success)
      {
        Rhino.UI.XML.StringParse.TryGetAttributeGuid(node, "bitmap_id", out m_bitmap_id);
        Rhino.UI.Controls.RuiSettings.ItemDisplayStyleFromNodeAttribute(node, "item_display_style", ref m_item_display_style);
      }
      return success;
    }

    internal override void WriteItemAttributes(System.Xml.XmlWriter writer)
    {
      base.WriteItemAttributes(writer);
      // Each attribute is written only when it differs from the empty id or a zero style, so
      // default values are left out of the output.
      if (Guid.Empty != BitmapId)
        writer.WriteAttributeString("bitmap_id", BitmapId.ToString());

      if (0 != (int)ToolBarItemItemDisplayStyle)
        Rhino.UI.Controls.RuiSettings.WriteNodeAttributeItemDisplayStyleAttribute(writer, "item_display_style", ToolBarItemItemDisplayStyle);
    }


    private bool m_menu_bitmaps_cached = false;
    public bool MenuBitmapsCached { get { return m_menu_bitmaps_cached; } set { m_menu_bitmaps_cached = value; } }

    /// <summary>
    /// Extracts small bitmaps for the toolbar and each item. An item's bitmap is taken from the
    /// file named by its macro id when that id is not this file. Linked toolbars are visited
    /// recursively; the MenuBitmapsCached check skips bars already visited, and a bar is marked
    /// before its items are processed. A null File leaves the flag false.
    /// </summary>
    public void CacheMenuBitmaps()
    {
      // Force cache of bitmaps
      var file = File;
      if (null != file)
      {
        m_menu_bitmaps_cached = true;
        file.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, BitmapId);
        for (int i = 0; i < Count; i++)
        {
          ToolBarItem item = m_CollectionItems.Item(i);
          Guid macro_file_id;
          Guid bitmap_id;
          item.GetBitmapMacroId(out macro_file_id, out bitmap_id);
          // An empty macro file id, or this file's own id, means the bitmap lives in this file.
          // Any other id is looked up, and a file that cannot be found is skipped.
          RuiFile other_file = (Guid.Empty == macro_file_id || macro_file_id == file.ID) ? file : Rhino.UI.RuiEnvironment.GetRuiFile(macro_file_id);
          if (null != other_file)
            other_file.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, bitmap_id);

          if( ToolbarItemLinkStyle.Unlinked != item.LinkStyle)
          {
            var linked_tool_bar = item.LinkedToolBar;
            if (null != linked_tool_bar && false == linked_tool_bar.MenuBitmapsCached)
              linked_tool_bar.CacheMenuBitmaps();
          }
        }
        m_menu_bitmaps_cached = true;
      }
    }

    internal enum PopUpToolBarJustification
    {
      TopLeft = 1,
      TopRight = 2,
      BottomLeft = 3,
      BottomRight = 4,
      Center = 5
    }

    internal bool PopUpToolBar(PopUpToolBarJustification justify, System.Drawing.Point ptScreen, Control poppedUpFrom, ToolBarItem floatToTop)
    {
      bool success = true;

      // A linked item is not floated to the top; it is dropped, and the pop-up opens without one.
      if (null != floatToTop && ToolbarItemLinkStyle.Unlinked != floatToTop.LinkStyle)
        floatToTop = null;

      try
      {
        // Both coordinates set to Int32.MinValue mean the current cursor position is used instead.
        if (ptScreen.X == System.Int32.MinValue && ptScreen.Y == System.Int32.MinValue)
          ptScreen = System.Windows.Forms.Cursor.Position;

        var popup_control = new Rhino.UI.Controls.ToolBarPopUpUserControl(poppedUpFrom, floatToTop);
        popup_control.LoadToolBar(this);
        System.Drawing.Point pt = ptScreen;
        // Moves the top-left corner so the given point lands at the chosen corner or at the
        // centre; TopLeft has no case and uses the point unchanged. For example, Center with an
        // initial size of 200 by 100 at (500, 400) gives a corner of (400, 350).
        switch (justify)
        {
          case PopUpToolBarJustification.Center:
            pt.X = ptScreen.X - popup_control.InitialSize.Width / 2;
            pt.Y = ptScreen.Y - popup_control.InitialSize.Height / 2;
            break;
          case PopUpToolBarJustification.TopRight:
            pt.X = ptScreen.X - popup_control.InitialSize.Width;
            break;
          case PopUpToolBarJustification.BottomRight:
            pt.X = ptScreen.X - popup_control.InitialSize.Width;
            pt.Y = ptScreen.Y - popup_control.InitialSize.Height;
            break;
          case PopUpToolBarJustification.BottomLeft:
            pt.Y = ptScreen.Y - popup_control.InitialSize.Height;
            break;
        }
        popup_control.ShowToolBar(pt);
      }
      catch
      {
        // Any exception while building or showing the pop-up is swallowed and reported only as a
        // false result.
        success = false;
      }
      return success;
    }
  }
}
