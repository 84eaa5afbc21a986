/*
 * A breadcrumb item panel that shows one FileData's name as a text label, plus an arrow button
 * when the item has children. Both child controls report clicks through the single ItemClicked
 * event, which passes on the property name they reported. The constructor builds the layout before
 * HasChildren can be set, so callers set HasChildren and then call CreateLayout again.
 * GetMaxLength gives the width the item needs, so a parent can decide how many items fit. Hovering
 * turns both controls' backgrounds to the highlight color, and leaving restores them.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Forms;
using RDK.Controls.BreadCrumb;
using RDK.DataSources;
using RDK.Utilities;
using Eto.Drawing;
using TextLabel = RDK.Controls.BreadCrumb.TextLabel;

namespace RDK.Panels.LibrariesDlg
{
  internal class FileObjectUI : Panel
  {
    private readonly TextLabel m_text;
    private readonly ArrowButton m_item_button;
    private readonly FileData m_file_data;
    private TableLayout m_layout;
    private bool m_has_children;
    private readonly int m_max_text_length;

    public event PropertyChangedEventHandler ItemClicked;

    public FileData FileData { get { return m_file_data; } }

    public bool HasChildren { get { return m_has_children; } set { m_has_children = value; } }

    public FileObjectUI(FileData data)
    {
      m_file_data = data;

      m_text = new TextLabel(m_file_data.Name) { BackgroundColor = SystemColors.ControlBackground };
      // The measured text width in the label's font plus 2, kept for GetMaxLength.
      m_max_text_length = (int)RdkUtilities.MeasureString(m_file_data.Name, m_text.Font).Width + 2;
      m_text.Width = m_max_text_length;
      m_item_button = new ArrowButton(12) { BackgroundColor = SystemColors.ControlBackground };
      CreateLayout();
    }

    public int GetMaxLength()
    {
      // Adds 12 for the arrow button, which is created with size 12, and 6 more. For example, text
      // that measures 48 gives 50 here, so the result is 68 with children or 54 without.
      if (HasChildren)
        return m_max_text_length + 12 + 6;
      return m_max_text_length + 4;
    }

    public void CreateLayout()
    {
      // A new layout is built on each call, so the arrow cell follows the current HasChildren
      // value.
      m_layout = new TableLayout();
      var row = new TableRow();
      row.Cells.Add(new TableCell(m_text, true));
      if (HasChildren)
        row.Cells.Add(new TableCell(m_item_button));
      m_layout.Rows.Add(row);
      
      // FolderControl calls this after the constructor did, so the handlers are removed before
      // being added again.
      m_text.ItemClicked -= OnItemClicked;
      m_item_button.ArrowButtonClicked -= OnItemClicked;
      m_text.ItemClicked += OnItemClicked;
      m_item_button.ArrowButtonClicked += OnItemClicked;
      Content = m_layout;
    }

    private void OnItemTextClicked(object sender, EventArgs e)
    {
      OnItemClicked("OnItemClickSelect");
    }

    private void OnItemClicked(object sender, PropertyChangedEventArgs e)
    {
      OnItemClicked(e.PropertyName);
    }

    #region mouse events handling

    /// <summary>
    /// The primary button raises a select notification and the alternate button raises a
    /// context-menu notification. Other buttons raise nothing.
    /// </summary>
    private void OnItemArrowClick(object sender, EventArgs e)
    {
      var me = (MouseEventArgs)e;
      if (me.Buttons == MouseButtons.Primary)
        OnItemClicked("OnItemClickSelect");
      if (me.Buttons == MouseButtons.Alternate)
        OnItemClicked("OnItemClickContextMenu");
    }

    private void OnItemClick(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Primary)
        OnItemClicked("OnItemClickSelect");
      if (e.Buttons == MouseButtons.Alternate)
        OnItemClicked("OnItemClickContextMenu");
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      m_text.BackgroundColor = SystemColors.Highlight;
      m_item_button.BackgroundColor = SystemColors.Highlight;
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      m_text.BackgroundColor = SystemColors.ControlBackground;
      m_item_button.BackgroundColor = SystemColors.ControlBackground;
    }

    /// <summary>
    /// CallerMemberName supplies the caller's name only when no argument is passed. Every call in
    /// this class passes the name explicitly.
    /// </summary>
    private void OnItemClicked([CallerMemberName] string memberName = null)
    {
      ItemClicked?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    #endregion
  }
}
