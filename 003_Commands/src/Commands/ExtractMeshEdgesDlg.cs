/*
 * Builds the Eto panel for choosing how mesh edges are picked out, either as unwelded edges or by
 * a range of angles between face normals. Its controls bind two-way to an
 * ExtractMeshEdgesViewModel set as DataContext, so edits go straight into the model's properties.
 * The pick buttons on the angle rows hand control back to the model, which runs an interactive
 * edge pick and updates the matching angle. ExtractByChanged must run once the DataContext is set,
 * and again whenever the mode changes, to enable or disable the angle rows.
 */
using Eto.Forms;
using Rhino.UI;

namespace Commands.Commands
{
  class ExtractMeshEdgesDlg : Panel
  {
    readonly TableLayout m_greater_than_table;
    readonly TableLayout m_less_than_table;
    readonly TableLayout m_increment_table;
    
    public ExtractMeshEdgesDlg(double startingIncrement, bool bSelectOnly)
    {
      // Item order matters: index 0 is Unwelded and index 1 is Break angle, matching the ExtractBy
      // values the view model switches on.
      RadioButtonList extract_by = new RadioButtonList();
      extract_by.Items.Add(Rhino.UI.Localization.LocalizeString("Unwelded", 426));
      extract_by.Items.Add(Rhino.UI.Localization.LocalizeString("Break angle", 427));
      extract_by.SelectedIndexBinding.BindDataContext((ExtractMeshEdgesViewModel m) => m.ExtractBy, DualBindingMode.TwoWay);
      extract_by.Orientation = Orientation.Vertical;
      extract_by.SelectedIndexChanged += (sender, e) => ExtractByChanged();

      var increment_edit = new Rhino.UI.Controls.NumericUpDownByOrderOfMagnitude();
      increment_edit.SetBaseValue(startingIncrement);
      increment_edit.Width = 80;

      var greater_then_angle_edit = new NumericStepper();
      greater_then_angle_edit.ValueBinding.BindDataContext((ExtractMeshEdgesViewModel m) => m.GreaterThanAngleDegrees, DualBindingMode.TwoWay);
      greater_then_angle_edit.DecimalPlaces = 5;
      // The range 0 to 180 matches the possible angle between two face normals.
      greater_then_angle_edit.MinValue = 0.0;
      greater_then_angle_edit.MaxValue = 180.0;
      // Copied once here and refreshed by the ValueChanged handler below, so this stepper always
      // steps by the increment control's current value.
      greater_then_angle_edit.Increment = increment_edit.Value;
      increment_edit.ValueChanged += (sender, args) =>
      {
        greater_then_angle_edit.Increment = increment_edit.Value;
      };

      var str = Rhino.UI.Localization.LocalizeString("Select edge", 428);
      var greater_then_angle_button = new Button{ Text = str};
      // Picking an edge sets the lower bound (true) from the angle between that edge's face
      // normals.
      greater_then_angle_button.Click += (sender, e) =>
      {
        this.PushPickButton((s, e2) => AngleBetweenFaceNormalsForEdge(true));
      };

      var less_then_angle_edit = new NumericStepper();
      less_then_angle_edit.ValueBinding.BindDataContext((ExtractMeshEdgesViewModel m) => m.LessThanAngleDegrees, DualBindingMode.TwoWay);
      less_then_angle_edit.DecimalPlaces = 5;
      less_then_angle_edit.MinValue = 0.0;
      less_then_angle_edit.MaxValue = 180.0;
      less_then_angle_edit.Increment = increment_edit.Value;
      increment_edit.ValueChanged += (sender, args) =>
      {
        less_then_angle_edit.Increment = increment_edit.Value;
      };

      var less_then_angle_button = new Button{ Text = str };
      // Same pick, but the measured angle goes to the upper bound (false).
      less_then_angle_button.Click += (sender, e) =>
      {
        this.PushPickButton((s, e2) => AngleBetweenFaceNormalsForEdge(false));
      };

      string strDialogtitle;
      strDialogtitle = bSelectOnly ? Rhino.UI.Localization.LocalizeString("Select edges by:", 2258) : Rhino.UI.Localization.LocalizeString("Extract edges by:", 436);

      m_greater_than_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(3, 0),
        Rows = { new TableRow(greater_then_angle_edit, greater_then_angle_button) }
      };
      m_less_than_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(3, 0),
        Rows = { new TableRow(less_then_angle_edit, less_then_angle_button) }
      };

      m_increment_table = new TableLayout
      {
        Rows = { new TableRow(increment_edit, new TableLayout { Rows = { new TableRow(new Label{Text=" "}) } })}
      };

      // Join results only applies when curves are extracted, so in select-only mode no checkbox is
      // created and this row stays null.
      TableRow jointableRow = null;
      if (!bSelectOnly)
      {
        var join_results_checkbox = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Join results", 433) };
        join_results_checkbox.CheckedBinding.BindDataContext((ExtractMeshEdgesViewModel m) => m.JoinResults, DualBindingMode.TwoWay);
        jointableRow = new TableRow { Cells = { join_results_checkbox, null } };
      }
      var table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow{Cells = { new Label {Text = strDialogtitle, VerticalAlignment = VerticalAlignment.Top, TextAlignment = TextAlignment.Right }, extract_by}},
          new TableRow{Cells = { new Label {Text = Rhino.UI.Localization.LocalizeString("Greater than:", 430), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center}, m_greater_than_table }},
          new TableRow{Cells = { new Label { Text = Rhino.UI.Localization.LocalizeString("Less than:", 431), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center}, m_less_than_table }},
          new TableRow{Cells = { new Label { Text = Rhino.UI.Localization.LocalizeString("Increment:", 432), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center}, m_increment_table }},
          jointableRow
        }
      };

      Content = table;
    }

    /// <summary>
    /// Enables the greater-than, less-than and increment rows only when ExtractBy is nonzero
    /// (break-angle mode); without a view model as DataContext it changes nothing.
    /// </summary>
    public void ExtractByChanged()
    {
      var m = DataContext as ExtractMeshEdgesViewModel;
      if (null != m)
      {
        m_greater_than_table.Enabled = m.ExtractBy != 0;
        m_less_than_table.Enabled = m.ExtractBy != 0;
        m_increment_table.Enabled = m.ExtractBy != 0;
      }
    }

    /// <summary>
    /// The null-conditional call turns a click with no view model attached into a no-op.
    /// </summary>
    void AngleBetweenFaceNormalsForEdge(bool bGreaterThan)
    {
      var model = this.DataContext as ExtractMeshEdgesViewModel;
      model?.GetAngleBetweenFaceNormalsForEdge(bGreaterThan);
    }
  }
}
