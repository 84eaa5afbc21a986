/*
 * Builds the dialog panel for the quad-triangulation view model. Three grouped radio buttons
 * choose the criterion, and two steppers bound to Distance and AngleInDegrees hold the thresholds.
 * A shared increment control sets both steppers' step size, a button picks a quad to measure, and
 * a dropdown bound to SplitMethod chooses how quads are split. The radio handlers push the choice
 * into the view model's SelectionMethod, whose change reruns its preview. Bindings and handlers
 * only act once DataContext holds the view model.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.Commands
{
  class TriangulateNonPlanarQuadsDlg : Panel
  {
    readonly RadioButton m_distance_radio;
    readonly NumericStepper m_distance_edit;
    readonly RadioButton m_angle_radio;
    readonly NumericStepper m_angle_edit;
    readonly RadioButton m_both_radio;

    public TriangulateNonPlanarQuadsDlg( double startingIncrement, int startingSelectionMethod)
    {
      // Passing the previous radio to each constructor puts all three in one group, so checking
      // one clears the others.
      m_distance_radio = new RadioButton((RadioButton)null)
      {
        Text = Localization.LocalizeString("Distance", 460)
      };
      m_distance_radio.CheckedChanged += (o, args) => { SelectionCriteriaChanged(); };
      // One increment control drives both steppers: each takes its starting step from it and
      // follows later changes through its own handler.
      var increment_edit = new NumericUpDownByOrderOfMagnitude();
      increment_edit.SetBaseValue(startingIncrement);
      m_distance_edit = new NumericStepper
      {
        MaximumDecimalPlaces = 10,
        MinValue = 0.0,
        Increment = increment_edit.Value
      };
      m_distance_edit.ValueBinding.BindDataContext<TriangulateNonPlanarQuadsViewModel>(m => m.Distance);
      increment_edit.ValueChanged += (o, args) => { m_distance_edit.Increment = increment_edit.Value; };


      m_angle_radio = new RadioButton(m_distance_radio)
      {
        Text = Localization.LocalizeString("Angle", 461)
      };
      m_angle_radio.CheckedChanged += (o, args) => { SelectionCriteriaChanged(); };
      m_angle_edit = new NumericStepper
      {
        MaximumDecimalPlaces = 10,
        MinValue = 0.0,
        Increment = increment_edit.Value
      };
      m_angle_edit.ValueBinding.BindDataContext<TriangulateNonPlanarQuadsViewModel>(m => m.AngleInDegrees);
      increment_edit.ValueChanged += (o, args) => { m_angle_edit.Increment = increment_edit.Value; };

      m_both_radio = new RadioButton(m_angle_radio)
      {
        Text = Localization.LocalizeString("Both", 462)
      };
      m_both_radio.CheckedChanged += (o, args) => { SelectionCriteriaChanged(); };

      // This runs before DataContext is assigned, so SelectionCriteriaChanged does nothing here
      // and the view model must call it afterwards. Values other than 0, 1 or 2 leave every radio
      // unchecked.
      switch (startingSelectionMethod)
      {
        case 0:
          m_distance_radio.Checked = true;
          break;
        case 1:
          m_angle_radio.Checked = true;
          break;
        case 2:
          m_both_radio.Checked = true;
          break;
      }
      
      var distance_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_distance_radio, m_distance_edit),
          new TableRow(m_angle_radio, m_angle_edit),
          new TableRow(m_both_radio, null),
          new TableRow(new Label{Text = Localization.LocalizeString("Increment:", 463) }, increment_edit)
        }
      };

      var set_value_button = new Button { Text = Localization.LocalizeString("Select Quad", 464) };
      set_value_button.Click += (o, args) => { SelectQuad(); };
      var button_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = { new TableRow(null, set_value_button) }
      };

      var help = new Label
      {
        Text = Localization.LocalizeString("Triangulate quad if out of plane by:", 465),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Stretch
      };
      var align_controls_layout = new TableLayout
      {
        Padding = new Padding(0, 5, 0, 0),
        Rows = { new TableRow(help) }
      };

      var controls_layout = new TableLayout
      {
        Spacing = new Size(5, 10),
        Rows =
        {
          new TableRow(distance_layout),
          new TableRow(button_layout)
        }
      };

      // Items are in the same order as the command-line SplitMethod list, because the selected
      // index is stored directly as SplitMethod.
      var combo_box = new DropDown();
      combo_box.Items.Add(Localization.LocalizeString("Shortest diagonal", 466));
      combo_box.Items.Add(Localization.LocalizeString("Longest diagonal", 467));
      combo_box.Items.Add(Localization.LocalizeString("Minimum area", 468));
      combo_box.Items.Add(Localization.LocalizeString("Maximum area", 469));
      combo_box.Items.Add(Localization.LocalizeString("Minimum angle", 470));
      combo_box.Items.Add(Localization.LocalizeString("Maximum angle", 471));
      combo_box.SelectedIndexBinding.BindDataContext<TriangulateNonPlanarQuadsViewModel>(m => m.SplitMethod);
      var drop_help = new Label
      {
        Text = Localization.LocalizeString("Split method:", 472),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Top
      };
      var options_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = { new TableRow(combo_box) }
      };

      var main_layout = new TableLayout
      {
        Padding = new Padding(7),
        Spacing = new Size(5, 15),
        Rows =
        {
          new TableRow(align_controls_layout, controls_layout),
          new TableRow(drop_help, options_layout)
        }
      };

      Content = main_layout;
    }

    /// <summary>
    /// With Both selected the distance stepper is enabled, so a pick measures distance only (method
    /// 0).
    /// </summary>
    void SelectQuad()
    {
      if( DataContext is TriangulateNonPlanarQuadsViewModel vm )
        vm.SetValueByFace(m_distance_edit.Enabled ? 0 : 1);
    }

    /// <summary>
    /// Enables the steppers that match the checked radio and stores 0, 1 or 2 as SelectionMethod.
    /// It reads only the current checked state, so repeated calls from several CheckedChanged
    /// events end in the same state. With no view model, or with no radio checked, it changes
    /// nothing.
    /// </summary>
    public void SelectionCriteriaChanged()
    {
      if( DataContext is TriangulateNonPlanarQuadsViewModel vm)
      {
        if (m_distance_radio.Checked)
        {
          m_angle_edit.Enabled = false;
          m_distance_edit.Enabled = true;
          vm.SelectionMethod = 0;
          return;
        }

        if (m_angle_radio.Checked)
        {
          m_angle_edit.Enabled = true;
          m_distance_edit.Enabled = false;
          vm.SelectionMethod = 1;
          return;
        }

        if (m_both_radio.Checked)
        {
          m_angle_edit.Enabled = true;
          m_distance_edit.Enabled = true;
          vm.SelectionMethod = 2;
        }
      }
    }
  }
}
