/*
 * Builds a resizable OK/Cancel dialog that lists hatch patterns, with a checkbox, a name and a
 * drawn preview per row, and every row starts checked. The caller reads HatchCollection afterwards
 * to see which patterns are still Selected. A right click selects the clicked row and makes it the
 * only checked one. Toggling a checkbox applies the new state to every selected row through
 * HatchCheckClass, which reaches the grid through the Grid reference stored in each HatchImport.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Commands.UI.DocumentProperties
{
  class HatchImportUi : CommandDialog
  {
    readonly GridView m_gv;

    /// <summary>
    /// Public so the caller can read the Selected flags after the dialog closes; it is also the
    /// grid's DataStore, so edits here appear in the grid.
    /// </summary>
    public ObservableCollection<HatchImport> HatchCollection;

    public HatchImportUi(IEnumerable<HatchPattern> hatches)
    {
      Resizable = true;
      MinimumSize = new Size(650,400);
      HatchCollection = new ObservableCollection<HatchImport>();
      // RowHeight sets the height of the clip area that Dc_Paint fills, and so the height of each
      // preview.
      m_gv = new GridView() { AllowMultipleSelection = true, RowHeight = 70};
      DrawableCell dc = new DrawableCell();
      dc.Paint += Dc_Paint;
      
      m_gv.Columns.Add(new GridColumn
        {
          DataCell = CustomCell.Create<HatchCheckClass>(),
          Width = 20,
          Editable = true
        });

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property<HatchImport, string>(r => r.HatchPattern.Name)
        },
        Width = 100,
        Editable = false,
        HeaderText = Localization.LocalizeString("Name", 1778)
      });

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = dc,
        Width = 100,
        Editable = false,
        HeaderText = Localization.LocalizeString("Pattern", 1779),
        AutoSize = true,
        Expand = true
      });

      m_gv.Height = 400;

      foreach (var item in hatches)
      {
        // Grid is stored on each row so HatchCheckClass can reach the grid's selection and data
        // store from a cell's DataContext.
        HatchCollection.Add(new HatchImport { HatchPattern = item, Selected = true, Grid = m_gv });
      }
      m_gv.DataStore = HatchCollection;
      m_gv.Width = 450;
      m_gv.MouseDown += (sender, args) =>
      {
        if (HatchCollection == null) return;
        if (!HatchCollection.Any()) return;
        if (args.Buttons != MouseButtons.Alternate) return; //only active with a right button click
        var cell = m_gv.GetCellAt(args.Location);
        var index = cell.RowIndex;
        // A negative RowIndex means no row is under the pointer, so the handler stops.
        if (index < 0)
          return;
        // select   the row you right-clicked on
        var row = HatchCollection?.ElementAt(index);
        if (row == null)
          return;
        
        m_gv.SelectedRow = index;
        // Clearing every flag first leaves the right-clicked row as the only checked one.
        foreach (var hatch in HatchCollection)
        {
          hatch.Selected = false;
        }
        HatchCollection[index].Selected = true;
      };
     
      StackLayout stackLayout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Stretch
      };
      stackLayout.Items.Add(new Label{Text = Localization.LocalizeString("Select hatch patterns to import", 1812)});
      stackLayout.Items.Add(new StackLayoutItem(m_gv, true));

      Buttons = ShowButtons.Ok | ShowButtons.Cancel;
      Padding = new Padding(10,10);
      Content = stackLayout;
      Title = Localization.LocalizeString("Import Hatch Pattern", 1813);
    }

    void Dc_Paint(object sender, CellPaintEventArgs e)
    {
      if (!(e.Item is HatchImport item))
        return;
      var g = e.Graphics;
      Color color = SystemColors.ControlText;
      if (e.CellState == CellStates.Selected && (m_gv.HasFocus))
        color = SystemColors.ControlText;

      // The pen width and the border inset follow the window's logical pixel size, which falls
      // back to 1 when there is no parent window. At a size of 2 the pen is 2 wide and the
      // rectangle shrinks by 2 each way, so the border stays inside the clip.
      var actual_logical_line_width_scale = ParentWindow?.LogicalPixelSize ?? 1.0f;
      var pen = new Pen(color, actual_logical_line_width_scale);
      var rect = g.ClipBounds;
      rect.Width -= actual_logical_line_width_scale;
      rect.Height -= actual_logical_line_width_scale;
      // Preview lines are made for the full clip size, and each Y is negated when drawn to turn
      // the preview's Y axis into the drawing's downward Y.
      var geom = item.HatchPattern.CreatePreviewGeometry((int) g.ClipBounds.Width, (int) g.ClipBounds.Height, 0.0);
      if (geom.Any())
      {
        foreach (var line in geom)
        {
          var a = new PointF(Convert.ToSingle(line.PointAt(0).X), Convert.ToSingle(line.PointAt(0).Y) * -1);
          var b = new PointF(Convert.ToSingle(line.PointAt(1).X), Convert.ToSingle(line.PointAt(1).Y) * -1);
          g.DrawLine(pen, a, b);
        }
      }
      else
      {
        // When the pattern gives no preview lines, the cell is filled solid instead.
        g.FillRectangle(color, rect);
      }
      g.DrawRectangle(pen, rect);
    }

  }

  /// <summary>
  /// Checkbox cell bound two-way to HatchImport.Selected. When its state changes, the same state is
  /// copied to every selected grid row, so several rows can be checked or cleared at once.
  /// </summary>
  class HatchCheckClass : CheckBox
  {
    public HatchCheckClass()
    {
      this.BindDataContext(c => c.Checked, (HatchImport m) => m.Selected, DualBindingMode.TwoWay);
      this.CheckedChanged += (sender, args) =>
      {
        if (!(sender is CheckBox checkBox))
          return;
        if (!(checkBox.DataContext is HatchImport row))
          return;

        if (!(row.Grid.DataStore is ObservableCollection<HatchImport> rowCollection))
          return;

        // SelectedRows are indexes into the DataStore collection. Checked is a nullable bool, so
        // an indeterminate state copies nothing.
        foreach (var i in row.Grid.SelectedRows)
        {
          if (Checked != null)
            rowCollection[i].Selected = (bool)Checked;
        }
      };
    }
  }
}
