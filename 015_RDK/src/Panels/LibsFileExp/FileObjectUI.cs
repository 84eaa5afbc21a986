/*
 * Shows one file entry as a row with a label sized to its measured name and, when HasChildren is
 * set before CreateLayout runs, an arrow button. Clicks on either child are re-raised as
 * ItemClicked with the child's property name, and hovering highlights both children. GetMaxLength
 * reports the width the row needs.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls.BreadCrumb;
using RDK.Utilities;
using System;
using System.ComponentModel;

namespace RDK.Panels.LibsFileExp
{
  class FileObjectUI : Panel
  {
    readonly TextLabel m_text;
    readonly ArrowButton m_item_button;
    readonly FileData m_file_data;

    readonly int m_max_text_length;

    TableLayout m_layout;
    bool m_has_children;
    public FileData FileData => m_file_data;
    /// <summary>
    /// Setting this does not rebuild the row; call CreateLayout afterwards for the arrow button to
    /// appear or disappear.
    /// </summary>
    public bool HasChildren { 
      get => m_has_children;
      set { m_has_children = value; }
    }

    public event PropertyChangedEventHandler ItemClicked;

    public FileObjectUI(FileData data)
    {
      m_file_data = data;

      m_text = new TextLabel(m_file_data.Name)
      {
        BackgroundColor = SystemColors.ControlBackground
      };

      // Width is the truncated measured width plus 2, e.g. a name measuring 50.6 gives 52, and the
      // label is fixed to it.
      m_max_text_length = (int)RdkUtilities.MeasureString(m_file_data.Name, m_text.Font).Width + 2;
      m_text.Width = m_max_text_length;

      m_item_button = new ArrowButton(12)
      {
        BackgroundColor = SystemColors.ControlBackground
      };

      CreateLayout();
    }

    /// <summary>
    /// Adds the arrow button's 12 plus 6 when HasChildren, else 4, so a text width of 52 becomes 70
    /// or 56.
    /// </summary>
    public int GetMaxLength()
    {
      if (HasChildren)
        return m_max_text_length + 12 + 6;
      return m_max_text_length + 4;
    }

    /// <summary>
    /// Each call builds a new layout; the handlers are detached before they are subscribed again,
    /// so every click raises ItemClicked once however often it runs.
    /// </summary>
    public void CreateLayout()
    {
      m_layout = new TableLayout();

      var row = new TableRow();
      row.Cells.Add(new TableCell(m_text, true));

      // The constructor runs this with HasChildren still false, so the arrow is only added by a
      // later call.
      if (HasChildren) row.Cells.Add(new TableCell(m_item_button, false));

      m_layout.Rows.Add(row);
      m_text.ItemClicked -= OnItemClicked;
      m_item_button.ArrowButtonClicked -= OnItemClicked;
      m_text.ItemClicked += OnItemClicked;
      m_item_button.ArrowButtonClicked += OnItemClicked;

      Content = m_layout;
    }

    void OnItemTextClicked(object sender, EventArgs e)
    {
      OnItemClicked("OnItemClickSelect");
    }

    void OnItemClicked(object sender, PropertyChangedEventArgs e)
    {
      // Passes the child's PropertyName through unchanged, so subscribers see this panel as sender
      // but the child's name.
      OnItemClicked(e.PropertyName);
    }

    void OnItemArrowClick(object sender, EventArgs e)
    {
      // Only primary and alternate buttons raise ItemClicked; other buttons do nothing.
      var e2 = (MouseEventArgs)e;

      if (e2.Buttons == MouseButtons.Primary) // Left click
      {
        // Select the folder path
        OnItemClicked("OnItemClickSelect");
      }

      if (e2.Buttons == MouseButtons.Alternate) // Right click
      {
        // Fire the context menu
        OnItemClicked("OnItemClickContextMenu");
      }
    }

    void OnItemClick(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Primary) //Left
      {
        //Select the folder path
        OnItemClicked("OnItemClickSelect");
      }

      if (e.Buttons == MouseButtons.Alternate) // Right
      {
        // fire the context menu
        OnItemClicked("OnItemClickContextMenu");
      }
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
    /// CallerMemberName fills memberName only when no argument is given; every call here passes
    /// one.
    /// </summary>
    void OnItemClicked([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      ItemClicked?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

  }
}
