using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Toolbars;

namespace Rhino.UI.Controls
{
  // This class is used to display and pick macros from a macro colleciton

  /// <summary>
  /// Provides a ListBox control that contains and supports selection of all 
  /// macros in the RUI file.
  /// </summary>
  internal class MacroListBox : ListBox
  {
    /// <summary>
    /// Type-ahead search text built from keys pressed in quick succession; cleared when the pause
    /// between keys is too long.
    /// </summary>
    private string m_KeySearchString = string.Empty;
    /// <summary>
    /// Environment.TickCount of the last key press; zero means no key has been seen yet, so the
    /// next key starts a new search.
    /// </summary>
    private int m_KeyTickCount;

    /// <summary>
    /// True until the draw and measure handlers are attached, so calling Initialize again never
    /// subscribes them twice.
    /// </summary>
    private bool m_bHook = true;

    /// <summary>
    /// Initializes the list.
    /// </summary>
    /// <param name="macros">Collection of macros to display.</param>
    public void Initialize(MacroCollection macros, Guid guidSelectedFile, Guid guidSelected)
    {
      // Kept so IndexFromMacro can fall back to this collection's file when no file ID is given.
      m_macros = macros;
      Items.Clear();
      Sorted = false;

      // Library file macros are listed first and the passed collection's macros after them, so the
      // list is grouped by source, not fully sorted.
      for (int i = 0; i < RuiEnvironment.LibraryFileCollection.Count; i++)
      {
        RuiFile file = RuiEnvironment.LibraryFileCollection.File(i);
        if (null == file)
          continue;

        System.Collections.Generic.List<Macro> sorted_macros = file.Macros.GetSortedList();
        if (null != sorted_macros)
          Items.AddRange(sorted_macros.ToArray());
      }

      if (null != macros)
      {
        var sorted_macros = macros.GetSortedList();
        if (null != sorted_macros)
          Items.AddRange(sorted_macros.ToArray());
      }

      // Runs after all items are added so the index lookup sees the complete list.
      SelectMacro(guidSelectedFile, guidSelected);

      if (m_bHook)
      {
        m_bHook = false;
        DrawItem += MacroListBox_DrawItem;
        MeasureItem += MacroListBox_MeasureItem;
      }
    }

    // macros currently displayed
    private MacroCollection m_macros;

    // called when the key is pressed
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      // Marked handled so the base ListBox's own single-character search doesn't move the
      // selection as well.
      e.Handled = true;

      // Draco sometimes erases the keys we receive in mouse events, so add extra control here
      var last_macro_time = m_KeyTickCount;
      // update the time of the last macro
      m_KeyTickCount = Environment.TickCount;

      string string_to_add = new string(e.KeyChar, 1);

      // Defensive only: a string built from one char always has length 1.
      if (string.IsNullOrEmpty(string_to_add))
      {
        m_KeyTickCount = 0;
        m_KeySearchString = string.Empty;
        return;
      }

      // check if we need to reset the macro
      if ((0 == last_macro_time) ||
        ((m_KeyTickCount - last_macro_time) > 750))
      {
        // A gap of more than 750 ms (or the first key ever) starts a new search; faster typing
        // extends the prefix, e.g. "c","i","r" within 750 ms of each other finds "cir...".
        m_KeySearchString = string.Empty;
      }

      // add the char from the key to the macro
      if (string.IsNullOrEmpty(m_KeySearchString)) // first string
        m_KeySearchString = string_to_add;
      else // add to the end    
        m_KeySearchString += string_to_add;

      // find the string and select it
      int index = FindString(m_KeySearchString);
      // FindString returns -1 when no item starts with the prefix; the selection then stays where
      // it was.
      if (index >= 0)
        this.SelectedIndex = index;
    }

    /// <summary>
    /// Same type-ahead as OnKeyPress but with a 500 ms reset window; returning true means the key
    /// was consumed.
    /// </summary>
    protected bool TestKeyMsg(char key_char)
    {
      var last_macro_time = m_KeyTickCount;
      // update the time of the last macro
      m_KeyTickCount = Environment.TickCount;

      // check if we need to reset the macro
      if ((0 == last_macro_time) ||
        ((m_KeyTickCount - last_macro_time) > 500))
      {
        m_KeySearchString = string.Empty;
      }

      // add the char from the key to the macro
      string string_to_add = new string(key_char, 1);
      if (string.IsNullOrEmpty(m_KeySearchString)) // first string
        m_KeySearchString = string_to_add;
      else // add to the end    
        m_KeySearchString += string_to_add ;

      // find the string and select it
      int index = FindString(m_KeySearchString);
      if (index >= 0)
        this.SelectedIndex = index;

      // don't allow Draco to see the key
      return true;
    }   

    /// <summary>
    /// Only takes effect when DrawMode is OwnerDrawVariable; two pixels of padding around a small
    /// icon.
    /// </summary>
    void MacroListBox_MeasureItem(object sender, MeasureItemEventArgs e)
    {
      // make the item height = image height
      e.ItemHeight = BitmapCollection.SmallBitmapSize.Height + 2;
    }

    void MacroListBox_DrawItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();
      e.DrawFocusRectangle();

