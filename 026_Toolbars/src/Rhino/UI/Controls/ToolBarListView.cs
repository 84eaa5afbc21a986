using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Toolbars;
using ToolBar = Toolbars.ToolBar;

namespace Rhino.UI.Controls
{
  /// <summary>
  /// Provides a ListView-derived control that contains an item
  /// for all toolbars in a file.
  /// </summary>
  internal class ToolBarListView : ListView
  {
    /// <summary>
    /// True until the owner-draw handlers are attached; they are attached only if OwnerDraw is
    /// already set when Initialize first runs.
    /// </summary>
    private bool m_bHook = true;

    public ToolBarListView()
    {
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>
    /// Initializes the ListView.
    /// </summary>
    /// <param name="toolbars">Collection of tools to display.</param>
    public void Initialize(ToolBarCollection toolbars, Guid guidSelected)
    {
      Items.Clear();

      if (m_bHook && OwnerDraw)
      {
        m_bHook = false;
        DrawSubItem += ToolBarListView_DrawSubItem;
        DrawColumnHeader += ToolBarListView_DrawColumnHeader;
        DrawItem += ToolBarListView_DrawItem;
      }

      if (null != toolbars)
      {
        // Toolbars are added in sorted order, so item indices differ from collection indices.
        var sorted_toolbars = toolbars.GetSortedList();
        if (null != sorted_toolbars)
        {
          for (int i = 0; i < sorted_toolbars.Count; i++)
            AddToolBar(sorted_toolbars[i]);
        }
      }

      SelectToolBar(guidSelected);
    }

    private void ToolBarListView_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
      // Falls back to default drawing unless Details or List view with a small image list is in
      // use.
      e.DrawDefault = true;

      if(null != e.Item && null != SmallImageList)
      {
        if (View == View.Details || View == View.List)
        {
          e.DrawDefault = false;

          bool bIsSelected = (null != e.Item) && (e.Item.Selected);

          Rectangle bmrect = e.Item.Bounds;
          // Square icon column the height of the row plus 3 pixels, e.g. 19 px wide for a 16 px
          // row.
          bmrect.Width = bmrect.Height + 3;
          Rectangle strrect = e.Item.Bounds;
          strrect.X += bmrect.Width;
          strrect.Width -= bmrect.Width;

          // An unfocused control draws the selection in Control color instead of Highlight.
          Brush highlight_brush = Focused ? SystemBrushes.Highlight : SystemBrushes.Control;
          Brush highlight_text_brush = Focused ? SystemBrushes.HighlightText : SystemBrushes.ControlText;

          e.Graphics.FillRectangle(SystemBrushes.Control, bmrect);
          e.Graphics.FillRectangle(bIsSelected ? highlight_brush : SystemBrushes.Window, strrect);

          // draw the bitmap
          bool bDrawDefaultImage = true;
          ToolBar tb = e.Item.Tag as ToolBar;
          if (null != tb && null != tb.File)
          {
            // The icon from the toolbar's file is preferred; the image list is used only if none
            // can be extracted.
            Bitmap bm = tb.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, tb.BitmapId);
            if (null != bm)
            {
              bDrawDefaultImage = false;
              e.Graphics.DrawImage(bm, bmrect.Location);
            }
          }

          // use default
          if (bDrawDefaultImage)
          {
            string image_key = e.Item.ImageKey;
            Image image = null;
            // ImageKey takes precedence over ImageIndex, and the index is range-checked before
            // use.
            if (!string.IsNullOrEmpty(image_key) && SmallImageList.Images.ContainsKey(image_key))
              image = SmallImageList.Images[image_key];
            else if (0 <= e.Item.ImageIndex && e.Item.ImageIndex < SmallImageList.Images.Count)
              image = SmallImageList.Images[e.Item.ImageIndex];

            if (null != image)
              e.Graphics.DrawImage(image, bmrect.Location);
          }


          // draw the text
          strrect.Inflate(-2, 0);
          if (!string.IsNullOrEmpty(e.Item.Text) && strrect.Width > 0 && strrect.Height > 0)
          {
            // don't use localize here since strings should
            // have already been localized.

            using (StringFormat text_format = new StringFormat())
            {
              text_format.Alignment = StringAlignment.Near;
              text_format.LineAlignment = StringAlignment.Center;
              text_format.FormatFlags = StringFormatFlags.NoWrap;

              // Saved hint is put back after drawing so later painting is unaffected.
              System.Drawing.Text.TextRenderingHint last_hint = e.Graphics.TextRenderingHint;
              e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
              e.Graphics.DrawString(e.Item.Text, Fonts.NormalFont, bIsSelected ? highlight_text_brush : SystemBrushes.WindowText, strrect, text_format);
              e.Graphics.TextRenderingHint = last_hint;
            }
          }

          // Focus rectangle drawn only on unselected items, where the highlight doesn't already
          // show focus.
          if (!bIsSelected && null != e.Item && e.Item.Focused)
          {
            e.DrawFocusRectangle();
          }
        }
      }
    }

