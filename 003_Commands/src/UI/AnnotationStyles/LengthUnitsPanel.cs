/*
 * Builds the annotation-style panel for length display: primary units, optional alternate units,
 * and fraction stacking. Nearly every control is bound through BindDataContext to a StyleViewModel
 * property, so values move between control and view model through Eto bindings rather than through
 * handlers. The constructor calls InitializeComponents once. That method pairs each label with its
 * editor in a TableRow and adds the rows in a fixed order to one TableLayout, which becomes
 * Content. The alternate-units check box has the only explicit handler, which re-reads the
 * bindings of three alternate controls when it toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Annotations;
using Rhino.UI.Controls;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// NewEditControlLabel, NewNumericStepper, NewCheckBox and StandardLayout are called without
  /// qualification here, so they are inherited from StyleBasePanel or its ancestors.
  /// </summary>
  class LengthUnitsPanel:StyleBasePanel
  {
    /// <summary>
    /// Controls kept as fields. After construction, only the check box handler reads any of them,
    /// and it reads three: m_alt_lin_zero_label, m_alt_lin_zero_suppression_control and
    /// m_alt_below_line.
    /// </summary>
    Label m_lin_units_label;
    Label m_lin_res_label;
    DropDown m_lin_resolution_list;
    Label m_lin_round_label;
    NumericUpDownWithUnitParsing m_lin_round_edit;
    Label m_lin_prefix_label;
    TextBox m_lin_prefix_edit;
    Label m_lin_suffix_label;
    TextBox m_lin_suffix_edit;
    Label m_lin_zero_label;
    DropDown m_lin_zero_suppression_control;
    Label m_alt_lin_res_label;
    DropDown m_alt_lin_resolution_list;
    Label m_alt_lin_zero_label;
    DropDown m_alt_lin_zero_suppression_control;
    CheckBox m_use_alt_units;
    Label m_alt_lin_units_label;
    Label m_alt_lin_round_label;
    NumericUpDownWithUnitParsing m_alt_lin_round_edit;
    Label m_alt_lin_prefix_label;
    TextBox m_alt_lin_prefix_edit;
    Label m_alt_lin_suffix_label;
    TextBox m_alt_lin_suffix_edit;
    CheckBox m_alt_below_line;

    Label m_stack_display_formats_label;
    DropDown m_stack_display_formats_control;
    Label m_stack_height_scale_label;
    NumericUpDownWithUnitParsing m_stack_height_scale_control;

    public LengthUnitsPanel(Rhino.RhinoDoc rhino_doc) : base(true)
    {
      InitializeComponents(rhino_doc);
    }

    /// <summary>
    /// Gives every drop-down made here the same width so the editor column lines up.
    /// </summary>
    private DropDown CreateDropDown()
    {
      return new DropDown(){Width = DropDownWidth};
    }

    int DropDownWidth => 175;
    
    /// <summary>
    /// Every BindDataContext call is typed to StyleViewModel, so the bindings only resolve once the
    /// panel's DataContext is set to a StyleViewModel. Until then the controls show defaults.
    /// </summary>
    protected void InitializeComponents(Rhino.RhinoDoc rhino_doc)
    {
      m_lin_units_label = NewEditControlLabel(Localization.LocalizeString("Units - formats:", 1015));
      // Items are keyed by DimensionLengthDisplayName, so PrimaryDimensionLengthDisplay holds that
      // name string, while the list shows LocalizedDescription.
      var lin_units_list = new DropDown
      {
        Width = DropDownWidth,
        ItemKeyBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>
        (
          lu => lu.DimensionLengthDisplayName
        ),
        ItemTextBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>
        (
          lu => lu.LocalizedDescription
        )
      };
      // The item list is bound before the selection, so the selected key can be matched against
      // loaded items.
      lin_units_list.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.DimensionLengthDisplayInfos);
      lin_units_list.SelectedKeyBinding.BindDataContext<StyleViewModel>(m => m.PrimaryDimensionLengthDisplay);
      
      var row = new TableRow(m_lin_units_label, lin_units_list, null);
      Label lin_factor_label = NewEditControlLabel(Localization.LocalizeString("Length factor:", 1503));
      NumericUpDownWithUnitParsing lin_factor_edit = NewNumericStepper(5, 0.1, 0);
      lin_factor_edit.ValueBinding.BindDataContext<StyleViewModel>(m => m.LengthFactor);
      var row2 = new TableRow(lin_factor_label, lin_factor_edit, null);

      m_lin_res_label = NewEditControlLabel(Localization.LocalizeString("Linear resolution:", this, 1018));
      m_lin_resolution_list = CreateDropDown();
      // The selection is bound by index, so LengthResolution is a position in
      // PrimaryLinearResolutions, not a resolution value. For example, 2 selects the third entry.
      m_lin_resolution_list.BindDataContext(c=>c.DataStore, (StyleViewModel m) => m.PrimaryLinearResolutions);
      m_lin_resolution_list.SelectedIndexBinding.BindDataContext<StyleViewModel>(m => m.LengthResolution);
      var row3 = new TableRow(m_lin_res_label, m_lin_resolution_list, null);

      m_lin_round_label = NewEditControlLabel(Localization.LocalizeString("Round off:", this, 1019));
      m_lin_round_edit = NewNumericStepper(5, 0.1, 0);
      m_lin_round_edit.ValueBinding.BindDataContext<StyleViewModel>(m => m.LengthRoundOff);
      var row4 = new TableRow(m_lin_round_label, m_lin_round_edit, null);

      m_lin_prefix_label = NewEditControlLabel(Localization.LocalizeString("Prefix:", this, 1020));
      m_lin_prefix_edit = new TextBox();
      m_lin_prefix_edit.BindDataContext(c => c.Text, (StyleViewModel m) => m.Prefix);
      var row5 = new TableRow(m_lin_prefix_label, m_lin_prefix_edit, null);

      m_lin_suffix_label = NewEditControlLabel(Localization.LocalizeString("Suffix:", this, 1021));
      m_lin_suffix_edit = new TextBox();
      m_lin_suffix_edit.BindDataContext(c => c.Text, (StyleViewModel m) => m.Suffix);
      var row6 = new TableRow(m_lin_suffix_label, m_lin_suffix_edit, null);

      m_lin_zero_label = NewEditControlLabel(Localization.LocalizeString("Zero suppression:", this, 1022));
      // The label and the drop-down below share one enabling property, so they grey out together
      // when the current primary display cannot be zero-suppressed.
      m_lin_zero_label.BindDataContext(c => c.Enabled,
        (StyleViewModel m) => m.PrimaryDimensionLengthDisplayCanBeZeroSuppressed);

      m_lin_zero_suppression_control = CreateDropDown();
      m_lin_zero_suppression_control.BindDataContext(c => c.Enabled,
        (StyleViewModel m) => m.PrimaryDimensionLengthDisplayCanBeZeroSuppressed);
      m_lin_zero_suppression_control.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.ZeroSuppressionOptions);
      // Options are keyed by their Id, so LengthSuppressionOption carries the Id string of the
      // chosen option.
      m_lin_zero_suppression_control.ItemKeyBinding = Binding.Delegate<StyleViewModel.ZeroSuppressionOption, string>(so => so.Id);
      m_lin_zero_suppression_control.ItemTextBinding = Binding.Delegate<StyleViewModel.ZeroSuppressionOption, string>(so => so.Description);
      m_lin_zero_suppression_control.BindDataContext(c=>c.SelectedKey, (StyleViewModel m) => m.LengthSuppressionOption);
      var row7 = new TableRow(m_lin_zero_label, m_lin_zero_suppression_control, null);

      // Created before the check box because its handler refers to these controls.
      m_alt_lin_zero_label = NewEditControlLabel(Localization.LocalizeString("Zero suppression:", this, 1023));
      m_alt_lin_zero_suppression_control = CreateDropDown();
      m_use_alt_units = NewCheckBox(Localization.LocalizeString("Use alternate units:", this, 1024));
      m_use_alt_units.CheckedBinding.BindDataContext<StyleViewModel>(m => m.AltUnitsDisplay);
      // The handler is attached after CheckedBinding is set up. UpdateBindings in Destination mode
      // pushes the current view-model values, including Enabled, back into these three controls,
      // so they follow the new check box state. m_alt_below_line is assigned further down, before
      // any check box change can occur.
      m_use_alt_units.CheckedChanged += delegate
      {
        m_alt_lin_zero_label.UpdateBindings(BindingUpdateMode.Destination);
        m_alt_lin_zero_suppression_control.UpdateBindings(BindingUpdateMode.Destination);
        m_alt_below_line.UpdateBindings(BindingUpdateMode.Destination);
      };

      m_alt_lin_units_label = NewEditControlLabel(Localization.LocalizeString("Units - formats:", 1016));
      // From here on, each alternate-units label and editor binds Enabled to AltUnitsDisplay, so
      // unchecking the box disables the whole alternate group.
      m_alt_lin_units_label.BindDataContext(c => c.Enabled, 
        (StyleViewModel m) => m.AltUnitsDisplay);
      
      var alt_lin_units_list = new DropDown
      {
        Width = DropDownWidth,
        ItemKeyBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>
        (
          lu => lu.DimensionLengthDisplayName
        ),
        ItemTextBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>
        (
          lu => lu.LocalizedDescription
        )
      };
      // Uses the same item source and key scheme as the primary list, but its selection goes to
      // AltDimensionLengthDisplay.
      alt_lin_units_list.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.DimensionLengthDisplayInfos);
      alt_lin_units_list.SelectedKeyBinding.BindDataContext<StyleViewModel>(m => m.AltDimensionLengthDisplay);
      alt_lin_units_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);

      var row8 = new TableRow(m_alt_lin_units_label, alt_lin_units_list, null);

      Label alt_lin_factor_label = NewEditControlLabel(Localization.LocalizeString("Length factor:", 1504));
      alt_lin_factor_label.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      NumericUpDownWithUnitParsing alt_lin_factor_edit = NewNumericStepper(5, 0.1, 0);
      alt_lin_factor_edit.ValueBinding.BindDataContext<StyleViewModel>(m => m.AltLengthFactor);
      alt_lin_factor_edit.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var row9 = new TableRow(alt_lin_factor_label, alt_lin_factor_edit, null);

      m_alt_lin_res_label = NewEditControlLabel(Localization.LocalizeString("Linear resolution:", this, 1029));
      m_alt_lin_res_label.BindDataContext(c => c.Enabled, 
        (StyleViewModel m) => m.AltUnitsDisplay);
      
      m_alt_lin_resolution_list = CreateDropDown();
      m_alt_lin_resolution_list.BindDataContext(c => c.Enabled, 
        (StyleViewModel m) => m.AltUnitsDisplay);
      
      // Reads from a separate list, AlternateLinearResolutions, so AltLengthResolution is an index
      // into that list rather than into the primary one.
      m_alt_lin_resolution_list.BindDataContext(c=>c.DataStore, (StyleViewModel m) => m.AlternateLinearResolutions);
      m_alt_lin_resolution_list.SelectedIndexBinding.BindDataContext<StyleViewModel>(m => m.AltLengthResolution);
      
      var row10 = new TableRow(m_alt_lin_res_label, m_alt_lin_resolution_list, null);

      m_alt_lin_round_label = NewEditControlLabel(Localization.LocalizeString("Round off:", this, 1030));
      m_alt_lin_round_label.BindDataContext(c => c.Enabled,
        (StyleViewModel m) => m.AltUnitsDisplay);
      m_alt_lin_round_edit = NewNumericStepper(4, 0.1, 0);
      m_alt_lin_round_edit.ValueBinding.BindDataContext<StyleViewModel>(m => m.AltLengthRoundOff);
      m_alt_lin_round_edit.BindDataContext(c => c.Enabled,
        (StyleViewModel m) => m.AltUnitsDisplay);
      var row11 = new TableRow(m_alt_lin_round_label, m_alt_lin_round_edit, null);

      m_alt_lin_prefix_label = NewEditControlLabel(Localization.LocalizeString("Prefix:", this, 1031));
      m_alt_lin_prefix_label.BindDataContext(c => c.Enabled, 
        (StyleViewModel m) => m.AltUnitsDisplay);
      m_alt_lin_prefix_edit = new TextBox();
      m_alt_lin_prefix_edit.BindDataContext(c => c.Text, (StyleViewModel m) => m.AltPrefix);
      m_alt_lin_prefix_edit.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      
      var row12 = new TableRow(m_alt_lin_prefix_label, m_alt_lin_prefix_edit, null);
      
      m_alt_lin_suffix_label = NewEditControlLabel(Localization.LocalizeString("Suffix:", this, 1032));
      m_alt_lin_suffix_label.BindDataContext(c => c.Enabled,
        (StyleViewModel m) => m.AltUnitsDisplay);
      m_alt_lin_suffix_edit = new TextBox();
      m_alt_lin_suffix_edit.BindDataContext(c => c.Text, (StyleViewModel m) => m.AltSuffix);
      m_alt_lin_suffix_edit.BindDataContext(c => c.Enabled,
        (StyleViewModel m) => m.AltUnitsDisplay);
      
      var row13 = new TableRow(m_alt_lin_suffix_label, m_alt_lin_suffix_edit, null);

      // Bound here rather than at creation. Both the label and the control are enabled only by a
      // combined view-model property, not by AltUnitsDisplay alone.
      m_alt_lin_zero_label.BindDataContext(c=>c.Enabled,
        (StyleViewModel m)=>m.AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay);

      m_alt_lin_zero_suppression_control.BindDataContext(c => c.Enabled,
        (StyleViewModel m) => m.AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay);

      m_alt_lin_zero_suppression_control.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.AltZeroSuppressionOptions);
      m_alt_lin_zero_suppression_control.ItemKeyBinding = Binding.Delegate<StyleViewModel.ZeroSuppressionOption, string>(so => so.Id);
      m_alt_lin_zero_suppression_control.ItemTextBinding = Binding.Delegate<StyleViewModel.ZeroSuppressionOption, string>(so => so.Description);

      // Uses the same Id keying as the primary zero-suppression list, writing to
      // LengthAlternateSuppressionOption.
      m_alt_lin_zero_suppression_control.BindDataContext(c => c.SelectedKey, (StyleViewModel m) => m.LengthAlternateSuppressionOption);
      var row14 = new TableRow(m_alt_lin_zero_label, m_alt_lin_zero_suppression_control, null);

      m_alt_below_line = NewCheckBox(Localization.LocalizeString("Alternate units below", this, 171));
      m_alt_below_line.CheckedBinding.BindDataContext<StyleViewModel>(m => m.AlternateBelowLine);
      // Binding.Delegate built from a getter alone has no change event to listen to. This Enabled
      // state is therefore refreshed only when bindings are updated, as the check box handler
      // does.
      m_alt_below_line.BindDataContext(c => c.Enabled,
        Binding.Delegate((StyleViewModel m) => m.AltUnitsDisplay));
      var row15 = new TableRow(m_alt_below_line, null);

      m_stack_display_formats_label = NewEditControlLabel(Localization.LocalizeString("Fraction stacking format:", this, 1033));

      // Items are the entries of StackFormatDict.DisplayFormats, cast to object for the DataStore.
      // Each entry shows its string value and is keyed by its enum key's ToString text.
      m_stack_display_formats_control = new DropDown
      {
        Width = DropDownWidth,
        ItemTextBinding = Binding.Property((KeyValuePair<Rhino.DocObjects.DimensionStyle.StackDisplayFormat, string> f) => f.Value),
        ItemKeyBinding = Binding.Property((KeyValuePair<Rhino.DocObjects.DimensionStyle.StackDisplayFormat, string> f) => f.Key).Convert(f => f.ToString()),
        DataStore = StackFormatDict.DisplayFormats.Cast<object>()
      };
      // Converts the string key to the StackDisplayFormat enum with Enum.Parse and back with
      // ToString, and passes null through in both directions. Keys come from ToString of real enum
      // values, so they parse back to the same member.
      m_stack_display_formats_control.SelectedKeyBinding.Convert(f => f != null ? Enum.Parse(typeof(Rhino.DocObjects.DimensionStyle.StackDisplayFormat), f) : null,
        e => e != null ? e.ToString() : null).BindDataContext<StyleViewModel>(m => m.StackFormat);

      var row16 = new TableRow(m_stack_display_formats_label, m_stack_display_formats_control);

      m_stack_height_scale_label = NewEditControlLabel(Localization.LocalizeString("Stack height scale:", 1064));
      m_stack_height_scale_control = NewNumericStepper(2, 10.0, 1.0, 100);
      // Shows the scale as a percentage. The control value is divided by 100 before it reaches
      // StackHeightScale and multiplied by 100 when read back. For example, 0.7 in the view model
      // shows as 70, and typing 85 stores 0.85.
      m_stack_height_scale_control.ValueBinding.Convert(d => d / 100.0, d => d * 100).BindDataContext<StyleViewModel>(m=>m.StackHeightScale);
      // The stepper sits in a scaling cell next to a centred "%" label, which is prefixed with a
      // space only when running on Windows.
      var row17 = new TableRow(m_stack_height_scale_label, new TableLayout { Rows = { new TableRow(new TableCell(m_stack_height_scale_control, true), new Label { Text = (Rhino.Runtime.HostUtils.RunningOnWindows ? " " : "") + Localization.LocalizeString("%", 1586), VerticalAlignment = VerticalAlignment.Center }) } }, null);
      
      // Zero padding with standard spacing; the rows below give the final top-to-bottom order.
      var layout_scroller = new TableLayout {
        Spacing = StandardLayout.Spacing,
        Padding = new Padding(0) };

      layout_scroller.Rows.Add(row);
      layout_scroller.Rows.Add(row2);
      layout_scroller.Rows.Add(row3);
      layout_scroller.Rows.Add(row4);
      layout_scroller.Rows.Add(row5);
      layout_scroller.Rows.Add(row6);
      layout_scroller.Rows.Add(row7);
      // An empty 20-unit-high label used as a spacer between the primary and alternate groups.
      layout_scroller.Rows.Add(new TableRow(new TableCell(new Label { Text = "", Height = 20 })));
      // The check box sits on its own row directly above the alternate rows it enables.
      layout_scroller.Rows.Add(new TableRow(new TableCell(m_use_alt_units), null));
      layout_scroller.Rows.Add(row8);
      layout_scroller.Rows.Add(row9);
      layout_scroller.Rows.Add(row10);
      layout_scroller.Rows.Add(row11);
      layout_scroller.Rows.Add(row12);
      layout_scroller.Rows.Add(row13);
      layout_scroller.Rows.Add(row14);
      layout_scroller.Rows.Add(row15);
      // The same spacer separates the alternate group from the stacking settings.
      layout_scroller.Rows.Add(new TableRow(new TableCell(new Label { Text = "", Height = 20 })));
      layout_scroller.Rows.Add(row16);
      layout_scroller.Rows.Add(row17);

      // Content is assigned only after every row exists, so the whole layout is attached in one
      // step.
      Content = layout_scroller;
    }


  }
}
