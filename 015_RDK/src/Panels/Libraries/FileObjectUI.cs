/*
 * A clickable breadcrumb segment for one FileData. It holds a text label, plus an arrow button
 * when HasChildren is set, laid out in a single-row table. Clicks on either part are re-raised as
 * ItemClicked, keeping the property name of the original event so the owner can tell which kind of
 * click it was. The constructor builds the layout while HasChildren is still false, so HasChildren
 * must be set before CreateLayout is called again. GetMaxLength reports the width the segment
 * needs, so a container can decide how many segments fit.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;
using RDK.Controls.BreadCrumb;
using RDK.DataSources;
using RDK.Utilities;

namespace RDK.Panels.Libraries
{
  internal class FileObjectUI: Panel
  {
    private readonly TextLabel m_text;
    private readonly ArrowButton m_item_button;
    private readonly FileData m_file_data;
    private readonly int m_max_text_length;
    private TableLayout m_layout;
    private bool m_has_children;

    public FileData FileData
    {
      get{return m_file_data;}
    }

    public bool HasChildren
    {
      get { return m_has_children; }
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
      // The name's text width is measured once, plus 2 pixels of slack, and the label is fixed to
      // that width.
      m_max_text_length = (int)RdkUtilities.MeasureString(m_file_data.Name, m_text.Font).Width  + 2;
      m_text.Width =m_max_text_length;

      m_item_button = new ArrowButton(12)
      {
        BackgroundColor = SystemColors.ControlBackground         
      };

      
      CreateLayout();
    }

    /// <summary>
    /// Needed width is the text plus 12 for the arrow and 6 of spacing when an arrow is shown,
    /// otherwise the text plus 4. For m_max_text_length 50 that gives 68 or 54.
    /// </summary>
    public int GetMaxLength()
    {
      if (HasChildren)
      {
        return m_max_text_length + 12 + 6;
      }

      return m_max_text_length + 4;
    }

    /// <summary>
    /// Rebuilds the table from scratch, so it can run again after HasChildren changes. Handlers are
    /// removed before being added so that repeated calls don't subscribe twice.
    /// </summary>
    public void CreateLayout()
    {
      m_layout = new TableLayout();
            
      var table_row = new TableRow();
      table_row.Cells.Add(new TableCell(m_text, true));
      if (HasChildren)
      {
        table_row.Cells.Add(new TableCell(m_item_button));
      }
      m_layout.Rows.Add(table_row);

      // The label and the arrow share one handler, so both report through the same ItemClicked
      // path.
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

    private void OnItemArrowClick(object sender, EventArgs e)
    {
      var mevent = (MouseEventArgs)e;
      if (mevent.Buttons == MouseButtons.Primary)
        OnItemClicked("OnItemClickSelect");

      if (mevent.Buttons == MouseButtons.Alternate)
        OnItemClicked("OnItemClickContextMenu");
    }

    private void OnItemClick(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Primary)
        OnItemClicked("OnItemClickSelect");

      if (e.Buttons == MouseButtons.Alternate)
        OnItemClicked("OnItemClickContextMenu");
    }

    /// <summary>
    /// Hover highlights both parts together so the segment reads as one item.
    /// </summary>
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
    /// CallerMemberName fills in the calling method's name only when no name is passed. The callers
    /// here pass one explicitly.
    /// </summary>
    private void OnItemClicked([CallerMemberName] string memberName = null)
    {      
      ItemClicked?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

  }
}
