/*
 * Stacks a Thumb above a centred Label in a two-row table, with label colours that follow the
 * thumb's selection state. Every mouse down, up, move and double-click on the panel is re-raised
 * through OnThumbEvent with the original MouseEventArgs, so a listener such as ThumbGrid can set
 * Handled and act on it. HitTest tells a listener whether a point in panel coordinates lies on the
 * label or on the image. The Size setter grows the requested size by the label's text height.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls.Thumbnaillist
{
  class ThumbWithLabel : Panel
  {
    public delegate void ThumbEventHandler(object sender, ThumbEventArgs e);
    public event ThumbEventHandler OnThumbEvent;

    public enum HitTestResult {None, Image, Label};

    private Thumb m_thumb;
    private Label m_label;
    private object m_data;
    private bool m_enable_tool_tip;
    private TableLayout m_layout;

    public bool Selected
    {
      set
      {
        // Selection is stored in the Thumb, so its border and the label colours stay in step;
        // Invalidate repaints after the change.
        m_thumb.Selected = value;        
        if(value)
        {          
          m_label.BackgroundColor = SystemColors.Highlight;
          m_label.TextColor = SystemColors.HighlightText;
        }
        else
        {
          m_label.BackgroundColor = SystemColors.ControlBackground;
          m_label.TextColor = SystemColors.ControlText;
        }
        Invalidate();
      }
      get
      {
        return m_thumb.Selected;
      }
    }

    public bool EnableToolTip
    {
      set
      {
        m_enable_tool_tip = value;
        // The tooltip copies the label text only at the moment this is set; later Title changes do
        // not update it.
        if (m_enable_tool_tip)
        {
          ToolTip = m_label.Text;
        }
        else
        {
          ToolTip = String.Empty;
        }
      }
    }

    public Guid Id { get; set; }

    public Label Label
    {
      get { return m_label; }
    }

    public TableLayout Layout
    {
      get { return m_layout; }
    }

    public object Data
    {
      get { return m_data; }
      set { m_data = value; }
    }

    public string Title
    {
      get
      {
        return m_label.Text;
      }
      set { m_label.Text = value; }
    }

    public Bitmap Image
    {
      get { return m_thumb.Image; }
      set { m_thumb.Image = value; }
    }

    public WrapMode WrapLabel
    {
      set { m_label.Wrap = value; }
    }

    public ThumbWithLabel(Bitmap image, string text)
    {
      // Id stays Guid.Empty until a caller assigns one.
      Id = Guid.Empty;
      m_thumb = new Thumb();
      m_thumb.Image = image;
      m_label = new Label()
      {
        TextAlignment = TextAlignment.Center        
      };
      m_label.Text = text;
      this.InitializeLayout();
    }
    
    public void InitializeLayout()
    {
      // Create a vertical table layout
      m_layout = new TableLayout();   
      
      // Add thumb and label to that
      // using cells
      TableRow thumb_row = new TableRow();
      // The image row takes any extra height, while the label row keeps its natural height.
      thumb_row.ScaleHeight = true;
      thumb_row.Cells.Add(m_thumb);
      
      TableRow label_row = new TableRow();
      label_row.ScaleHeight = false;
      label_row.Cells.Add(m_label);

      m_layout.Rows.Add(thumb_row);
      m_layout.Rows.Add(label_row);

      // Each call replaces Content with a new table; the Layout property returns that table, and
      // ThumbGrid changes its Padding while dragging.
      Content = m_layout;
    }

    public override Eto.Drawing.Size Size
    {
      get { return base.Size; }
      set
      {
        Eto.Drawing.Size size= value;
        // The label's text height is added to the requested size; e.g. 100x100 with a 15-px label
        // becomes 100x115.
        Eto.Drawing.SizeF label_size = m_label.Font.MeasureString(m_label.Text);
        size.Height += (int)label_size.Height;
        base.Size = size;
      }
    }

    public HitTestResult HitTest(Point pt)
    {
      // The label is tested first; pt must be in this panel's coordinates, because child Bounds
      // are relative to the panel.
      if (m_label.Bounds.Contains(pt))
      {
        return HitTestResult.Label;
      }
      if (m_thumb.Bounds.Contains(pt))
      {
        return HitTestResult.Image;
      }
      return HitTestResult.None;
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);      
      OnThumbEventOccured(RDK.Controls.Thumbnaillist.ThumbEvent.MouseDoubleClick, e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);      
      OnThumbEventOccured(RDK.Controls.Thumbnaillist.ThumbEvent.MouseDown, e);      
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      OnThumbEventOccured(RDK.Controls.Thumbnaillist.ThumbEvent.MouseUp, e);     
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      OnThumbEventOccured(RDK.Controls.Thumbnaillist.ThumbEvent.MouseMove, e);
    }
    
    private void OnThumbEventOccured(RDK.Controls.Thumbnaillist.ThumbEvent thumb_event_value, MouseEventArgs mea)
    {
      // Args are built only when someone is subscribed, and the original MouseEventArgs instance
      // is passed, so Handled set by a listener applies to that event.
      if (OnThumbEvent != null)
      {
        RDK.Controls.Thumbnaillist.ThumbEventArgs e = new ThumbEventArgs();
        e.EventValue = thumb_event_value;
        e.MouseEventValues = mea;
        this.OnThumbEvent(this, e);
      }
    }
  }
}
