/*
 * Builds the Hatch page of the document properties dialog: a grid that lists each hatch pattern by
 * name beside a drawn preview, a hatch-scaling checkbox with a scale stepper, and Delete, Import
 * and Rename buttons. All data lives in a HatchViewModel set as the DataContext, and the controls
 * bind to its properties and commands. The host calls OnActivate, OnApply and OnCancel, which
 * forward to the view model. Dc_Paint draws the preview column from each row's pattern geometry.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{
  class HatchPanel : Panel, IDocumentPropertiesPage
  {
    Rhino.RhinoDoc m_doc;
    GridView m_gv;

    /// <summary>
    /// The host calls the lambda with itself to build the panel, so the panel gets the host's
    /// document and can pass the host on to the view model.
    /// </summary>
    public static DocumentPropertiesHost NewHost(RhinoDoc doc)
    {
      var host = new DocumentPropertiesHost(doc, "Hatch",
        Localization.LocalizeString("Hatch", 1770),
        "doc_props_hatches.png", "documentproperties/hatch.htm",
        (h) => new HatchPanel(h.Document, h));
      return host;
    }

    HatchPanel(Rhino.RhinoDoc doc, DocumentPropertiesHost host)
    {
      // The view model must be the DataContext before InitializeContent runs, because the bindings
      // and button Command assignments there read ViewModel.
      this.DataContext = new HatchViewModel(doc, host);
      m_doc = doc;
      InitializeContent();
    }

    public HatchViewModel ViewModel => DataContext as HatchViewModel;

    /// <summary>
    /// Only activation refreshes the view model, and the page reports success either way.
    /// </summary>
    public bool OnActivate(bool active)
    {
      if (active)
      {
        ViewModel?.OnActivate();
      }
      return true;
    }

    public bool OnApply()
    {
      return ViewModel?.OnApply() ?? true;
    }

    public void OnCancel()
    {
      ViewModel.OnCancel();
    }

    public Result RunScript(RhinoDoc doc, RunMode mode)
    {
      // Scripted runs skip the panel and pass the document's runtime serial number to native code,
      // whose integer result is cast straight to a Result.
      var rc = UnsafeNativeMethods.RHC_RhDocPropsHatchPatternRunScript(doc.RuntimeSerialNumber);
      return (Result)rc;
    }

    void InitializeContent()
    {
      this.Padding = new Padding(4,0);

      m_gv = new GridView
      {
        ShowHeader = true,
        Border = BorderType.Line,
        GridLines = GridLines.Both,
        RowHeight = 70,
        Height = 100
      };

      m_gv.BindDataContext(c => c.DataStore, (HatchViewModel m) => m.HatchCollection);
      // SelectedRow is tied to SelectedRowsChanged through a delegate binding, so grid selections
      // reach the view model and view model changes move the grid selection.
      m_gv.BindDataContext(
        Binding.Delegate<GridView, int>(
          c => c.SelectedRow,
          (c, i) => c.SelectedRow = i,
          (c, eh) => c.SelectedRowsChanged += eh,
          (c, eh) => c.SelectedRowsChanged -= eh),
        Binding.Property((HatchViewModel m) => m.SelectedRow),
        DualBindingMode.TwoWay);

      // The pattern column has no bound text, and Dc_Paint paints each cell from the row's
      // HatchItem.
      var dc = new DrawableCell();
      dc.Paint += Dc_Paint;

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<HatchItem, string>(r => r.Name) },
        Width = 100,
        Editable = false,
        HeaderText = Localization.LocalizeString("Name", 1771)
      });

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = dc,
        Width = 300,
        Editable = false,
        HeaderText = Localization.LocalizeString("Pattern", 1772),
        Expand = true,
        AutoSize = true
      });

      var useScaleCB = new CheckBox
      {
        Text = Localization.LocalizeString("Enable hatch scaling", 1773),
      };
      useScaleCB.BindDataContext(c=>c.Checked, (HatchViewModel m) => m.EnableHatchScaling, DualBindingMode.TwoWay);

      var scaleLabel = new Label { Text = Localization.LocalizeString("Model space hatch scale:", 1774) };
      // The binding to ModelSpaceHatchScale replaces the starting value, and the minimum of 0.0
      // keeps the scale from going negative.
      var scaleValue = new NumericStepper { MinValue=0.0, Increment=0.1, DecimalPlaces=3, Value=1.0 };
      scaleValue.BindDataContext(c => c.Value, (HatchViewModel m) => m.ModelSpaceHatchScale, DualBindingMode.TwoWay);
      scaleValue.BindDataContext(c => c.Enabled, (HatchViewModel m) => m.EnableHatchScaling, DualBindingMode.TwoWay);
      var defaultScalePanel = new TableLayout() { Spacing = new Size(4, 4) };
      defaultScalePanel.Rows.Add(new TableRow(new[] { new TableCell(scaleLabel), new TableCell(scaleValue), new TableCell(null, false) }));

      var deleteButton = new Button
      {
        Text = Localization.LocalizeString("Delete", 1775),
        Command = ViewModel.DeleteCommand,
      };
      deleteButton.BindDataContext(c=>c.Enabled, (HatchViewModel m)=>m.CanDelete, DualBindingMode.TwoWay);

      var importButton = new Button()
      {
        Text = Localization.LocalizeString("Import...", 1776),
        Command = ViewModel.ImportCommand,
      };
      importButton.Click += (sender, args) =>
      {
        var vm = DataContext as HatchViewModel;
        if (vm==null)
          return;
        // After an import, the data store is reassigned so the grid picks up the collection, the
        // last row is selected, and the grid scrolls to the row that the bound SelectedRow then
        // holds.
        m_gv.DataStore = ViewModel.HatchCollection;
        m_gv.SelectRow(vm.HatchCollection.Count - 1);
        m_gv.ScrollToRow(vm.SelectedRow);
      };

      var renameButton = new Button
      {
        Text = Localization.LocalizeString("Rename...", 1777),
        Command = ViewModel.RenameCommand,
      };
      renameButton.BindDataContext(c=>c.Enabled, (HatchViewModel m) => m.CanRename, DualBindingMode.TwoWay);
      renameButton.Click += (sender, args) =>
      {
        // Redraws the grid so it shows the renamed entry.
        m_gv.Invalidate();
      };

      var buttonsPanel = new TableLayout
      {
        Spacing = new Size(4, 4),
        Rows = { new TableRow(new[] { new TableCell(deleteButton), new TableCell(importButton), new TableCell(renameButton), new TableCell(null, true) }) }
      };

      this.Content = new StackLayout
      {
        Spacing = 15,
        Padding = new Padding(0, 11, 0, 10),
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        Orientation = Orientation.Vertical,
        Items =
        {
          new StackLayoutItem(m_gv, VerticalAlignment.Stretch){Expand=true, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch},
          new StackLayoutItem(useScaleCB, VerticalAlignment.Bottom, false){Expand=false, HorizontalAlignment = HorizontalAlignment.Stretch},
          new StackLayoutItem(defaultScalePanel, VerticalAlignment.Bottom, false){Expand=false},
          new StackLayoutItem(buttonsPanel, false)
          {
            Expand=false,
          },
        }
      };
    }

    void Dc_Paint(object sender, CellPaintEventArgs e)
    {
      // Exceptions are reported here so that a failing preview does not escape the grid's paint
      // event.
      try
      {
        var item = e.Item as HatchItem;
        if (item == null)
          return;
        var g = e.Graphics;
        var color = SystemColors.ControlText;
        if (e.CellState==CellStates.Selected && m_gv.HasFocus)
          color = SystemColors.ControlText;
        var pxSize = Rhino.UI.RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1.0f;
        var pen = new Pen(color, pxSize);
        var rect = g.ClipBounds;
        // Shrinking by one unit keeps the right and bottom border strokes inside the clipped cell.
        rect.Width -= 1.0f;
        rect.Height -= 1.0f;
        // A missing or invalid pattern leaves the cell blank, with no border.
        if (item.HatchPattern==null || !item.HatchPattern.IsValid)
          return;

        var lines = item.HatchPattern?.CreatePreviewGeometry((int)g.ClipBounds.Width, (int)g.ClipBounds.Height, 0.0d);
        if (lines != null && lines.Any())
        {
          foreach (var line in lines)
          {
            // Y is negated to mirror the geometry vertically, because screen Y grows downward.
            var pt0 = new PointF(Convert.ToSingle(line.PointAt(0.0).X), Convert.ToSingle(line.PointAt(0.0).Y) * -1.0f);
            var pt1 = new PointF(Convert.ToSingle(line.PointAt(1.0).X), Convert.ToSingle(line.PointAt(1.0).Y) * -1.0f);
            g.DrawLine(pen, pt0, pt1);
          }
        }
        else
        {
          // A pattern that yields no preview lines is shown as a solid rectangle in the text
          // colour.
          g.FillRectangle(color, rect);
        }
        g.DrawRectangle(pen, rect);
      }
      catch (Exception ex)
      {
        HostUtils.DebugString("Exception caught during hatch drawing to eto grid event in hatch panel ");
        HostUtils.ExceptionReport(ex);
      }
    }
  }
}
