/*
 * Builds the Eto panel for a view-capture dialog. Its input controls are bound to a
 * ViewCaptureProperties object taken from the data context, and the panel keeps no fields or state
 * of its own. Each control reads and writes one model property through BindDataContext. Several
 * controls also take their Enabled, Visible or Text value from computed model properties. The
 * layout stacks three sections: a view picker above a preview image, drawing-option check boxes,
 * and resolution settings.
 */
using Eto.Drawing;
using Eto.Forms;
using Eto.Serialization.Xaml;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.Commands.ViewCaptureCommand
{
  class ViewCapturePanel : Panel
  {
    /// <summary>
    /// Everything is built here, and the controls are reachable only through Content. The bindings
    /// resolve once a ViewCaptureProperties is set as DataContext on this panel or an ancestor.
    /// </summary>
    public ViewCapturePanel()
    {

      var viewLabel = new LabelSeparator() { Text = Localization.LocalizeString("View", 876) };
      var optionsLabel = new LabelSeparator() { Text = Localization.LocalizeString("Options", 897) };
      var resLabel = new LabelSeparator() { Text = Localization.LocalizeString("Resolution", 875) };

      // Each SizeUnit value is shown with the text found under that value in the static
      // ViewCaptureProperties.units lookup.
      var units = new EnumDropDown<SizeUnit>
      {
        GetText = v => ViewCaptureProperties.units[v]
      };
      units.SelectedValueBinding.BindDataContext<ViewCaptureProperties>(m => m.Unit);

      var viewsDlb = new DropDown();
      // The list comes from ViewsNames and the selection is stored as ViewIndex, so the model
      // identifies the chosen view by its position in that names list.
      viewsDlb.BindDataContext(c => c.DataStore, (ViewCaptureProperties m) => m.ViewsNames);
      viewsDlb.SelectedIndexBinding.BindDataContext<ViewCaptureProperties>(m => m.ViewIndex);

      var resolution = new EnumDropDown<Resolutions>
      {
        GetText = v => ViewCaptureProperties.resolutions[v]
      };
      resolution.SelectedValueBinding.BindDataContext<ViewCaptureProperties>(m => m.ResolutionSource);

      var locker = new CheckBox { Text = Localization.LocalizeString("Lock viewport aspect ratio", 941) };
      locker.CheckedBinding.BindDataContext<ViewCaptureProperties>(m => m.LockAspectRatio);
      // This check box, the size label and the width and height steppers are enabled only while
      // IsCustomResolution is true, so preset resolutions lock the size fields.
      locker.BindDataContext(c => c.Enabled, (ViewCaptureProperties m) => m.IsCustomResolution);

      var sizeLabel = new Label { Text = Localization.LocalizeString("Size:", 942) };
      sizeLabel.BindDataContext(c => c.Enabled, (ViewCaptureProperties m) => m.IsCustomResolution);
      // MinValue 0.01 keeps the width above zero. DecimalPlaces 0 with MaximumDecimalPlaces 2
      // shows whole numbers plainly but keeps up to two decimals, so 12.5 displays as 12.5.
      var widthStepper = new NumericStepper { Width = 60, MinValue = 0.01, DecimalPlaces = 0, MaximumDecimalPlaces = 2 };
      widthStepper.BindDataContext(c => c.Value, (ViewCaptureProperties m) => m.Width);
      widthStepper.BindDataContext(c => c.Enabled, (ViewCaptureProperties m) => m.IsCustomResolution);
      var heightStepper = new NumericStepper { Width = 60, MinValue = 0.01, DecimalPlaces = 0, MaximumDecimalPlaces = 2 };
      heightStepper.BindDataContext(c => c.Value, (ViewCaptureProperties m) => m.Height);
      heightStepper.BindDataContext(c => c.Enabled, (ViewCaptureProperties m) => m.IsCustomResolution);
      var dpiLabel = new Label { Text = Localization.LocalizeString("Dpi:", 655) };
      // Once bound, this text is replaced by DpiScaleLabel, so the localized "Dpi:" shows only
      // until a data context is present.
      dpiLabel.BindDataContext(c => c.Text, (ViewCaptureProperties m) => m.DpiScaleLabel);
      // The scale moves in steps of 0.1 and cannot go below 0.1.
      var dpiStepper = new NumericStepper { Width = 60, MinValue = 0.1, DecimalPlaces = 0, MaximumDecimalPlaces = 2, Increment = 0.1 };
      dpiStepper.BindDataContext(c => c.Value, (ViewCaptureProperties m) => m.DpiScale);
      var resultPixels = new Label { Text = Localization.LocalizeString("()", 656), Wrap = WrapMode.None };
      // Shows the pixel size computed by the model, replacing the "()" placeholder.
      resultPixels.BindDataContext(c => c.Text, (ViewCaptureProperties m) => m.ResolutionInPixels);

      var grid = new CheckBox { Text = Localization.LocalizeString("Grid", 898) };
      grid.CheckedBinding.BindDataContext<ViewCaptureProperties>(m => m.DrawGrid);

      var worldAxes = new CheckBox { Text = Localization.LocalizeString("World Axes", 934) };
      worldAxes.CheckedBinding.BindDataContext<ViewCaptureProperties>(m => m.DrawAxes);

      var gridAxes = new CheckBox { Text = Localization.LocalizeString("CPlane Axes", 935) };
      gridAxes.CheckedBinding.BindDataContext<ViewCaptureProperties>(m => m.DrawGridAxes);

      var transparentBackground = new CheckBox { Text = Localization.LocalizeString("Transparent Background", 899) };
      transparentBackground.CheckedBinding.BindDataContext<ViewCaptureProperties>(m => m.Transparent);

      var passesLabel = new Label { Text = Localization.LocalizeString("Number of passes:", 603) };
      // The passes row is hidden, not just disabled, whenever IsRaytrace is false.
      passesLabel.BindDataContext(c => c.Visible, (ViewCaptureProperties m) => m.IsRaytrace);
      var passesStepper = new NumericStepper { Width = 60, MinValue = 1, DecimalPlaces = 0, MaximumDecimalPlaces = 2, Increment = 1 };
      passesStepper.BindDataContext(c => c.Value, (ViewCaptureProperties m) => m.Passes);
      passesStepper.BindDataContext(c => c.Visible, (ViewCaptureProperties m) => m.IsRaytrace);

      // Four rows: width x height with units, dpi, the computed pixel resolution, and raytrace
      // passes.
      var sizeLayout = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows = { new TableRow(sizeLabel, widthStepper, "x", heightStepper, units), new TableRow(dpiLabel, dpiStepper), new TableRow(new Label { Text = Localization.LocalizeString("Resolution:", 657) }, resultPixels), new TableRow(passesLabel, passesStepper) }
      };

      var viewBitmap = new ImageView();
      // AfterDelay(1, true) restarts a one-second wait on each change, so rapid setting edits
      // produce a single preview update after they stop.
      viewBitmap.BindDataContext(c => c.Image, Binding.Property((ViewCaptureProperties m) => m.ViewBitmap).AfterDelay(1, true));
      var viewBitmapContainer = new Panel { Content = viewBitmap };
      // The container's size follows BitmapSize, so the model sets the preview area independently
      // of the image it holds.
      viewBitmapContainer.BindDataContext(c => c.Size, (ViewCaptureProperties m) => m.BitmapSize);

      var bitmapLayout = new TableLayout
      {
        Padding = 10,
        Spacing = new Size(5, 5),
        Rows = { new TableRow(viewsDlb), new TableRow(viewBitmapContainer) }
      };

      // Only the preview section is marked to expand, so extra vertical space goes to the image
      // while the option sections keep their natural height.
      this.Content = new StackLayout()
      {
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
            new StackLayoutItem(viewLabel, HorizontalAlignment.Stretch),
            new StackLayoutItem(bitmapLayout,
                HorizontalAlignment.Stretch, true),
            new StackLayoutItem(optionsLabel, HorizontalAlignment.Stretch),
            new TableLayout(){ Padding = 10, Rows = {  grid, worldAxes, gridAxes,  transparentBackground} },
            new StackLayoutItem(resLabel, HorizontalAlignment.Stretch),
            new TableLayout
            {
              Padding = 10,
              Spacing = new Size(5, 5),
              Rows =
              {
                  new TableLayout{Rows = { new TableRow{Cells = { Localization.LocalizeString("Resolution: ",943), resolution }}}},
                  locker,
                  sizeLayout
              }
            }
        }
      };

    }
  }

}
