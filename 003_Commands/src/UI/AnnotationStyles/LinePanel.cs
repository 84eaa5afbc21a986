/*
 * Builds the panel for the line and extension settings of an annotation style: linear and radial
 * text placement, extension line lengths and offsets, baseline spacing, centermark, decimal
 * separator and extension suppression. Every control is bound with BindDataContext to a
 * StyleViewModel property, so values and enabled states come from whatever view model is the
 * panel's data context, inherited from parent containers as Eto does. The constructor builds the
 * controls in groups, filters the enum drop-downs, ties the enabled state of some controls to view
 * model flags, and then lays everything out in a four-column table.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.Commands;
using Rhino.UI.Annotations;
using static Rhino.DocObjects.DimensionStyle;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Has no members of its own beyond the constructor; all behaviour comes from the bindings set up
  /// there and the helpers inherited from StyleBasePanel.
  /// </summary>
  class LinePanel : StyleBasePanel
  {
    /// <summary>
    /// Controls for linear dimension text; the location and alignment lists are disabled together
    /// when the text is set horizontal to the view.
    /// </summary>
    readonly EnumDropDown<LeaderContentAngleStyle> m_dim_alignment_list;
    readonly Label m_dim_location_label;
    readonly EnumDropDown<TextLocation> m_dim_location_list;
    readonly CheckBox m_dim_horizontal_to_view;

    /// <summary>
    /// Same set of controls as the linear group, bound to the radial dimension properties of the
    /// view model.
    /// </summary>
    readonly EnumDropDown<LeaderContentAngleStyle> m_dimradial_alignment_list;
    readonly Label m_dimradial_location_label;
    readonly EnumDropDown<TextLocation> m_dimradial_location_list;
    readonly CheckBox m_dimradial_horizontal_to_view;

    readonly Label m_dle_label;
    readonly Rhino.UI.Controls.NumericUpDownWithUnitParsing m_dimension_extend;

    readonly Label m_exe_label;
    readonly Rhino.UI.Controls.NumericUpDownWithUnitParsing m_extension_extend;

    readonly Label m_exo_label;
    readonly Rhino.UI.Controls.NumericUpDownWithUnitParsing m_extension_offset;

    /// <summary>
    /// Works as a pair with m_extension_offset: checking the box enables this stepper and disables
    /// the offset stepper.
    /// </summary>
    readonly Rhino.UI.Controls.NumericUpDownWithUnitParsing m_fixed_extension_length_up_down;
    readonly CheckBox m_fixed_extension_check;

    readonly Label m_dli_label;
    readonly Rhino.UI.Controls.NumericUpDownWithUnitParsing m_baseline_spacing;

    readonly Label m_cm_size_label;
    readonly Rhino.UI.Controls.NumericUpDownWithUnitParsing m_cm_size_up_down;

    readonly Label m_cm_style_label;
    readonly EnumDropDown<CenterMarkStyle> m_cm_style_control;

    /// <summary>
    /// Plain DropDown bound by index, not by enum, so the item order decides what each index means.
    /// </summary>
    readonly Label m_ds_char_label;
    readonly DropDown m_ds_char_control;

    readonly CheckBox m_suppress_ext1;
    readonly CheckBox m_suppress_ext2;

    public LinePanel() : base(true)
    {
      #region dimension
      m_dim_location_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Dimension text:", this, 23));
      m_dim_horizontal_to_view = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Horizontal to view", 24)};
      // The binding resolves only once a StyleViewModel is the data context; until then the
      // checkbox has no model behind it.
      m_dim_horizontal_to_view.BindDataContext(c => c.Checked, (StyleViewModel m) => m.DimHorizontalToView);

      m_dim_location_list = new EnumDropDown<TextLocation>
      {
        GetText = (v) => TextLocationDict.Location[v],
        SortAlphabetically = false
      };
      // AddValue fires once for each enum value as the list fills, and clearing ShouldAdd leaves
      // BelowDimLine out, so every other TextLocation is offered.
      m_dim_location_list.AddValue += (sender, e) => { e.ShouldAdd = e.Value != TextLocation.BelowDimLine; };
      m_dim_location_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimTextLocation);
      // Enabled follows notDimHorizontalToView, so the list is greyed out while the text is kept
      // horizontal to the view.
      m_dim_location_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimHorizontalToView);

      m_dim_alignment_list = new EnumDropDown<LeaderContentAngleStyle>()
      {
        GetText = (s) => global::Commands.UI.AnnotationStyles.StyleViewModel.LeaderContentAlignmentDescriptions[s]
      };
      m_dim_alignment_list.AddValue += (s, e) =>
      {
        // Of all LeaderContentAngleStyle values, only Aligned and Horizontal are offered for
        // dimension text.
        e.ShouldAdd = (e.Value == LeaderContentAngleStyle.Aligned || e.Value == LeaderContentAngleStyle.Horizontal);
      };
      m_dim_alignment_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimTextAlignment);
      m_dim_alignment_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimHorizontalToView);
      #endregion

      #region radial dimension
      m_dimradial_location_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Radial dimension text:", this, 25));
      m_dimradial_horizontal_to_view = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Horizontal to view", 160) };
      m_dimradial_horizontal_to_view.BindDataContext(c => c.Checked, (StyleViewModel m) => m.DimRadialHorizontalToView);

      m_dimradial_location_list = new EnumDropDown<TextLocation>
      {
        GetText = (v) => TextLocationDict.Location[v],
        SortAlphabetically = false
      };
      // Same filter as the linear list: BelowDimLine is not offered for radial dimension text.
      m_dimradial_location_list.AddValue += (sender, e) => { e.ShouldAdd = e.Value != TextLocation.BelowDimLine; };
      m_dimradial_location_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimRadialTextLocation);
      m_dimradial_location_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimRadialHorizontalToView);

      m_dimradial_alignment_list = new EnumDropDown<LeaderContentAngleStyle>()
      {
        GetText = (s) => global::Commands.UI.AnnotationStyles.StyleViewModel.LeaderContentAlignmentDescriptions[s]
      };
      m_dimradial_alignment_list.AddValue += (s, e) =>
      {
        e.ShouldAdd = (e.Value == LeaderContentAngleStyle.Aligned || e.Value == LeaderContentAngleStyle.Horizontal);
      };
      m_dimradial_alignment_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimRadialTextAlignment);
      // Disabled together with the radial location list when radial text is horizontal to the
      // view.
      m_dimradial_alignment_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimRadialHorizontalToView);
      #endregion

      m_dle_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Dimension line extension:", 335));
      // All numeric steppers in this panel are made with the same helper arguments, so they share
      // one format and step size.
      m_dimension_extend = NewNumericStepper(3, .1);
      m_dimension_extend.BindDataContext(c => c.Value, (StyleViewModel m) => m.DimensionLineExtension);

      m_exe_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Extension line extension:", 357));
      m_extension_extend = NewNumericStepper(3, .1);
      m_extension_extend.BindDataContext(c => c.Value, (StyleViewModel m) => m.ExtensionLineExtension);

      m_exo_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Extension line offset:", 385));
      m_extension_offset = NewNumericStepper(3, .1);
      m_extension_offset.BindDataContext(c => c.Value, (StyleViewModel m) => m.ExtensionLineOffset);
      // Enabled is the inverse of FixedLengthExtension, so the offset cannot be edited while a
      // fixed extension length is in use.
      m_extension_offset.BindDataContext(c => c.Enabled, (StyleViewModel m) => !m.FixedLengthExtension);

      m_fixed_extension_length_up_down = NewNumericStepper(3, .1);
      m_fixed_extension_length_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.FixedExtensionLength);
      // Enabled exactly when FixedLengthExtension is true, the opposite of m_extension_offset.
      m_fixed_extension_length_up_down.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.FixedLengthExtension);
      m_fixed_extension_check = NewCheckBox(Rhino.UI.Localization.LocalizeString("Fixed length extension:", 1038));
      m_fixed_extension_check.CheckedBinding.BindDataContext((StyleViewModel m) => m.FixedLengthExtension);
      // When the box is toggled, both steppers re-read their bindings so that their enabled states
      // switch at once. For example, checking it enables the length stepper and greys out the
      // offset.
      m_fixed_extension_check.CheckedChanged += (o, ea) =>
      {
        m_extension_offset.UpdateBindings();
        m_fixed_extension_length_up_down.UpdateBindings();
      };

      m_dli_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Baseline spacing:", this, 172));
      m_baseline_spacing = NewNumericStepper(3, .1);
      m_baseline_spacing.BindDataContext(c => c.Value, (StyleViewModel m) => m.BaselineSpacing);

      m_cm_size_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Centermark size:", this, 1039));
      m_cm_size_up_down = NewNumericStepper(3, .1);
      m_cm_size_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.CentermarkSize);

      m_cm_style_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Centermark style:", this, 1040));
      m_cm_style_control = new EnumDropDown<CenterMarkStyle>()
      {
        GetText = (s) => global::Commands.UI.AnnotationStyles.StyleViewModel.CentermarkStyleDescriptions[s]
      };
      m_cm_style_control.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.CentermarkStyle);

      m_ds_char_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Decimal separator", this, 2018));
      m_ds_char_control = new DropDown
      {
        Items =
        {
          Rhino.UI.Localization.LocalizeString("'.' Period", this, 2019), //ON_DecimalSeparator.period
          Rhino.UI.Localization.LocalizeString("',' Comma", this, 2020) //ON_DecimalSeparator.comma
        }
      };
      // Index 0 is period and index 1 is comma, following the order of Items above;
      // DecimalSeparatorIndex must use the same numbering.
      m_ds_char_control.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.DecimalSeparatorIndex);
      // Starts the drop-down on the period entry.
      m_ds_char_control.SelectedIndex = 0;

      m_suppress_ext1 = NewCheckBox(Rhino.UI.Localization.LocalizeString("Suppress extension 1:", this, 1041));
      m_suppress_ext1.BindDataContext(c => c.Checked, (StyleViewModel m) => m.SuppressExtension1);
      m_suppress_ext2 = NewCheckBox(Rhino.UI.Localization.LocalizeString("Suppress extension 2:", this, 1042));
      // The two suppress checkboxes are independent and share one table row.
      m_suppress_ext2.BindDataContext(c => c.Checked, (StyleViewModel m) => m.SuppressExtension2);

      // Each row has four cells: label, control, third cell, then null. In Eto a null cell scales,
      // so it takes up the extra width and keeps the columns packed to the left. Empty labels fill
      // unused slots, including the first cell under each text heading, which places each location
      // list below its heading's checkbox. The final null row scales vertically, pushing the rows
      // to the top.
      Content = new TableLayout
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Padding(0),
        Rows =
        {
          new TableRow(m_dim_location_label, m_dim_horizontal_to_view, new Label{Text = ""}, null),
          new TableRow(new Label{Text = ""}, m_dim_location_list, m_dim_alignment_list, null),
          new TableRow(m_dimradial_location_label, m_dimradial_horizontal_to_view, new Label{Text = ""}, null),
          new TableRow(new Label{Text = ""}, m_dimradial_location_list, m_dimradial_alignment_list, null),
          new TableRow(m_dle_label, m_dimension_extend, new Label{Text = ""}, null),
          new TableRow(m_exe_label, m_extension_extend, new Label{Text = ""}, null),
          new TableRow(m_exo_label, m_extension_offset, new Label{Text = ""}, null),
          new TableRow(m_fixed_extension_check, m_fixed_extension_length_up_down, new Label{Text = ""}, null),
          new TableRow(m_suppress_ext1, m_suppress_ext2, new Label{Text = ""}, null),
          new TableRow(m_dli_label, m_baseline_spacing, new Label{Text = ""}, null),
          new TableRow(m_cm_size_label, m_cm_size_up_down, new Label{Text = ""}, null),
          new TableRow(m_cm_style_label, m_cm_style_control, new Label{Text = ""}, null),
          new TableRow(m_ds_char_label, m_ds_char_control, new Label{Text = ""}, null),
          null // end the rows
        }
      };
    }
  }
}
