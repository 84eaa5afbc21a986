/*
 * Shows a list of thumbnail-with-label items in a scrollable grid whose column count follows the
 * panel width. It turns the items' mouse events into selection, context-menu, double-click and
 * rename notifications. Assigning ThumbList subscribes the grid to each item's thumb events and
 * rebuilds the table, and a size change rebuilds it only when the per-row count changes. Selection
 * state lives in the items themselves, while the grid keeps the shift-click anchor in
 * m_last_selected_thumb. A caller drives drag feedback from its own drag events through Dragging,
 * GetDragInfo and ResetDragging. Renaming opens a borderless NameEditForm over the label and
 * reports the result when that form closes.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Rhino;
using Rhino.Runtime;

using Eto.Drawing;
using Eto.Forms;

using RDK.Controls.Thumbnaillist;

namespace RDK.Controls
{
  class ThumbGrid : Panel
  {
    public delegate void SelectionChangedEventHandler(object sender, System.EventArgs e);
    public event SelectionChangedEventHandler OnSelectionChangedEvent;

    public delegate void ContextMenuEventHandler(object sender, System.EventArgs e);
    public event ContextMenuEventHandler OnContextMenuEvent;

    public delegate void ThumbContextMenuEventHandler(object sender, System.EventArgs e);
    public event ThumbContextMenuEventHandler OnThumbContextMenuEvent;

    public delegate void ThumbDoubleClickHandler(object sender, ThumbEventArgs e);
    public event ThumbDoubleClickHandler OnThumbDoubleClick;

    public delegate void ItemRenamedEventHandler(object sender, ItemRenamedEventArgs e);
    public event ItemRenamedEventHandler OnItemRenamedEvent;

    /// <summary>
    /// Carries both names to subscribers; the grid itself does not change the label text.
    /// </summary>
    public class ItemRenamedEventArgs : System.EventArgs
    {
      public string old_name;
      public string new_name;
    };
    
    /// <summary>
    /// Items in display order; the indices GetDragInfo reports and the shift-click ranges refer to
    /// positions in this list.
    /// </summary>
    private List<RDK.Controls.Thumbnaillist.ThumbWithLabel> m_thumbs_list;
    /// <summary>
    /// Columns in the current layout; CalculateNumberPerRow keeps it at 1 or more.
    /// </summary>
    private int m_thumbs_per_row;
    private int m_padding;
    private int m_spacing;
    private Size m_size_thumb; // size of the individual thumbs
    private Scrollable m_scrollable;
    /// <summary>
    /// Anchor for shift-click range selection; it is reset to null whenever the list is replaced or
    /// everything is deselected.
    /// </summary>
    private ThumbWithLabel m_last_selected_thumb;
    private bool m_bAllowNameEdit;
    
    // Info about the dragging operation
    public class ThumbGridDragInfo
    {
      public RDK.Controls.Thumbnaillist.ThumbWithLabel m_thumb;
      public int m_thumb_index = -1;
      /// <summary>
      /// No hit leaves m_thumb null and both indices at -1; an insert index of -1 after a hit means
      /// append after the last item.
      /// </summary>
      public int m_insert_before_index = -1;    
    };

    public bool AllowNameEdit
    {    
      get{ return m_bAllowNameEdit;}
      set { m_bAllowNameEdit = value; }
    }

    public ThumbGrid()
      : base()
    {
      // Padding and spacing start at 0 in InitializeComponents, and the first InitializeLayout
      // returns early because there is no list yet.
      m_bAllowNameEdit = true;

      this.InitializeComponents();
      this.InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void OnLoadComplete(Object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(Object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
    }

    private void UnRegisterControlEvents()
    {
    }
    
    public int Spacing
    {
      get { return m_spacing; }
      set { m_spacing = value; }
    }
    
    public List<RDK.Controls.Thumbnaillist.ThumbWithLabel> ThumbList
    {
      get { return m_thumbs_list; }
      set 
      {
        // Unsubscribing from the old items before subscribing to the new ones means reassigning
        // the same list leaves each item with one handler, not two.
        m_last_selected_thumb = null;
        if (m_thumbs_list != null)
        {
          foreach (RDK.Controls.Thumbnaillist.ThumbWithLabel twl in m_thumbs_list)
          {
            twl.OnThumbEvent -= OnThumbEvent;
          }
        }
        m_thumbs_list = value; 
        if (m_thumbs_list != null)
        {
          foreach (RDK.Controls.Thumbnaillist.ThumbWithLabel twl in m_thumbs_list)
          {
            twl.OnThumbEvent += OnThumbEvent;
          }
        }

        // Only this rebuild applies ThumbSize to the items, so set ThumbSize and Spacing before
        // assigning the list.
        this.InitializeLayout(); 
      }
    }

    public Size ThumbSize
    {
      get { return m_size_thumb; }
      set { m_size_thumb = value; }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      // Only a change in column count triggers a rebuild; e.g. widening from 450 to 480 with
      // 110-px columns keeps 4 per row and leaves the layout alone.
      int last_thumb_per_row_count = m_thumbs_per_row;
      
      CalculateNumberPerRow(); // this calculates m_thumbs_per_row

      if (last_thumb_per_row_count != m_thumbs_per_row)
      {
        this.InitializeLayout();
      }     
    }

    private void CalculateNumberPerRow()
    {
      // Each column needs one thumb width plus one spacing; e.g. width 500, padding 0, thumb 100,
      // spacing 10 gives 500 / 110 = 4 columns by integer division.
      int expected_force_width = m_size_thumb.Width + m_spacing;
      m_thumbs_per_row = (this.Width - 2 * m_padding) / expected_force_width;
      // A panel narrower than one column still gets a single column, because the row-building loop
      // in InitializeLayout divides by this count with a modulo.
      if (m_thumbs_per_row == 0)
      {
        m_thumbs_per_row = 1;
      }
    }

    private void InitializeComponents()
    {
      m_last_selected_thumb = null;

      BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
      m_padding = 0;
      m_spacing = 0;
    }

    /// <summary>
    /// Rebuilds the whole content from scratch: a fresh TableLayout inside a top-aligned
    /// StackLayout inside a new Scrollable, which replaces m_scrollable.
    /// </summary>
    private void InitializeLayout()
    {
      if (m_thumbs_list == null)
        return;

      TableLayout table_layout = new TableLayout();

      table_layout.Padding = new Eto.Drawing.Padding(m_padding);
      table_layout.Spacing = new Size(m_spacing, m_spacing);

      CalculateNumberPerRow();

      if (m_thumbs_per_row < 0)
        return;

      // Add each ThumbWithLabel object to table_layout in a row-wise fashion
      TableRow row = null;
      for (int i = 0; i < m_thumbs_list.Count; i++)
      {        
        RDK.Controls.Thumbnaillist.ThumbWithLabel twl = m_thumbs_list[i];

        // Construct the row
        if ((i % m_thumbs_per_row) == 0)
        {
          // A new row starts every m_thumbs_per_row items, and each finished row gets a trailing
          // null cell before it is added; e.g. 5 items at 2 per row give [0,1,null], [2,3,null],
          // then [4] after the loop.
          if (row != null)
          {
            row.Cells.Add(null); // extra empty cell to keep things aligned
            table_layout.Rows.Add(row);          
          }
          row = new TableRow();
        }
        row.Cells.Add(new TableCell(twl, false));
      }

      /* add last empty cell to row
       * if last row is the only row in the layout
       */
      if (row != null && (0 == table_layout.Rows.Count))
      {
        // A final row that follows earlier rows, like [4] in the example above, is added without
        // this trailing cell.
        row.Cells.Add(null);
      }

      // With an empty list, row is still null here, so a null row is added.
      table_layout.Rows.Add(row);
      table_layout.Rows.Add(null); // this extra row will take up remaining space 
                                  // keeps all rows in top

      // layout all the widgets
      StackLayout ic = new StackLayout()
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Top,

        Width = 1
      };

      // Add the table_layout the stacklayout
      ic.Items.Add(new StackLayoutItem(table_layout, true));

      m_scrollable = new Scrollable();
      m_scrollable.Border = BorderType.None;

      m_scrollable.Content = ic;
      m_scrollable.Padding = 2;

      this.Content = m_scrollable;
      // Sizes are set after the items are placed; the ThumbWithLabel.Size setter adds the label's
      // text height to m_size_thumb.
      foreach (ThumbWithLabel twl in m_thumbs_list)
      {
        twl.Size = m_size_thumb;
      }      
    }

    /// <summary>
    /// Clears every item and the shift-click anchor; passing false lets a caller fold several
    /// changes into a single notification.
    /// </summary>
    public void DeselectAll(bool bNotify)
    {
      foreach (RDK.Controls.Thumbnaillist.ThumbWithLabel twl in m_thumbs_list)
      {
        twl.Selected = false;
      }
      m_last_selected_thumb = null;

      if (bNotify)
        this.OnSelectionChangedEventOccured(EventArgs.Empty);
    }

    private void OnSelectionChangedEventOccured(EventArgs e)
    {
      if (OnSelectionChangedEvent != null)
      {
        this.OnSelectionChangedEvent(this, e);
      }
    }

    private void OnContextMenuEventOccured(EventArgs e)
    {
      if (OnContextMenuEvent != null)
      {
        this.OnContextMenuEvent(this, e);
      }
    }

    private void OnThumbContextMenuEventOccured(EventArgs e)
    {
      if (OnThumbContextMenuEvent != null)
      {
        this.OnThumbContextMenuEvent(this, e);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      // A primary-button release that reaches the grid itself clears the selection, and the raw
      // mouse args are passed on as the event args.
      if (MouseButtons.Primary == e.Buttons)
      {
        DeselectAll(false);
        if ( OnSelectionChangedEvent != null)
        {
          this.OnSelectionChangedEvent(this, e);
        }
      }

      if (e.Buttons == MouseButtons.Alternate)
      {// context menu event
        OnContextMenuEventOccured(new EventArgs());
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (HostUtils.RunningOnOSX)
      {
        e.Handled = true;
      }
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
    }

    public void StartDragging(DragEventArgs e)
    {
    }
    
    public void Dragging(DragEventArgs e)
    {
      /* This code gets executed while the mouse is being dragged.
       * The ThumbGrid object im questin just shifts/shows an empty
       * space in its layout depending on where the dragging occurs.
       * This empty space's location corresponds to where the thumb 
       * would potentially be insterted if the dragging stopped there.
       */
      Point pt = new Point(e.Location);
      // On macOS the scroll offset is added to the location before it is compared with item
      // bounds; on other platforms the location is used as is.
      if (HostUtils.RunningOnOSX)
      {
        pt.Y += Scrollable().ScrollPosition.Y;
        pt.X += Scrollable().ScrollPosition.X;
      }

      for (int i = 0; i < ThumbList.Count; i++)
      {
        ThumbWithLabel thumb = ThumbList[i];
        Rectangle r = thumb.Bounds; // control's bounds [location and size]

        // add to the bounds so that control's bounds and spacing are given
        int inflate_value = m_spacing / 2;
        // Growing each side by half the spacing makes neighbouring hit areas meet, so a point in
        // the gap still hits an item; e.g. spacing 10 grows each side by 5.
        r.Inflate(inflate_value, inflate_value);

        if (r.Contains(pt))
        {
          Point pt_control = new Point(thumb.PointFromScreen(PointToScreen(pt)));
          // The left half gets 20 px of left padding and the right half 20 px of right padding,
          // opening a gap on the side where a drop would land.
          if (pt_control.X < r.Width / 2)
          {
            thumb.Layout.Padding = new Eto.Drawing.Padding(20, 0, 0, 0);
          }
          else
          {
            thumb.Layout.Padding = new Eto.Drawing.Padding(0, 0, 20, 0);
          }
        }
        else
        {
          thumb.Layout.Padding = new Eto.Drawing.Padding(0, 0, 0, 0);
        }
      }
    }
          
    public void ResetDragging(DragEventArgs e)
    {
      // Removes the drop-gap padding that Dragging adds, from every item.
      for (int i = 0; i < ThumbList.Count; i++)
      {
        ThumbWithLabel thumb = ThumbList[i];
        thumb.Layout.Padding = new Padding(0, 0, 0, 0); 
      }
    }

    /// <summary>
    /// Uses the same enlarged-bounds hit test as Dragging and returns the first item that contains
    /// the point, or null when none does.
    /// </summary>
    public RDK.Controls.Thumbnaillist.ThumbWithLabel GetThumbOnLocation(Eto.Drawing.Point pt)
    {
      if (HostUtils.RunningOnOSX)
      {
        pt.Y += Scrollable().ScrollPosition.Y;
        pt.X += Scrollable().ScrollPosition.X;
      }
      for (int i = 0; i < ThumbList.Count; i++)
      {
        ThumbWithLabel thumb = ThumbList[i];
        Rectangle r = thumb.Bounds; // control's bounds [location and size]

        // add to the bounds so that control's bounds and spacing are given
        int inflate_value = m_spacing / 2;
        r.Inflate(inflate_value, inflate_value);

        if (r.Contains(pt))
        {
          return thumb;
        }
      }
      return null;
    }

    public Scrollable Scrollable()
    {
      return m_scrollable;
    }

    /// <summary>
    /// Shares the hit test with Dragging, so the reported insertion point matches the gap shown on
    /// screen.
    /// </summary>
    public ThumbGridDragInfo GetDragInfo(DragEventArgs e)
    {
      ThumbGridDragInfo ret = new ThumbGridDragInfo();
      
      Point pt = new Point(e.Location);
      if (HostUtils.RunningOnOSX)
      {
        pt.Y += Scrollable().ScrollPosition.Y;
        pt.X += Scrollable().ScrollPosition.X;
      }

      for (int i = 0; i < ThumbList.Count; i++)
      {
        ThumbWithLabel thumb = ThumbList[i];
        Rectangle r = thumb.Bounds; // control's bounds [location and size]

        // add to the bounds so that control's bounds and spacing are given
        int inflate_value = m_spacing / 2;
        r.Inflate(inflate_value, inflate_value);

        if (r.Contains(pt))
        {
          ret.m_thumb = thumb;
          ret.m_thumb_index = i;

          Point pt_control = new Point(thumb.PointFromScreen(PointToScreen(pt)));
          // The left half inserts before the hit item and the right half before the next one; e.g.
          // with 4 items, the right half of index 3 gives 4, which is past the end and becomes -1.
          if (pt_control.X < r.Width / 2)
          {
            ret.m_insert_before_index = i;
          }
          else
          {
            int insert_before_index = i + 1; // insert after
            if (insert_before_index >= ThumbList.Count)
              insert_before_index = -1;
            ret.m_insert_before_index = insert_before_index;
          }          
          return ret;
        }
      }

      return ret;
    }

    /// <summary>
    /// Receives events from every item in ThumbList; sender is the item that raised the event.
    /// </summary>
    private void OnThumbEvent(object sender, ThumbEventArgs e)
    {
      if (e.EventValue == ThumbEvent.MouseUp)
      {
        RDK.Controls.Thumbnaillist.ThumbWithLabel clicked_thumb = sender as RDK.Controls.Thumbnaillist.ThumbWithLabel;      
        if (MouseButtons.Primary == e.MouseEventValues.Buttons)
        {
          e.MouseEventValues.Handled = true;
          Keys ctrl_key_value = Keys.Control;
          // On macOS, Keys.Application takes the place of Control as the toggle modifier.
          if (HostUtils.RunningOnOSX)
          {
            ctrl_key_value = Keys.Application;
          }

          // Modifiers are compared for equality, so a combination such as Control+Shift matches no
          // branch and changes nothing, yet the selection-changed notification below still fires.
          if (Keys.None == e.MouseEventValues.Modifiers)
          {
            DeselectAll(false);
            clicked_thumb.Selected = true;
          }
          else if (ctrl_key_value == e.MouseEventValues.Modifiers)
          {
            clicked_thumb.Selected = !clicked_thumb.Selected;
          }
          else if (Keys.Shift == e.MouseEventValues.Modifiers)
          {
            clicked_thumb.Selected = true;
            // The range runs inclusively between anchor and clicked item in either direction; e.g.
            // anchor 2 with click 5, or anchor 5 with click 2, selects exactly 2..5. With no
            // anchor, only the clicked item is added.
            int mark = m_thumbs_list.IndexOf(m_last_selected_thumb);
            int clicked_idx = m_thumbs_list.IndexOf(clicked_thumb);
            if (mark >= 0 && clicked_idx >=0)
            {                        
              int start = Math.Min(mark, clicked_idx);
              int end = Math.Max(mark, clicked_idx);

              if (end < m_thumbs_list.Count)
              {
                DeselectAll(false);

                for (int i = start; i <= end; i++)
                {
                  m_thumbs_list[i].Selected = true;
                }
              }
            }
          }

          // A toggle-click that deselects the item leaves the anchor where it was.
          if (clicked_thumb.Selected)
          {
            m_last_selected_thumb = clicked_thumb;
          }

          OnSelectionChangedEventOccured(e);
        }
        else if (MouseButtons.Alternate == e.MouseEventValues.Buttons)
        {// context menu event
          e.MouseEventValues.Handled = true;

          // Right-click replaces the selection with the clicked item and raises selection-changed
          // before the context-menu event, so menu handlers see it as the sole selection.
          DeselectAll(false);
          clicked_thumb.Selected = true;          
          m_last_selected_thumb = clicked_thumb;          
          OnSelectionChangedEventOccured(e);

          OnThumbContextMenuEventOccured(e);
        }

        // edit label
        if (clicked_thumb.Selected && MouseButtons.Primary == e.MouseEventValues.Buttons)
        {
          // Any primary release that leaves the item selected and falls on its label, in item
          // coordinates, opens the editor when AllowNameEdit is true; this includes the first
          // plain click on a label.
          Eto.Drawing.Point pt = new Eto.Drawing.Point(e.MouseEventValues.Location);
          if (ThumbWithLabel.HitTestResult.Label == clicked_thumb.HitTest(pt) && m_bAllowNameEdit)
          {
            RenameItemDlg(clicked_thumb);
          }
        }
      }

      if (e.EventValue == ThumbEvent.MouseDown && e.MouseEventValues.Buttons == MouseButtons.Alternate)
      {// disable the action right click used to have
        // Right-button presses on items are only marked handled; the selection work happens on
        // release.
        e.MouseEventValues.Handled = true;
      }

      if (e.EventValue == ThumbEvent.MouseDoubleClick)
      {
        // Double-clicks are forwarded with the item, not the grid, as sender.
        if (OnThumbDoubleClick != null)
        {
          OnThumbDoubleClick(sender, e);
        }
      }
    }
          
    /// <summary>
    /// Borderless window that overlays a label with a text box; m_name starts as the label text and
    /// changes only to non-empty edited text.
    /// </summary>
    private class NameEditForm : Form
    {
      private ThumbWithLabel m_thumb;
      private TableLayout m_layout;
      private TextBox m_text_box;
      /// <summary>
      /// Set once closing has begun, so OnLostFocus does not call Close a second time.
      /// </summary>
      private bool m_closing;
      private string m_name;

      public NameEditForm(ThumbWithLabel twl)
        : base()
      {
        m_thumb = twl;
        m_name = twl.Label.Text;        
        m_closing = false;

        WindowStyle = Eto.Forms.WindowStyle.None;
        ShowInTaskbar = false;
        Maximizable = false;
        Resizable = false;
        BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;

        Width = twl.Label.Width;
        Height = twl.Label.Height + 10;

        m_text_box = new TextBox();
        m_text_box.Text = m_name;
        m_text_box.Font = Rhino.Resources.EtoFonts.NormalFont;

        m_layout = new TableLayout
        {
          Rows =
					    {
						    new TableRow(m_text_box)
					    }
        };

        Content = m_layout;
      }

      public string Name
      {
        get { return m_name; }
      }

      public ThumbWithLabel Thumb
      {
        get { return m_thumb; }
      }

      public void Terminate()
      {
        // Closes the form from code; any exception Close throws is swallowed.
        try
        {
          m_closing = true;
          this.Close();
        }
        catch
        {
        }
      }

      private void RegisterControlEvents()
      {
        m_text_box.KeyUp += OnTextKeyUp;
      }

      private void UnRegisterControlEvents()
      {
        m_text_box.KeyUp -= OnTextKeyUp;
      }

      protected override void OnLoadComplete(EventArgs e)
      {
        base.OnLoadComplete(e);
        RegisterControlEvents();
      }

      protected override void OnUnLoad(EventArgs e)
      {
        base.OnUnLoad(e);
        UnRegisterControlEvents();
      }

      private void OnTextKeyUp(Object sender, KeyEventArgs e)
      {
        // Enter with an empty box does nothing and the form stays open; Enter with text stores it
        // and closes the form.
        if (e.Key == Keys.Enter && m_text_box.Text.Length > 0)
        {
          string text = m_text_box.Text;
          if (text.CompareTo(m_name) != 0)
          {
            m_name = m_text_box.Text;
          }
          m_closing = true;
          Close();
        }
      }

      /// <summary>
      /// Losing focus commits non-empty changed text and closes the form, so clicking elsewhere
      /// accepts the edit rather than cancelling it.
      /// </summary>
      protected override void OnLostFocus(EventArgs e)
      {
        string text = m_text_box.Text;
        if (text.Length > 0 && text.CompareTo(m_name) != 0)
        {
          m_name = m_text_box.Text;
        }

        if (!m_closing)
        {
          Close();
        }
      }
    }

    /// <summary>
    /// The editor opened most recently; OnLabelEditClosed reads its final name after the form
    /// closes.
    /// </summary>
    private NameEditForm m_label_edit;

    /// <summary>
    /// Compares the form's final name with the label's current text; equal text, including an edit
    /// cleared to empty, raises nothing.
    /// </summary>
    private void OnLabelEditClosed(Object sender, System.EventArgs e)
    {
      if (m_label_edit == null)
        return;

      string new_name = m_label_edit.Name;
      if ( ( m_label_edit.Thumb.Label.Text.CompareTo(new_name) != 0)        
        )
      {
        if (OnItemRenamedEvent != null)
        {
          ItemRenamedEventArgs renamed_event_args = new ItemRenamedEventArgs();
          renamed_event_args.new_name = new_name;
          renamed_event_args.old_name = m_label_edit.Thumb.Label.Text;
          this.OnItemRenamedEvent(this, renamed_event_args);
        }
      }
    }

    /// <summary>
    /// Places the form at the label's screen origin moved up 5 px, so the form, which is 10 px
    /// taller than the label, extends 5 px above and below it.
    /// </summary>
    private void RenameItemDlg(RDK.Controls.Thumbnaillist.ThumbWithLabel twl)
    {
      m_label_edit = new NameEditForm(twl);
      m_label_edit.Closed += OnLabelEditClosed;
      int window_height = m_label_edit.Height;
      Eto.Drawing.PointF pt = twl.Label.PointToScreen(new Eto.Drawing.PointF(0, 0));
      pt.Y -= 5;
      m_label_edit.Location = new Eto.Drawing.Point(pt);
      m_label_edit.Show();
    }

    /// <summary>
    /// Opens the same editor as a label click, but without checking AllowNameEdit.
    /// </summary>
    public void Edit(RDK.Controls.Thumbnaillist.ThumbWithLabel twl)
    {
      m_label_edit = new NameEditForm(twl);
      m_label_edit.Closed += OnLabelEditClosed;
      int window_height = m_label_edit.Height;
      Eto.Drawing.PointF pt = twl.Label.PointToScreen(new Eto.Drawing.PointF(0, 0));
      pt.Y -= 5;
      m_label_edit.Location = new Eto.Drawing.Point(pt);
      m_label_edit.Show();
    }

    /// <summary>
    /// Returns the first item whose label text equals name exactly, or null; with duplicate labels,
    /// later items are never found.
    /// </summary>
    public RDK.Controls.Thumbnaillist.ThumbWithLabel Find(string name)
    {
      foreach (RDK.Controls.Thumbnaillist.ThumbWithLabel twl in m_thumbs_list)
      {
        if (twl.Label.Text == name)
          return twl;
      }
      return null;
    }
  }
}