      // DrawItem can be raised with index -1 for an empty list; only background and focus are
      // drawn then.
      if (e.Index >= 0)
      {
        bool bIsSelected = (0 != (e.State & DrawItemState.Selected));

        // Get the macro
        var cm = Items[e.Index] as Macro;
        // Library (factory) macros draw in the normal fore color and others in HotTrack, so user
        // macros stand out.
        bool bIsFactory = (null != cm && null != cm.File && cm.File.IsLibraryFile);

        // Get the brush
        Brush text_brush = new SolidBrush(this.Enabled ? (bIsSelected ? SystemColors.HighlightText : bIsFactory ? this.ForeColor : SystemColors.HotTrack) : SystemColors.GrayText);
        Brush disabled_brush = null;
        if (!this.Enabled)
        {
          // Translucent wash in the back color drawn over the icon to dim it while the control is
          // disabled.
          disabled_brush = new SolidBrush(Color.FromArgb(90, this.BackColor));
        }

        // draw the string
        // don't use LocalizeString since LocalizeString is for general
        // strings. However, men strings have already been localized
        // when they are created

        var string_format = new StringFormat
        {
          Alignment = StringAlignment.Near,
          LineAlignment = StringAlignment.Center,
          FormatFlags = StringFormatFlags.NoWrap
        };
        Rectangle rect = e.Bounds;
        // Text starts after an icon column of small-bitmap width plus 4 pixels, matching the
        // column filled below.
        rect.X += BitmapCollection.SmallBitmapSize.Width + 4;
        rect.Width -= (BitmapCollection.SmallBitmapSize.Width + 4);
        System.Drawing.Text.TextRenderingHint last_hint = e.Graphics.TextRenderingHint;
        // The previous hint is saved and put back after drawing so later painting on this Graphics
        // is unaffected.
        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        e.Graphics.DrawString(Items[e.Index].ToString(), Fonts.NormalFont, text_brush, rect, string_format);
        e.Graphics.TextRenderingHint = last_hint;

        // pull out the rectangle for the item
        rect = e.Bounds;
        rect.Width = BitmapCollection.SmallBitmapSize.Width + 4;

        // don't draw the item if it is selected
        if (!bIsSelected)
        {
          // Icon column shaded darker for library macros; when selected the highlight background
          // from DrawBackground is left showing.
          e.Graphics.FillRectangle((null != cm && null != cm.File && cm.File.IsLibraryFile) ?
            SystemBrushes.ControlDark : SystemBrushes.Control,
            rect
            );
        }

        // now draw the bitmap
        if (null != cm && null != cm.File)
        {
          rect.X++;
          // Shrinks the rectangle vertically to center the icon; e.g. a 22 px row with a 20 px
          // icon insets 1 px at top and bottom.
          rect.Inflate(0, -((e.Bounds.Height - BitmapCollection.SmallBitmapSize.Height) / 2));
          cm.File.Bitmaps.DrawBitmap(cm.BitmapId, e.Graphics, rect);
          // if disabled, dim the bitmap
          if (null != disabled_brush)
            e.Graphics.FillRectangle(disabled_brush, rect);
        }

        // release resources
        string_format.Dispose();
        // Brushes and the format are made on every draw, so they are disposed here to avoid
        // leaking GDI handles.
        text_brush.Dispose();
        if (null != disabled_brush)
          disabled_brush.Dispose();
      }
    }

    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Macro SelectedMacro
    {
      get
      {
        // Falls back to indexing Items if SelectedItem isn't a Macro.
        Macro cm = SelectedItem as Macro;
        if (null == cm && SelectedIndex >= 0)
          cm = Items[SelectedIndex] as Macro;
        return cm;
      }
    }

    /// <summary>
    /// Selects a macro based on ids.
    /// </summary>
    /// <param name="guidMacroFile">File of the macro to select. If <paramref name="guidMacroFile"/> is
    /// <see cref="Guid.Empty"/>, the selection occurs in the currently displayed file.</param>
    /// <param name="guidMacro">ID of a macro that belongs to <paramref name="guidMacroFile"/>.</param>
    /// <returns>The new index of the selected macro. 
    /// Return -1 if the macro could not be found.</returns>
    public int SelectMacro(Guid guidMacroFile, Guid guidMacro)
    {
      // pick the combobox previously selected
      SelectedIndex = IndexFromMacro(guidMacroFile, guidMacro);
      // Reads back SelectedIndex, so -1 is returned when the macro wasn't found and the selection
      // was cleared.
      return SelectedIndex;
    }

    /// <summary>
    /// Selects a macro
    /// </summary>
    /// <param name="macro">Macro to select.</param>
    /// <returns>The new index of the selected macro. 
    /// Return -1 if the macro could not be found.</returns>
    public int SelectMacro(Macro macro)
    {
      SelectedIndex = IndexFromMacro(macro);
      return SelectedIndex;
    }

    public int IndexFromMacro(Guid guidMacroFile, Guid guidMacro)
    {
      if (guidMacro == Guid.Empty)
        return -1;

      // Needs Initialize to have been given a non-null collection with a file; otherwise the
      // lookup goes through a null m_macros.
      if (guidMacroFile == Guid.Empty)
        guidMacroFile = m_macros.File.ID;

      for (int i = 0; i < Items.Count; i++)
      {
        var cm = Items[i] as Macro;
        // A macro matches only when both its ID and its file's ID match, since macros from several
        // files share the list.
        if (null != cm && cm.ID == guidMacro && null != cm.File && cm.File.ID == guidMacroFile)
          return i;
      }

      return -1;
    }

    public int IndexFromMacro(Macro macro)
    {
      if (null == macro)
        return -1;

      for (int i = 0; i < Items.Count; i++)
      {
        // Matches by reference, not by ID, so an equal-ID macro from another load is not found.
        if ((object)macro == (object)(Items[i] as Macro))
          return i;
      }

      return -1;
    }

    public void UpdateDisplayStrings(int i)
    {
      // An out-of-range index refreshes every item; a valid one refreshes only that item's text.
      if (0 > i || i >= Items.Count)
        RefreshItems();
      else
        RefreshItem(i);
    }
  }
}
