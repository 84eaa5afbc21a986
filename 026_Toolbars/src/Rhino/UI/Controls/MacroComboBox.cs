/*
 * Combo box that lists the macros of each library file, then those of a document macro collection,
 * optionally headed by a "New Macro" text entry. It draws each entry itself, with a small bitmap
 * and a text colour that sets library macros apart. Initialize fills the list and attaches the
 * draw handler on its first call. The selection and lookup methods then find entries either by
 * macro object or by the pair of file and macro IDs. Macros keeps the document collection passed
 * to Initialize, and the ID lookup uses it to default the file ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Rhino.UI.Controls;

internal class MacroComboBox : ComboBox
{

    #region members
    Toolbars.MacroCollection m_macros;
    bool m_bSupressEditBoxBitmapDrawing;
    #endregion

    #region properties
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public Toolbars.MacroCollection Macros { get { return m_macros; } }

    /// <summary>
    /// Only the edit portion of the box is affected: when true, that portion is drawn as text
    /// alone, with no bitmap column.
    /// </summary>
    public bool SupressEditBoxBitmapDrawing
    {
        get { return m_bSupressEditBoxBitmapDrawing; }

        set
        {
            if (m_bSupressEditBoxBitmapDrawing != value)
            {
                m_bSupressEditBoxBitmapDrawing = value;
                if (Visible)
                    Refresh();
            }
        }
    }
    #endregion

    #region InitializeComboBox
    public void Initialize(Toolbars.MacroCollection macros, bool bAddNewMacroAtTop, Guid guidSelectedFile, Guid guidSelected)
    {
        m_macros = macros;
        Items.Clear();
        // Sorting is turned off so items keep the order they are added here. Each file's macros
        // are already sorted by GetSortedList, and the "New Macro" entry must stay at index 0.
        Sorted = false;
        if (bAddNewMacroAtTop)
            Items.Add(Localization.LocalizeString("<New Macro>", 56));

        // add macros from library files
        for (int i = 0; i < RuiEnvironment.LibraryFileCollection.Count; i++)
        {
            Toolbars.RuiFile f = RuiEnvironment.LibraryFileCollection.File(i);
            if (null != f)
            {
                List<Toolbars.Macro> list = f.Macros.GetSortedList();
                if (null != list)
                    Items.AddRange(list.ToArray());
            }
        }

        // add macros from document
        if (null != macros)
        {
            List<Toolbars.Macro> list = macros.GetSortedList();
            if (null != list)
                Items.AddRange(list.ToArray());
        }

        SelectMacro(guidSelectedFile, guidSelected);
        // When no macro matched and the "New Macro" entry exists, that entry becomes the
        // selection, so the box does not start with nothing selected in that mode.
        if (SelectedIndex < 0 && bAddNewMacroAtTop)
            SelectedIndex = 0;

        // m_bHook starts true and is cleared here, so repeated Initialize calls attach the
        // DrawItem handler only once.
        if (m_bHook)
        {
            m_bHook = false;
            DrawItem += MacroComboBox_DrawItem;
        }
    }
    private bool m_bHook = true;

    void MacroComboBox_DrawItem(object sender, DrawItemEventArgs e)
    {
        e.DrawBackground();
        e.DrawFocusRectangle();

        // This is true only while drawing the edit portion with suppression on; entries in the
        // drop-down list always get the bitmap column.
        bool bSupress = (((int)DrawItemState.ComboBoxEdit & (int)e.State) != 0) && SupressEditBoxBitmapDrawing;

        if (e.Index >= 0)
        {
            bool selected = (((int)DrawItemState.Selected & (int)e.State) != 0);
            Toolbars.Macro macro = Items[e.Index] as Toolbars.Macro;

            // Library macros use the parent's text colour. All other entries, including document
            // macros and the text entry, use the hot-track colour. A selected entry overrides both
            // with the highlight text colour.
            Color text_color =
              (null != macro && null != macro.File && macro.File.IsLibraryFile) ? Parent.ForeColor : SystemColors.HotTrack;

            Brush brush = new SolidBrush((selected) ? SystemColors.HighlightText : text_color);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;

            Rectangle rect = e.Bounds;
            if (!bSupress)
            {
                // The text is shifted right past a column as wide as a small bitmap plus 4 pixels;
                // the bitmap is drawn into that column below.
                rect.X += Toolbars.BitmapCollection.SmallBitmapSize.Width + 4;
                rect.Width -= Toolbars.BitmapCollection.SmallBitmapSize.Width + 4;
            }

            TextRenderingHint hint = e.Graphics.TextRenderingHint;
            e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            e.Graphics.DrawString(Items[e.Index].ToString(), Fonts.NormalFont, brush, rect, sf);
            e.Graphics.TextRenderingHint = hint;

            rect = e.Bounds;
            rect.Width = Toolbars.BitmapCollection.SmallBitmapSize.Width + 4;

            if (!selected && !bSupress)
                e.Graphics.FillRectangle(SystemBrushes.Control, rect);

            if (null != macro && null != macro.File && !bSupress)
            {
                rect.X++;
                // Shrinking the column vertically by half the spare height centres the bitmap. For
                // a 20 pixel row and a 16 pixel bitmap, the top moves down 2 pixels. Only the
                // resulting location is passed to DrawBitmap.
                rect.Inflate(0, -((e.Bounds.Height - Toolbars.BitmapCollection.SmallBitmapSize.Height) / 2));
                macro.File.Bitmaps.DrawBitmap(macro.BitmapId, e.Graphics,
                  Toolbars.BitmapCollections.CollectionImageSize.Small, rect.Location);
            }

            sf.Dispose();
            brush.Dispose();
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public Toolbars.Macro SelectedMacro
    {
        get
        {
            Toolbars.Macro rc = SelectedItem as Toolbars.Macro;
            // If SelectedItem is not a macro, this falls back to the item at SelectedIndex. The
            // "New Macro" text entry yields null either way.
            if (null == rc && SelectedIndex >= 0)
                rc = Items[SelectedIndex] as Toolbars.Macro;
            return rc;
        }
    }

    public int SelectMacro(Guid guidMacroFile, Guid guidMacro)
    {
        SelectedIndex = IndexFromMacro(guidMacroFile, guidMacro);
        return SelectedIndex;
    }

    public int SelectMacro(Toolbars.Macro macro)
    {
        SelectedIndex = IndexFromMacro(macro);
        return SelectedIndex;
    }
    public int IndexFromMacro(Guid guidMacroFile, Guid guidMacro)
    {
        if (Guid.Empty == guidMacro)
            return -1;
        // An empty file ID stands for the document collection's file, so Initialize must have set
        // Macros first. Both IDs must match, because macros from several files share this one
        // list.
        if (Guid.Empty == guidMacroFile)
            guidMacroFile = Macros.File.ID;
        for (int i = 0; i < Items.Count; i++)
        {
            Toolbars.Macro macro = Items[i] as Toolbars.Macro;
            if (null != macro && macro.ID == guidMacro && null != macro.File && macro.File.ID == guidMacroFile)
                return i;
        }
        return -1;
    }

    public int IndexFromMacro(Toolbars.Macro macro)
    {
        if (null == macro)
            return -1;
        for (int i = 0; i < Items.Count; i++)
        {
            if (macro == Items[i] as Toolbars.Macro)
                return i;
        }
        return -1;
    }

    public void UpdateDisplayStrings(int i)
    {
        // An index outside the list refreshes the text of every item instead of one, so -1 can be
        // passed to redraw them all.
        if (i < 0 || i >= Items.Count)
            RefreshItems();
        else
            RefreshItem(i);
    }

    #endregion
}
