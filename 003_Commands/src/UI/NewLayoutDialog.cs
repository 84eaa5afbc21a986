/*
 * Shows a modal dialog for creating or editing a page layout and trades values with its caller
 * through a named-parameter bag. ShowLayoutDialog reads the document serial number, detail count,
 * page size in millimetres, edit mode and name from the bag and loads them into a
 * NewLayoutViewModel. It then picks the matching standard page size and shows the dialog. On
 * success it writes the edited values back in millimetres. The constructor builds the controls,
 * binds each one to the view model through DataContext, and hides the detail-count row in edit
 * mode.
 */
using System;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;
using Commands.ViewModels;

namespace Commands.UI
{
  internal class NewLayoutDialog : CommandDialog
  {
    public static void ShowLayoutDialog(object sender, NamedParametersEventArgs args)
    {
      // The result is set to failure first, so every early return below reports failure to the
      // caller.
      args.Set("result", (int)Result.Failure);
      if (!args.TryGetInt("doc", out var sn))
      {
        return;
      }
      // The document arrives as an int and is cast back to the uint runtime serial number.
      var doc = RhinoDoc.FromRuntimeSerialNumber((uint)sn);
      if (doc == null)
      {
        return;
      }
      // The view model starts from the number of page views already in the document.
      var vm = new NewLayoutViewModel(doc.Views.GetPageViews().Length);

      if (args.TryGetInt("detailCount", out var detailCount))
      {
        // The incoming count is used directly as an index into the view model's detail-count list.
        vm.SelectedDetailIndex = detailCount;
      }

      // Both stay 0 when the page size is missing, and the size-matching loop below still compares
      // against them.
      double pageWidth = 0;
      double pageHeight = 0;
      if (args.TryGetDouble("pageWidthMM", out pageWidth)
        && args.TryGetDouble("pageHeightMM", out pageHeight))
      {
        var scale = RhinoMath.UnitScale(UnitSystem.Millimeters, vm.UnitSystem);

        if (pageWidth > pageHeight)
        {
          // we have a landscape page so we must switch
          vm.Portrait = false;
        }

        // Width and height are kept as given; a 297 by 210 mm page
        // turns landscape and keeps width 297.
        vm.Height = pageHeight * scale;
        vm.Width = pageWidth * scale;
      }

      vm.SetUnitSystem(doc.PageUnitSystem);

      // A missing editMode value means a new layout.
      if (!args.TryGetBool("editMode", out var editMode))
      {
        editMode = false;
      }

      if (args.TryGetString("name", out var name))
      {
        vm.Name = name;
      }

      var all_sizes = StandardPage.GetAll();
      // Standard sizes are numbered from 1 in the order GetAll returns them, so this loop never
      // selects index 0.
      var i = 1;
      foreach (var size in all_sizes)
      {
        // Each standard size is converted to millimetres so it can be compared with the incoming
        // page values.
        var scale = RhinoMath.UnitScale(size.UnitSystem, UnitSystem.Millimeters);
        var width = size.Width * scale;
        var height = size.Height * scale;
        // Match within half a unit in either orientation; a later match overwrites an earlier one.
        // The page values here and width and height are all in millimetres.
        if (Math.Abs(height - pageHeight) < 0.5 && Math.Abs(width - pageWidth) < 0.5)
        {
          vm.SelectedSizeIndex = i;
        }
        if (Math.Abs(height - pageWidth) < 0.5 && Math.Abs(width - pageHeight) < 0.5)
        {
          vm.SelectedSizeIndex = i;
        }
        i++;
      }

      // editMode is passed to the constructor, which decides whether the detail-count row is
      // built.
      var dlg = new NewLayoutDialog(editMode) { DataContext = vm };
      var result = dlg.ShowModal(RhinoEtoApp.MainWindow);
      // The dialog's result is always written back, so a cancel replaces the preset failure value.
      args.Set("result", (int)result);
      if (result == Result.Success)
      {
        args.Set("name", vm.Name);
        args.Set("detailCount", vm.SelectedDetailIndex);
        var scale = RhinoMath.UnitScale(vm.UnitSystem, UnitSystem.Millimeters);
        args.Set("pageWidthMM", scale * vm.Width);
        args.Set("pageHeightMM", scale * vm.Height);
      }
    }

