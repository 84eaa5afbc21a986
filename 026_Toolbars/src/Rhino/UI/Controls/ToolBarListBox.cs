using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Toolbars;
using ToolBar = Toolbars.ToolBar;

namespace Rhino.UI.Controls
{
  /// <summary>
  /// Provides a ListBox-derived control that contains an item
  /// for all toolbars in a file.
  /// </summary>
  internal class ToolBarListBox : ListBox
  {
    /// <summary>
    /// True until DrawItem is attached, so Initialize can be called again without subscribing
    /// twice.
    /// </summary>
    private bool m_bHook = true;

    public ToolBarListBox()
    {
      // Double buffering with all painting in WM_PAINT cuts flicker while items redraw.
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>
    /// Initializes the ListBox.
    /// </summary>
    /// <param name="toolbars">Collection of tools to display.</param>
    public void Initialize(ToolBarCollection toolbars, Guid guidSelected)
    {
      Items.Clear();

      if (null != toolbars)
      {
        for (int i = 0; i < toolbars.Count; i++)
          Items.Add(toolbars.Item(i));
      }

      SelectToolBar(guidSelected);

      if (m_bHook)
      {
        m_bHook = false;
        DrawItem += ToolBarListBox_DrawItem;
      }
    }

    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ToolBar SelectedToolBar
    {
      get
      {
        ToolBar tb = SelectedItem as ToolBar;
        if (null == tb && SelectedIndex >= 0)
          tb = Items[SelectedIndex] as ToolBar;
        return tb;
      }
    }

    /// <summary>
    /// Selects a tool bar item based on an id.
    /// </summary>
    /// <param name="guidToolBar">ID to select or Guid.Empty to select "No link" item.</param>
    /// <returns>The new index of the toolbar item.</returns>
    public int SelectToolBar(Guid guidToolBar)
    {
      SelectedIndex = IndexFromToolBar(guidToolBar);
      return SelectedIndex;
    }

    /// <summary>
    /// Selects a tool bar item based on an id.
    /// </summary>
    /// <param name="tb">Toolbar to select, or if null, the "No link" item will be selected.</param>
    /// <returns>The new index of the toolbar item.</returns>
    public int SelectToolBar(ToolBar tb)
    {
      SelectedIndex = IndexFromToolBar(tb);
      return SelectedIndex;
    }

    public int IndexFromToolBar(Guid guidToolBar)
    {
      // Unlike ToolBarComboBox there is no "(No link)" item here, so an empty ID clears the
      // selection with -1.
      if (guidToolBar == Guid.Empty)
        return -1;

      for (int i = 0; i < Items.Count; i++)
      {
        ToolBar tb = Items[i] as ToolBar;
        if (null != tb && tb.ID == guidToolBar)
          return i;
      }

      return -1;
    }

    public int IndexFromToolBar(ToolBar tb)
    {
      if (null == tb)
        return -1;

      for(int i=0; i<Items.Count; i++)
      {
        // Matches by reference, not by ID.
        if((object)tb == (object)(Items[i] as ToolBar))
          return i;
      }

      return -1;
    }


    public void UpdateDisplayStrings(int i)
    {
      if (i < 0 || i >= Items.Count)
        RefreshItems();
      else
        RefreshItem(i);
    }

    void ToolBarListBox_DrawItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();
      e.DrawFocusRectangle();

      if (e.Index >= 0)
      {
        bool bIsSelected = (0 != (e.State & DrawItemState.Selected));

        // Parent.ForeColor is used, so this handler assumes the control has a parent when it
        // draws.
        Brush text_brush = new SolidBrush(bIsSelected ? SystemColors.HighlightText : Parent.ForeColor);

        // Don't localize here, strings have already been localized
        var string_format = new StringFormat
        {
          Alignment = StringAlignment.Near,
          LineAlignment = StringAlignment.Center,
          FormatFlags = StringFormatFlags.NoWrap
        };

        Rectangle rect = e.Bounds;
        // Text is placed after an icon column of small-bitmap width plus 4 pixels.
        rect.X += (BitmapCollection.SmallBitmapSize.Width + 4);
        rect.Width -= (BitmapCollection.SmallBitmapSize.Width + 4);

        System.Drawing.Text.TextRenderingHint last_hint = e.Graphics.TextRenderingHint;
        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        e.Graphics.DrawString(Items[e.Index].ToString(), Fonts.NormalFont, text_brush, rect, string_format);
        e.Graphics.TextRenderingHint = last_hint;

        rect = e.Bounds;
        rect.Width = (BitmapCollection.SmallBitmapSize.Width + 4);
        // Icon column shaded only when the item isn't selected, so the selection highlight runs
        // under the icon.
        if (!bIsSelected)
          e.Graphics.FillRectangle(SystemBrushes.Control, rect);

        ToolBar tb = Items[e.Index] as ToolBar;
        if (null != tb && null != tb.File)
        {
          rect.X++;
          rect.Inflate(0, -((e.Bounds.Height - BitmapCollection.SmallBitmapSize.Height) / 2));
          // Draws at the rectangle's top-left at the small size, not scaled into the rectangle.
          tb.File.Bitmaps.DrawBitmap(tb.BitmapId, e.Graphics, BitmapCollections.CollectionImageSize.Small, rect.Location);
        }

        // release resources
        string_format.Dispose();
        text_brush.Dispose();
      }
    }
  }
}