    private void ToolBarListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
      e.DrawDefault = true;
    }

    /// <summary>
    /// Left empty so subitems draw nothing; items are drawn whole in DrawItem.
    /// </summary>
    private void ToolBarListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
    }

    public ListViewItem AddToolBar(ToolBar tb)
    {
      // A null toolbar adds no item and returns null.
      ListViewItem lvi = (null == tb) ?
        null : this.Items.Add(tb.TextString); // strings have already been localized

      if (null != lvi)
        lvi.Tag = tb;

      return lvi;
    }

    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ToolBar SelectedToolBar
    {
      get
      {
        // With zero or several items selected there is no single toolbar, so null is returned.
        if (1 == SelectedItems.Count)
          return SelectedItems[0].Tag as ToolBar;
        return null;
      }
    }

    public ListViewItem SelectedItem
    {
      get
      {
        if (1 == SelectedItems.Count)
          return SelectedItems[0];
        return null;
      }
      set
      {
        try
        {
          // remove all the selection not for this item
          for (int i = SelectedItems.Count - 1; i >= 0; i--)
          {
            if (SelectedItems[i] != value)
              SelectedItems[i].Selected = false;
          }

          // make sure the selected item is selected
          if (null != value && !value.Selected)
            value.Selected = true;

          // make sure the selected item is visible
          if (null != value)
            EnsureVisible(value.Index);
        }
        catch (System.Exception ex)
        {
          // Exceptions are reported rather than thrown so a failed selection doesn't escape from
          // UI code.
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
    }

    public int SelectedIndex
    {
      get
      {
        if (1 == SelectedItems.Count)
          return SelectedItems[0].Index;
        return -1;
      }
      set
      {
        try
        {
          // remove all the selection not for this item
          for (int i = SelectedItems.Count - 1; i >= 0; i--)
          {
            // Backward loop since each deselection shrinks SelectedItems.
            if (SelectedItems[i].Index != value)
              SelectedItems[i].Selected = false;
          }

          // make sure the selected item is selected
          if (value >= 0 && value < Items.Count && !Items[value].Selected)
            Items[value].Selected = true;

          // make sure the selected item is visible
          if (value >= 0 && value < Items.Count)
            EnsureVisible(value);
        }
        catch (System.Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
    }

    /// <summary>
    /// Selects a tool bar item based on an ID.
    /// </summary>
    /// <param name="guidToolBar">ID to select or Guid.Empty to select "No link" item.</param>
    /// <returns>The new ListViewItem of the toolbar item.</returns>
    public ListViewItem SelectToolBar(Guid guidToolBar)
    {
      SelectedItem = ListViewItemFromToolBar(guidToolBar);
      return SelectedItem;
    }

    /// <summary>
    /// Selects a tool bar item based on a tool bar.
    /// </summary>
    /// <param name="tb">Toolbar to select. If null, the "No link" item should be selected.</param>
    /// <returns>The new index of the toolbar item.</returns>
    public ListViewItem SelectToolBar(ToolBar tb)
    {
      // A null toolbar becomes Guid.Empty, which finds no item and clears the selection.
      return SelectToolBar(null == tb ? Guid.Empty : tb.ID);
    }

    public ListViewItem ListViewItemFromToolBar(Guid guidToolBar)
    {
      if (Guid.Empty == guidToolBar)
        return null;

      for (int i = 0; i < Items.Count; i++)
      {
        ToolBar tb = Items[i].Tag as ToolBar;
        if (null != tb && tb.ID == guidToolBar)
          return Items[i];
      }

      return null;
    }

    public ListViewItem ListViewItemFromToolBar(ToolBar tb)
    {
      return ListViewItemFromToolBar(null == tb ? Guid.Empty : tb.ID);
    }
  }
}