    /// <summary>
    /// The title and row set depend on editMode, and every control reads and writes the view model
    /// assigned later as DataContext.
    /// </summary>
    public NewLayoutDialog(bool editMode)
    {
      Title = editMode ? Localization.LocalizeString("Edit Layout", 1891) :
                         Localization.LocalizeString("New Layout", 1589);
      Resizable = false;
      Size = new Eto.Drawing.Size(500, 320);
      ShowHelpButton = false;


      var name_label = new Eto.Forms.Label { Text = Localization.LocalizeString("Name:", 1590), TextAlignment = Eto.Forms.TextAlignment.Right, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      var details_label = new Eto.Forms.Label { Text = Localization.LocalizeString("Initial Detail Count:", 1591), TextAlignment = Eto.Forms.TextAlignment.Right, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      var size_label = new Eto.Forms.Label { Text = Localization.LocalizeString("Size:", 1592), TextAlignment = Eto.Forms.TextAlignment.Right, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      var width_label = new Eto.Forms.Label { Text = Localization.LocalizeString("Width:", 1593), TextAlignment = Eto.Forms.TextAlignment.Right, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      var height_label = new Eto.Forms.Label { Text = Localization.LocalizeString("Height:", 1594), TextAlignment = Eto.Forms.TextAlignment.Right, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      var size_right = new Eto.Forms.Label { TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      // The label beside the height field shows the view model's SizeLabel text.
      size_right.BindDataContext(c => c.Text, (NewLayoutViewModel m) => m.SizeLabel);

      var name_edit = new Eto.Forms.TextBox();
      name_edit.BindDataContext(c => c.Text, (NewLayoutViewModel m) => m.Name);
      var detail_count = new Eto.Forms.DropDown();
      detail_count.BindDataContext(c => c.DataStore, (NewLayoutViewModel m) => m.DetailCount);
      detail_count.BindDataContext(c => c.SelectedIndex, (NewLayoutViewModel m) => m.SelectedDetailIndex);
      var pagesize_dropdown = new Eto.Forms.DropDown();
      pagesize_dropdown.BindDataContext(c => c.DataStore, (NewLayoutViewModel m) => m.PageSizeNames);
      pagesize_dropdown.BindDataContext(c => c.SelectedIndex, (NewLayoutViewModel m) => m.SelectedSizeIndex);

      // Portrait starts checked, and the binding then replaces that value with the view model's
      // state.
      var portrait = new Eto.Forms.RadioButton() { Text = Localization.LocalizeString("Portrait", 1595), Checked = true };
      portrait.BindDataContext(c => c.Checked, (NewLayoutViewModel m) => m.Portrait);
      // Landscape joins the portrait group and binds to the negation of Portrait, so one flag
      // drives both buttons.
      var landscape = new Eto.Forms.RadioButton(portrait) { Text = Localization.LocalizeString("Landscape", 1596) };
      landscape.BindDataContext(c => c.Checked, (NewLayoutViewModel m) => !m.Portrait);

      // The steppers reject negative values and show one decimal place.
      var width_edit = new Eto.Forms.NumericStepper { MinValue = 0, DecimalPlaces = 1 };
      width_edit.BindDataContext(c => c.Value, (NewLayoutViewModel m) => m.Width);
      var height_edit = new Eto.Forms.NumericStepper { MinValue = 0, DecimalPlaces = 1 };
      height_edit.BindDataContext(c => c.Value, (NewLayoutViewModel m) => m.Height);
      var unit_dropdown = new Eto.Forms.DropDown();
      unit_dropdown.BindDataContext(c => c.DataStore, (NewLayoutViewModel m) => m.UnitSelectionList);
      unit_dropdown.BindDataContext(c => c.SelectedIndex, (NewLayoutViewModel m) => m.SelectedUnitIndex);

      var padding = new Eto.Drawing.Size(8, 8);
      var layout = new Eto.Forms.TableLayout { Spacing = padding };
      layout.Rows.Add(new Eto.Forms.TableRow(name_label, new Eto.Forms.TableCell(name_edit, true)));
      if (!editMode) // no need for details in edit mode
        layout.Rows.Add(new Eto.Forms.TableRow(details_label, new Eto.Forms.TableCell(new Eto.Forms.TableLayout(new Eto.Forms.TableRow(detail_count, new Eto.Forms.TableCell(string.Empty, true))), false)));
      layout.Rows.Add(new Eto.Forms.TableRow(size_label, new Eto.Forms.TableCell(new Eto.Forms.TableLayout(new Eto.Forms.TableRow(pagesize_dropdown, new Eto.Forms.TableCell(string.Empty, true))), false)));
      layout.Rows.Add(new Eto.Forms.TableRow(string.Empty, new Eto.Forms.TableCell(portrait, true)));
      layout.Rows.Add(new Eto.Forms.TableRow(string.Empty, new Eto.Forms.TableCell(landscape, true)));
      // The unit dropdown sits on the width row and applies to both width and height.
      layout.Rows.Add(new Eto.Forms.TableRow(width_label, new Eto.Forms.TableCell(new Eto.Forms.TableLayout { Spacing = padding, Rows = { new Eto.Forms.TableRow(width_edit, new Eto.Forms.TableCell(unit_dropdown, true)) } }, false)));
      layout.Rows.Add(new Eto.Forms.TableRow(height_label, new Eto.Forms.TableCell(new Eto.Forms.TableLayout { Spacing = padding, Rows = { new Eto.Forms.TableRow(height_edit, size_right) } }, false)));
      // This empty row absorbs extra vertical space, so the rows above stay packed at the top.
      layout.Rows.Add(new Eto.Forms.TableRow { ScaleHeight = true });

      Content = layout;
    }
  }
}
