/*
 * Builds two Eto controls for editing annotation styles: a leader settings panel and a drop-down
 * of unit systems. The panel's controls read and write a StyleViewModel through data-context
 * bindings, so they show and change values once that model is the DataContext. Some controls
 * switch each other on and off through the model, and the horizontal text position is passed as an
 * index. The drop-down builds its own item list, so it can filter out values and set item keys.
 */
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Annotations;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;

namespace Commands.UI.AnnotationStyles
{
  class LeaderPanel : StyleBasePanel
  {
    Label m_ldr_location_label;
    CheckBox m_ldr_horizontal_to_view;
    EnumDropDown<DimensionStyle.LeaderContentAngleStyle> m_ldr_alignment_list;
    EnumDropDown<TextVerticalAlignment> m_vert_align_control;

    Label m_curvetype_label;
    EnumDropDown<DimensionStyle.LeaderCurveStyle> m_curvetype_control;
    CheckBox m_has_landing_check;
    NumericUpDownWithUnitParsing m_landing_length_up_down;
    Label m_horizontal_alignment_label;

    /// <summary>
    /// Builds each control and binds it to the model before placing all of them in one table.
    /// </summary>
    public LeaderPanel() : base(true)
    {
      #region Leader
      m_curvetype_label = NewEditControlLabel(Localization.LocalizeString("Curve type:", this, 1011));
      m_curvetype_control = new EnumDropDown<DimensionStyle.LeaderCurveStyle>
      {
        GetText = s => StyleViewModel.LeaderCurveStyleDescriptions[s]
      };
      m_curvetype_control.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.LeaderCurveStyle);

      m_has_landing_check = NewCheckBox(Localization.LocalizeString("Landing:", this, 1012), false);
      m_has_landing_check.CheckedBinding.BindDataContext<StyleViewModel>(m => m.LeaderHasLanding);

      m_landing_length_up_down = NewNumericStepper(3, 0.1, 0.0001);
      m_landing_length_up_down.MaximumDecimalPlaces = 6;
      m_landing_length_up_down.ValueBinding.BindDataContext<StyleViewModel>(m => m.LeaderLandingLength);
      #endregion

      // LEADER
      m_ldr_location_label = NewEditControlLabel(Localization.LocalizeString("Leader text:", this, 113));  // Text location label
      m_ldr_horizontal_to_view = new CheckBox { Text = Localization.LocalizeString("Horizontal to view", 399) };
      m_ldr_horizontal_to_view.BindDataContext<CheckBox, StyleViewModel, bool?>(c => c.Checked, m => m.LeaderHorizontalToView);

      // This label has no text and only fills the first column, so the segmented button lines up
      // under the controls in the rows above it.
      m_horizontal_alignment_label = NewEditControlLabel("");

      // Leader text below/right/left text location options
      var leaderTextPositionButton = new SegmentedButton
      {
        Items =
        {
          new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.LeaderBelow }.Image },
          new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.LeaderRight }.Image },
          new ButtonSegmentedItem { Image = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.LeaderLeft }.Image },
          new ButtonSegmentedItem { Text = Localization.LocalizeString("Auto", 2017) }
        },
        SelectionMode = SegmentedSelectionMode.Single,
        Style = "nofocusnoborder"
      };
      // Only the selected index reaches the model, so the order of Items decides what is stored: 0
      // is below, 1 is right, 2 is left and 3 is Auto. Reordering the items changes the meaning of
      // the stored value.
      leaderTextPositionButton.BindDataContext<SegmentedButton, StyleViewModel, int>(c => c.SelectedIndex, m => m.LeaderHorizontalAlignmentIndex);

      TableRow hrow = new TableRow(
        m_horizontal_alignment_label,
        new TableLayout
        {
          Rows =
          {
            new TableRow
            {
              // The null cell takes up the spare width, so the segmented button keeps its natural
              // size and stays on the left.
              Cells =
              {
                leaderTextPositionButton,
                null
              }
            }
          },
        }, null);

      m_vert_align_control = new EnumDropDown<TextVerticalAlignment>
      {
        SortAlphabetically = false,
        GetText = s => Names.LeaderAttachStyleDescriptions[s]
      };
      m_vert_align_control.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.LeaderAttachStyle);
      // Enabled follows notLeaderHorizontalToView, so this drop-down is greyed out while
      // Horizontal to view is checked.
      m_vert_align_control.BindDataContext<EnumDropDown<TextVerticalAlignment>, StyleViewModel, bool>(c => c.Enabled, m => m.notLeaderHorizontalToView, DualBindingMode.TwoWay, false, false);

      m_ldr_alignment_list = new EnumDropDown<DimensionStyle.LeaderContentAngleStyle>
      {
        GetText = s => StyleViewModel.LeaderContentAlignmentDescriptions[s]
      };
      // Only Aligned and Horizontal are offered in this list. Every other content angle style is
      // rejected as the list is built.
      m_ldr_alignment_list.AddValue += (s, e) =>
      {
        e.ShouldAdd = e.Value == DimensionStyle.LeaderContentAngleStyle.Aligned || e.Value == DimensionStyle.LeaderContentAngleStyle.Horizontal;
      };

      m_ldr_alignment_list.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.LeaderTextAlignment);
      m_ldr_alignment_list.BindDataContext<EnumDropDown<DimensionStyle.LeaderContentAngleStyle>, StyleViewModel, bool>(c => c.Enabled, m => m.notLeaderHorizontalToView, DualBindingMode.TwoWay, false, false);

      // The empty labels fill unused columns so the controls stay aligned. The final null row
      // takes up the spare height, which keeps the rows at the top.
      this.Content = new TableLayout
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Eto.Drawing.Padding(0),
        Rows =
              {
                new TableRow(m_curvetype_label, m_curvetype_control, null),
                new TableRow(m_has_landing_check, m_landing_length_up_down, null),
                new TableRow(
                     m_ldr_location_label,
                     m_ldr_horizontal_to_view,
                      new Label{ Text = "" },
                     null
                ),
                hrow,
                new TableRow(
                    new Label{ Text = "" },
                    m_vert_align_control,
                    m_ldr_alignment_list,
                    null
                ),
             null
        }
      };
    }
  }

  class UnitSystemDropDown : EnumDropDown<UnitSystem>
  {
    public UnitSystemDropDown()
    {
      this.DataStore = CreateUnitSystemDataStore();
    }

    /// <summary>
    /// Builds the list by hand instead of using the base class's list. Each value is still passed
    /// through AddValue, so subscribers can reject it.
    /// </summary>
    private IEnumerable<object> CreateUnitSystemDataStore()
    {
      var list = new ListItemCollection();

      foreach (var typeName in new UnitSystemNamesDict())
      {
        var e = new AddValueEventArgs<UnitSystem>(typeName.Key, true);
        OnAddValue(e);
        if (!e.ShouldAdd)
          continue;
        // CustomUnits is always left out, even if an AddValue handler accepted it.
        if (e.Value == UnitSystem.CustomUnits) continue;
        // The key is the enum's integer value written with invariant culture, so a value of 2 gets
        // the key "2" whatever the locale. The text comes from GetText when it is set, or from the
        // dictionary name otherwise.
        list.Add(new ListItem { Text = GetText != null ? GetText(typeName.Key) : typeName.Value, Key = Convert.ToInt32(typeName.Key, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture) });
      }

      return list;
    }
  }
}
