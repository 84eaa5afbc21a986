/*
 * Builds the Eto panel for the linetype document properties page, with every control bound to a
 * LinetypesViewModel. The panel holds a grid of linetype items, a pattern text box with inch and
 * millimetre choices, a scale stepper, and add, copy, delete and import buttons. Grid selection,
 * cell edits and keystrokes in the pattern box are passed to the view model, and the pattern
 * column is drawn by hand from each item's comma-separated pattern. A rename must be unique,
 * ignoring case, across both the grid and the document. On macOS an accepted rename is written to
 * the document at once inside an undo record. Activate, apply and cancel calls from the host go to
 * the view model, while the scripted command is handed to native Rhino code.
 */
using System;
using System.Globalization;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{
  class LinetypesPanel : Panel, IDocumentPropertiesPage
  {
    /// <summary>
    /// The grid's selection feeds view-model state, and its second column is filled only by
    /// Dc_Paint.
    /// </summary>
    GridView m_gv;

    /// <summary>
    /// The constructor is private, so the only way in is the factory in NewHost, which means the
    /// host exists before the view model that receives it.
    /// </summary>
    LinetypesPanel(RhinoDoc doc, DocumentPropertiesHost host)
    {
      // DataContext has to be set before InitializeContent, because the button setup reads
      // ViewModel for its commands.
      DataContext = new LinetypesViewModel(doc, host);
      Document = doc;
      InitializeContent();
    }

    public LinetypesViewModel ViewModel => DataContext as LinetypesViewModel;

    RhinoDoc Document { get; set; }


    public static DocumentPropertiesHost NewHost(RhinoDoc doc)
    {
      return new DocumentPropertiesHost(
        doc,
        "Linetypes", Rhino.UI.Localization.LocalizeString("Linetypes", 1782), // "Linetypes" has different meanings depending on the current context
        "doc_props_linetypes.png",
        "documentproperties/linetypes.htm",
        (host) => new LinetypesPanel(host.Document, host));
    }



    void InitializeContent()
    {
      Padding = new Padding(4, 0);
      m_gv = new GridView
      {
        ShowHeader = true, Border = BorderType.Line, GridLines = GridLines.Both
      };

      m_gv.BindDataContext(c => c.DataStore, (LinetypesViewModel m) => m.LineTypeCollection);

      m_gv.SizeChanged += (sender, e) =>
      {
        // The pattern column takes the grid width minus 130, so a grid 530 wide gives a pattern
        // column 400 wide.
        m_gv.Columns.Last().Width = Convert.ToInt16(m_gv.Width - 130);
      };
      m_gv.SelectionChanged += (sender, args) =>
      {
        var viewmodel = DataContext as LinetypesViewModel;
        if (viewmodel is null)
          return;

        // The index is stored first so that CurrentLineTypeItem refers to the newly selected row
        // before the check below runs.
        viewmodel.SelectedIndex = m_gv.SelectedRow;
        if (viewmodel.SelectedIndex >= 0 && viewmodel.CurrentLineTypeItem != null)
          m_gv.Columns[0].Editable = viewmodel.CurrentLineTypeItem.PatternBoxEnabled;
      };
      m_gv.SelectedRowsChanged += (sender, args) =>
      {
        var viewmodel = DataContext as LinetypesViewModel;
        if (viewmodel is null)
          return;

        // SelectedRow is kept apart from SelectedIndex, and the pattern box's KeyUp handler uses
        // it to redraw just that row.
        viewmodel.SelectedRow = m_gv.SelectedRow;
      };

      m_gv.CellEdited += OnCellEdited;

      var dc = new DrawableCell();
      dc.Paint += Dc_Paint;

      m_gv.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell {Binding = Binding.Property<LineTypeItem, string>(r => r.Name)},
        Width = 100,
        Editable = true,
        HeaderText = Rhino.UI.Localization.LocalizeString("Name", 1783),
      });
      m_gv.Columns.Add(new GridColumn { DataCell = dc, Width = 400, Editable = false,
        HeaderText = Rhino.UI.Localization.LocalizeString("Pattern", 1784)});


      var labelTitle = new Label
      {
        Text = Rhino.UI.Localization.LocalizeString("Pattern", 1785),
        VerticalAlignment = VerticalAlignment.Center
      };

      var patternText = new TextBox();
      patternText.BindDataContext(c => c.Text, (LinetypesViewModel m) => m.Pattern);
      //https://github.com/picoe/Eto/wiki/Data-Binding
      patternText.BindDataContext(c => c.Enabled, ((LinetypesViewModel m) => m.CurrentLineTypeItem.PatternBoxEnabled),
        DualBindingMode.TwoWay, false, false);

      patternText.KeyUp += (sender, e) =>
      {
        var dataContext = DataContext as LinetypesViewModel; 
        if (dataContext is null)
          return;

        // The selected row is reloaded on each key release so the drawn pattern follows what is
        // typed.
        m_gv.ReloadData(dataContext.SelectedRow);

        //We move the update to the LinetypeDoc code to OS specific files
        //Since Eto forms cannot give us a last edit completed event
        //Mac can, but Windows is not throwing the event
        if (HostUtils.RunningOnOSX) 
        {
          dataContext.UpdateDocLinetypesOnMac();
        }
        //On Windows calling the update method will update the combo box only for the current
        //edited line type, the Scale of that line type only
        //And we can't call it on activate it will perform the operations multi times
        //instead we will force that update on dialog close
      };

      patternText.LostFocus += (sender, e) =>
      {
      };

      var rbMm = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Millimeter", 1786)};
      rbMm.BindDataContext(c => c.Checked, (LinetypesViewModel m) => m.PatternUseMm);
      // Passing rbMm as the controller makes the two buttons one exclusive group, so only the
      // millimetre button is bound and checking inches unchecks it.
      var rbInch = new RadioButton(rbMm) {Text = Rhino.UI.Localization.LocalizeString("Inches", 1787)};

      var pattTable = new TableLayout
      {
        Spacing = new Size(5, 4), Padding = new Padding(0, 0, 1, 0)
      };
      // The text cell scales to take the spare width, and the empty first cells in the next rows
      // indent the radio buttons under the text box.
      pattTable.Rows.Add(new TableRow(new TableCell(labelTitle), new TableCell (patternText, true)));
      pattTable.Rows.Add(new TableRow(new TableCell(null), new TableCell(rbInch)));
      pattTable.Rows.Add(new TableRow(new TableCell(null), new TableCell(rbMm)));

      var scaleLabel = new Label { Text = Rhino.UI.Localization.LocalizeString("Linetype scale:", 1788)};

      var scaleStepper = new NumericStepper
      {
        MinValue = 0,MaxValue = double.MaxValue, Increment = 0.1,DecimalPlaces = 3,Value = 1
      };
      // The stepper allows no negative values and steps by 0.1 with three decimals, and the value
      // is bound two ways to the view model's scale.
      scaleStepper.BindDataContext(c => c.Value, (LinetypesViewModel m) => m.LinetypeScaleValue);

      var numberTable = new TableLayout { Spacing = new Size(4, 4)};
      numberTable.Rows.Add(new TableRow(new TableCell(scaleLabel), new TableCell(scaleStepper), new TableCell()));

      var addButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Add", 1789), Command = ViewModel.AddCommand};
      addButton.Click += (sender, args) =>
      {
        var viewmodel = DataContext as LinetypesViewModel;
        if (viewmodel is null)
          return;

        // After the add command, the last row of the collection is reloaded, selected and scrolled
        // into view.
        m_gv.ReloadData(viewmodel.LineTypeCollection.Count - 1);
        m_gv.SelectRow(viewmodel.LineTypeCollection.Count - 1);
        m_gv.ScrollToRow(viewmodel.LineTypeCollection.Count - 1);
      };
      var copyButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Copy", 1811), Command = ViewModel.CopyCommand};
      copyButton.Click += (sender, args) =>
      {
        var viewmodel = DataContext as LinetypesViewModel;
        if (viewmodel is null)
          return;

        m_gv.ReloadData(viewmodel.LineTypeCollection.Count - 1);
        m_gv.SelectRow(viewmodel.LineTypeCollection.Count - 1);
        m_gv.ScrollToRow(viewmodel.LineTypeCollection.Count - 1);
      };
      // Copy needs a selection, while whether delete is enabled is left to the view model's
      // CanDelete.
      copyButton.BindDataContext(c => c.Enabled, (LinetypesViewModel m) => m.SelectedIndex != -1);
      var deleteButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Delete", 1790), Command = ViewModel.DeleteCommand};
      deleteButton.BindDataContext(c=>c.Enabled, (LinetypesViewModel m) => m.CanDelete);

      var import = new Button {Text = Rhino.UI.Localization.LocalizeString("Import...", 1791), Command = ViewModel.ImportCommand};

      var mainButtons = new TableLayout {Spacing = new Size(4, 4)};
      mainButtons.Rows.Add(new TableRow(
        new TableCell(addButton),
        new TableCell(copyButton),
        new TableCell(deleteButton),
        new TableCell(import),
        new TableCell(null, true)));


      var everything = new StackLayout
      {
        Spacing = 15,
        Padding = new Padding(0, 11, 0, 10),
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        Orientation = Orientation.Vertical
      };

      // Only the grid expands, so extra height goes to the list and the other sections keep their
      // natural height at the bottom.
      everything.Items.Add(new StackLayoutItem(m_gv, false){Expand = true, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch});
      everything.Items.Add(new StackLayoutItem(pattTable, false) {Expand = false, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Bottom});
      everything.Items.Add(new StackLayoutItem(numberTable, false) {Expand = false, VerticalAlignment = VerticalAlignment.Bottom});
      everything.Items.Add(new StackLayoutItem(mainButtons, false) );

      Content = everything;
    }


    /// <summary>
    /// Draws the pattern as dashes along the middle of the cell, with even-indexed entries drawn
    /// and odd-indexed entries left as gaps, repeating the pattern until the right edge.
    /// </summary>
    void Dc_Paint(object sender, CellPaintEventArgs e)
    {
      //This Checks that it is actually a valid item row
      if (!(e.Item is LineTypeItem li))
        return;

      var color = SystemColors.ControlText;
      // Highlight text colour is used only for a selected row in a focused grid, where it sits on
      // the selection background.
      if (e.CellState == CellStates.Selected && m_gv.HasFocus)
      {
        color = SystemColors.HighlightText;
      }

      var graphics = e.Graphics;

      var bounds = graphics.ClipBounds;
      
      // LogicalPixelSize scales the line width and margins on high-DPI screens, and is 1 when
      // there is no parent window.
      var hairlineThickness = ParentWindow?.LogicalPixelSize ?? 1f;

      var offsetToPreventClip = Convert.ToInt16(4 * hairlineThickness);
      var pixelInUnits = Convert.ToInt16(hairlineThickness);

      var end = Convert.ToInt16(bounds.Width - offsetToPreventClip);

      // Each pattern length, in millimetres after conversion, is multiplied by dpu, so with
      // PixelsPerPoint 1 an entry of 5 becomes 30 pixels.
      double dpu = 6 * graphics.PixelsPerPoint;

      var heightMid=(int)bounds.Height / 2;

      int i;
      var split = li.Pattern.Split(',').ToList();
      var count = split.Count;
      int xpos = Convert.ToInt16(bounds.X + offsetToPreventClip);

      // Split always gives at least one entry, so an empty or single-value pattern is drawn as a
      // solid line across the cell.
      if (count <= 1)
      {
        graphics.DrawLine(new Pen(color, (int)hairlineThickness),
          new PointF(xpos, heightMid),
          new PointF(end, heightMid));
      
        return;
      }


      // The outer loop repeats the whole pattern, and its cap of 250 passes bounds the work when
      // the segments are very short.
      for (i = 0; i < 250 && xpos < end; i++)
      {
        for (int j = 0; xpos < end && j < count; j++)
        {
          if (xpos >= end) break;
          var strDouble = split[j].Trim();
          // Entries are parsed with en-US rules whatever the user's locale, and an entry that
          // fails to parse moves neither xpos nor the drawing, though j still advances.
          if (double.TryParse(strDouble, NumberStyles.Number,
                CultureInfo.CreateSpecificCulture("en-US"), out var result))
          {
            if (!li.IsMillimeter)
              result = result * 25.4;

            double tempPixel = dpu * result;

            if (Math.Abs(result) <= 0)
              tempPixel = 1;

            int pixel = (int) tempPixel;
            if ((int)tempPixel < pixelInUnits)
              pixel += pixelInUnits;

            if (pixel >= end)
              pixel = end;

            // Odd-indexed entries are gaps, so they only move xpos forward.
            if (j % 2 == 0)
              graphics.DrawLine(new Pen(color, (int)hairlineThickness),
                new PointF(xpos, heightMid),
                new PointF(xpos + pixel, heightMid));

            xpos += pixel;
          }
        }
      }
    }

    public bool OnActivate(bool active)
    {
      // The view model is refreshed only when the page becomes active, and the method always
      // returns true so switching pages is never blocked.
      if (active)
        ViewModel?.OnActivate();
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
      // Revert - this is becoming too complex, switch back to the old way of doing things
      var rc = UnsafeNativeMethods.RHC_RhDocPropsLinetypeRunScript(doc.RuntimeSerialNumber);
      // The scripted form does not use the view model: the native linetype script runs on the
      // document's serial number and its integer is cast straight to Result.
      return (Result)rc;
    }

    /// <summary>
    /// Checks a rename after a cell edit and fills an empty name with an unused linetype name from
    /// the document.
    /// </summary>
    private void OnCellEdited(object sender, GridViewCellEventArgs args)
    {
      // Breaking out of the banana... we need to update the Eto side to keep the UI responsive and 
      // also still have Rhino undo behavior
      if (Document is null)
        return;

      var viewmodel = DataContext as LinetypesViewModel;
      if (viewmodel is null)
        return;

      if (args.Row >= viewmodel.LineTypeCollection.Count)
        return;

      string name = viewmodel.LineTypeCollection[args.Row].Name?.ToLowerInvariant();
      if (string.IsNullOrEmpty(name))
      {
        viewmodel.LineTypeCollection[args.Row].Name = Document.Linetypes.GetUnusedLinetypeName();
        name = viewmodel.LineTypeCollection[args.Row].Name?.ToLowerInvariant();
      }


      // The name passes only if, ignoring case, it appears at most once in the grid (the edited
      // row itself) and no document linetype has it.
      bool rc = viewmodel.LineTypeCollection.Count(c => c.Name?.ToLowerInvariant() == name) <= 1 &&
                Document?.Linetypes.Count(c => c.Name?.ToLowerInvariant() == name) == 0;

      if (!rc)
      {
        // On a clash the row goes back to its linetype's name, the edit is cancelled, and the
        // first row still carrying the attempted name is selected and scrolled to, if there is
        // one.
        viewmodel.LineTypeCollection[args.Row].Name = viewmodel.LineTypeCollection[args.Row].LineType?.Name;
        m_gv.CancelEdit();
        for (int i = 0; i < viewmodel.LineTypeCollection.Count; i++)
        {
          if (viewmodel.LineTypeCollection[i].Name?.ToLowerInvariant() == name)
          {
            m_gv.SelectRow(i);
            m_gv.ScrollToRow(i);
            break;
          }
        }
        return;
      }


      if (HostUtils.RunningOnOSX)
      {
        if (Document is null)
          return;

        //THIS IS THE WAY WE WILL NEED STICK TO FOR ON MAC UNTIL WE CAN COMMIT IT ON EDIT COMPLETE
        Document.UndoRecordingEnabled = true;
        // The rename is recorded so Rhino's undo can reverse it, and the record is closed only
        // when a non-zero id was returned.
        uint id = Document.BeginUndoRecord("RenameLinetype");

        // The document linetype is found by the name on the item's LineType object, which the
        // clash path above also treats as the name before the edit.
        var originalName = viewmodel.LineTypeCollection[args.Row].LineType.Name;
        var changed = Document.Linetypes.FindName(originalName);
        if (changed is null)
          return;
        changed.Name = viewmodel.LineTypeCollection[args.Row].Name;
        changed.CommitChanges();
        Document.Views.Redraw();

        if (id > 0)
          Document.EndUndoRecord(id);

      }
    }
  }
}
