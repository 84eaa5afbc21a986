/*
 * Builds the tolerance section of an annotation-style editor: a grid of labels and controls, each
 * bound through the inherited DataContext to a StyleViewModel. Style, primary and alternate
 * resolution, upper and lower limits and text height scale all pass through those bindings. Most
 * controls also bind Enabled to a view-model flag, so the view model alone decides which fields
 * can be edited. The only link between controls is that changing the primary resolution makes both
 * limit editors re-read the view model.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI.Controls;
using Rhino.UI;
using Rhino.Runtime;
using Rhino.UI.Annotations;

namespace Commands.UI.AnnotationStyles
{
  class TolerancePanel : StyleBasePanel
  {
    DropDown m_tol_resolution_list;
    DropDown m_alt_tol_resolution_list;
    NumericUpDownWithUnitParsing m_tol_upper_edit;
    NumericUpDownWithUnitParsing m_tol_lower_edit;
    NumericUpDownWithUnitParsing m_tol_heightscale_edit;
    Label m_tol_style_label;
    EnumDropDown<DimensionStyle.ToleranceDisplayFormat> m_tol_style_dropdown;
    Label m_tol_res_label;
    Label m_alt_tol_res_label;
    Label m_tol_upper_label;
    Label m_tol_lower_label;
    Label m_tol_heightscale_label;

    public TolerancePanel(): base(true)
    {
      InitializeComponents();
    }

    protected void InitializeComponents()
    {
      m_tol_style_label = NewEditControlLabel(Localization.LocalizeString("Tolerance style:", this, 1060));
      // Entries take their text from ToleranceFormatDict.Formats, and with SortAlphabetically off
      // they keep the enum's order instead of being sorted by that text.
      m_tol_style_dropdown = new EnumDropDown<DimensionStyle.ToleranceDisplayFormat>
      {
        GetText = (v) => ToleranceFormatDict.Formats[v],
        SortAlphabetically = false
      };
      // The tolerance style can only be changed while the primary length display is decimal.
      m_tol_style_dropdown.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.PrimaryDimensionLengthDisplayIsDecimal);
      m_tol_style_dropdown.SelectedValueBinding
        .BindDataContext((StyleViewModel m) => m.ToleranceFormat);

      m_tol_res_label = NewEditControlLabel(Localization.LocalizeString("Resolution:", this, 1061));
      m_tol_res_label.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      m_tol_resolution_list = new DropDown();
      m_tol_resolution_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      // Both resolution lists share ToleranceLinearResolutions and bind by index, so the view
      // model's resolution values are positions in that list.
      m_tol_resolution_list.DataStore = StyleViewModel.ToleranceLinearResolutions;
      m_tol_resolution_list.SelectedIndexBinding
        .BindDataContext((StyleViewModel m) => m.ToleranceResolution);
      m_tol_resolution_list.SelectedKeyChanged += (o, ea) =>
      {
        // when resolution changes, update tolerances to match
        m_tol_upper_edit.UpdateBindings(Eto.Forms.BindingUpdateMode.Destination);
        m_tol_lower_edit.UpdateBindings(Eto.Forms.BindingUpdateMode.Destination);
      };

      m_alt_tol_res_label = NewEditControlLabel(Localization.LocalizeString("Alt resolution:", this, 1404));
      m_alt_tol_res_label.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      m_alt_tol_resolution_list = new DropDown();
      m_alt_tol_resolution_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      m_alt_tol_resolution_list.DataStore = StyleViewModel.ToleranceLinearResolutions;
      m_alt_tol_resolution_list.SelectedIndexBinding
        .BindDataContext((StyleViewModel m) => m.AltToleranceResolution);

      m_tol_upper_label = NewEditControlLabel(Localization.LocalizeString("Upper value:", this, 1062));
      m_tol_upper_label.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      // The DecimalPlaces and Increment bindings below replace the stepper's starting settings
      // with the view model's plus/minus resolution.
      m_tol_upper_edit = NewNumericStepper(3, 0.01);
      // Caps how many decimals the stepper may show, above whatever DecimalPlaces the resolution
      // binds.
      m_tol_upper_edit.MaximumDecimalPlaces = 6;
      m_tol_upper_edit.BindDataContext(c => c.DecimalPlaces, (StyleViewModel m) => m.PlusMinusToleranceResolutionDecimalPlaces);
      m_tol_upper_edit.BindDataContext(c => c.Increment, (StyleViewModel m) => m.PlusMinusToleranceResolutionIncrement);
      m_tol_upper_edit.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      m_tol_upper_edit.ValueBinding
        .BindDataContext((StyleViewModel m) => m.ToleranceUpperValue);

      m_tol_lower_label = NewEditControlLabel(Localization.LocalizeString("Lower value:", this, 1063));
      // The lower limit needs a defined tolerance that is not symmetrical, while the other fields
      // below the style need only a defined tolerance.
      m_tol_lower_label.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefinedAndIsNotSymmetrical);
      m_tol_lower_edit = NewNumericStepper(3, 0.01);
      m_tol_lower_edit.MaximumDecimalPlaces = 6;
      m_tol_lower_edit.BindDataContext(c => c.DecimalPlaces, (StyleViewModel m) => m.PlusMinusToleranceResolutionDecimalPlaces);
      m_tol_lower_edit.BindDataContext(c => c.Increment, (StyleViewModel m) => m.PlusMinusToleranceResolutionIncrement);
      m_tol_lower_edit.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefinedAndIsNotSymmetrical);
      m_tol_lower_edit.ValueBinding
        .BindDataContext((StyleViewModel m) => m.ToleranceLowerValue);

      m_tol_heightscale_label = NewEditControlLabel(Localization.LocalizeString("Text height scale:", 1587));
      m_tol_heightscale_label.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      m_tol_heightscale_edit = NewNumericStepper(0, 10.0, 1.0, 100.0);
      m_tol_heightscale_edit.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.IsToleranceDefined);
      // The view model keeps a fraction and the stepper shows a percentage, so typing 75 stores
      // 0.75 and a stored 0.5 shows as 50.
      m_tol_heightscale_edit.ValueBinding
        // NOTE: Scaled value to make displayed percentage hundreds
        .Convert((double stepperValue) => stepperValue / 100.0, (double toleranceHeightScale) => toleranceHeightScale * 100.0)
        .BindDataContext((StyleViewModel m) => m.ToleranceHeightScale);

      // The stepper's cell scales, so the "%" label stays at its right edge, and on Windows a
      // space goes before the sign.
      var heightscale_layout = new TableLayout
      {
        Rows =
        {
          new TableRow
          (
            new TableCell(m_tol_heightscale_edit, true),
            new Label
            {
              Text = (HostUtils.RunningOnWindows ? " " : "") + Localization.LocalizeString("%", 1588),
              VerticalAlignment = VerticalAlignment.Center
            }
          )
        }
      };

      // Each row ends with a null cell, which in an Eto TableLayout takes the spare width so the
      // controls keep their natural size.
      var rows = new TableRow[]
      {
        new TableRow(m_tol_style_label, m_tol_style_dropdown, null),
        new TableRow(m_tol_res_label, m_tol_resolution_list, null),
        new TableRow(m_alt_tol_res_label, m_alt_tol_resolution_list, null),
        new TableRow(m_tol_upper_label, m_tol_upper_edit, null),
        new TableRow(m_tol_lower_label, m_tol_lower_edit, null),
        new TableRow(m_tol_heightscale_label, heightscale_layout, null)
      };
      // The trailing null row takes the spare height and keeps the six rows packed at the top.
      Content = new TableLayout
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Padding(0),
        Rows = {
          rows[0],
          rows[1],
          rows[2],
          rows[3],
          rows[4],
          rows[5],
          null
        }
      };
    }
  }
}
