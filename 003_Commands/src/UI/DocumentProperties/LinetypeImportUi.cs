/*
 * Builds an OK/Cancel dialog that lists linetypes, with a checkbox, a name and a drawn dash
 * preview per row, and every row starts checked. The caller reads LineTypeCollection for the
 * Selected flags. For the dialog's lifetime the grid is published through the static
 * CommandsPlugIn.LtGrid, because LinetypeCheckClass cells subscribe to its events and read its
 * selection. Closing clears it again.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Commands.UI.DocumentProperties
{
  class LineTypeImportUi : CommandDialog
  {
    readonly GridView m_gv;

    public ObservableCollection<LinetypeImport> LineTypeCollection;

    public LineTypeImportUi(IEnumerable<Linetype> linetypes)
    {
      Closing += (sender, args) =>
      {
        CommandsPlugIn.LtGrid = null;
      };
      LineTypeCollection = new ObservableCollection<LinetypeImport>();
      m_gv = new GridView { AllowMultipleSelection = true};
      DrawableCell dc = new DrawableCell();
      dc.Paint += Dc_Paint;
      // pass grid to Checkbox class
      CommandsPlugIn.LtGrid = m_gv;

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = CustomCell.Create<LinetypeCheckClass>(),
        Width = 20,
        Editable = true
      });

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property<LinetypeImport, string>(r => r.Linetype.Name)
        },
        HeaderText = Localization.LocalizeString("Name", 1778),
        Width = 200,
        Editable = false,
      });

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = dc,
        Width = 200,
        Editable = false,
        HeaderText = Localization.LocalizeString("Pattern", 1779)
      });

      m_gv.Height = 400;

      foreach (var item in linetypes)
      {
        LineTypeCollection.Add(new LinetypeImport {Linetype = item, Selected = true});
      }      
      m_gv.DataStore = LineTypeCollection;

      var layout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Stretch,
      };
      layout.Items.Add(new Label{Text = Localization.LocalizeString("Select linetypes to import", 1780)});
      layout.Items.Add(new StackLayoutItem(m_gv, expand: true));
      
      Buttons = ShowButtons.Ok | ShowButtons.Cancel;
      Padding = new Eto.Drawing.Padding(10, 10);
      Content = layout;
      Title = Localization.LocalizeString("Import Linetypes", 1781);
    }

    void Dc_Paint(object sender, CellPaintEventArgs e)
    {
      if (!(e.Item is LinetypeImport item))
        return;
      var clr = SystemColors.ControlText;
      if (e.CellState == CellStates.Selected && (m_gv.HasFocus))
        clr = SystemColors.HighlightText;
      var g = e.Graphics;
      var rect = g.ClipBounds;

      // The logical pixel size scales the pen, the 4-unit left padding and the minimum dash width.
      // It falls back to 1 when there is no parent window.
      var actual_logical_line_width_scale = ParentWindow?.LogicalPixelSize ?? 1.0f;

      var left_padding = Convert.ToInt16(4 * actual_logical_line_width_scale);
      var line_half_height = Convert.ToInt16(1 * actual_logical_line_width_scale);
      var rect_right = Convert.ToInt16(rect.Width - left_padding);
      // Segment lengths are scaled by 6 times PixelsPerPoint; with PixelsPerPoint 1, a segment of
      // length 2 becomes a 12-pixel dash.
      var scale = 6 * g.PixelsPerPoint;
      var y = (int)rect.Height / 2;
      int i,j;
      var segment_count = item.Linetype.SegmentCount;
      var src_seg = new List<double>();
      for (i = 0; i < segment_count; i++)
      {
        item.Linetype.GetSegment(i, out var length, out _);
        src_seg.Add(length);
      }
      var n  =  src_seg.Count;
      int x = Convert.ToInt16(rect.X + left_padding);
      // A linetype with index -1 is drawn as one continuous line across the cell, and the segments
      // collected above are ignored.
      if (item.Linetype.Index == -1)
      {
        g.DrawLine(new Pen(clr, (int)actual_logical_line_width_scale),x ,y,rect_right,y);
        return;
      }
      // The outer loop repeats the segment pattern until x reaches the right edge. It stops after
      // 250 repetitions, so it also ends when there are no segments to move x forward.
      for (i = 0; i < 250 && x < rect_right; i++)
      {
        for (j = 0; (x < rect_right) && (j < n); j++)
        {
          if (x >= rect_right) break;
          var w = scale * src_seg[j];
          // A zero-length segment becomes 1 pixel wide, and any width below line_half_height is
          // widened by that amount, so dots still show. For example, at a logical pixel size of 2
          // a width of 1 becomes 3. No width is allowed past rect_right.
          if (src_seg[j] == 0) w = 1;
          var w_int = (int)w;
          if (w_int < line_half_height) w_int += line_half_height;
          if (w_int >= rect_right) w_int = rect_right;
          // Even-indexed segments are drawn as dashes and odd-indexed ones are left as gaps; x
          // moves forward by the width in both cases.
          if (j % 2 == 0)
          {
            g.DrawLine(new Pen(clr, (int)actual_logical_line_width_scale),x, y, x + w_int, y);
          }
          x += w_int;
        }
      }
    }
  }

  /// <summary>
  /// Checkbox cell bound two-way to LinetypeImport.Selected. After a click in column 0, it copies
  /// its new state to every selected grid row. JustClicked separates these clicks from changes that
  /// the binding causes when a cell shows another row.
  /// </summary>
  class LinetypeCheckClass : CheckBox
  {
    public LinetypeCheckClass()
    {
      this.BindDataContext(c => c.Checked, (LinetypeImport m) => m.Selected, DualBindingMode.TwoWay);
      // A new DataContext means the cell now shows a different row, so any pending click is
      // dropped. Scrolling with the wheel clears the flag as well.
      this.DataContextChanged += (sender, args) => { JustClicked = false; };
      CommandsPlugIn.LtGrid.MouseWheel += (sender, args) => { JustClicked = false; };
      // only select rows when you click the checkboxes
      this.CheckedChanged += (sender, args) =>
      {
        if (!JustClicked)
          return;    
        if (CommandsPlugIn.LtGrid == null)
          return;

        if (!(CommandsPlugIn.LtGrid.DataStore is ObservableCollection<LinetypeImport> rowCollection))
          return;

        foreach (var i in CommandsPlugIn.LtGrid.SelectedRows)
        {
          if (Checked != null)
            rowCollection[i].Selected = (bool)Checked;
        }

        // Reset so that the next CheckedChanged that does not follow a click is ignored.
        JustClicked = false;
      };

      CommandsPlugIn.LtGrid.CellClick += (sender, args) =>
      {
        if (args.Column == 0)
          JustClicked = true;
      };
    }
    bool JustClicked { get; set; }
  }
}
