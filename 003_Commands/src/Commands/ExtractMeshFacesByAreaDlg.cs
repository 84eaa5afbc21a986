/*
 * Eto panel holding the area-range controls for the by-area mesh face commands. Its two numeric
 * steppers bind to the view model set as its DataContext. Pick buttons call the view model's
 * interactive face pick through PushPickButton, and an order-of-magnitude control sets the step of
 * both steppers. The border and copy checkboxes appear only in extract-style modes and write their
 * combined choice back to the view model's Mode.
 */
using System.Linq;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Display;
using Rhino.Collections;
using Rhino.UI.Controls;

namespace Commands.Commands
{
  class ExtractMeshFacesByAreaDlg : Panel
  {
    /// <summary>
    /// Created in every mode, but placed on screen only when the options layout is built.
    /// </summary>
    private readonly CheckBox m_border_only_check;
    private readonly CheckBox m_make_copy_box;

    /// <summary>
    /// Border wins over copy. Checking Border disables and clears the copy box; otherwise a checked
    /// copy box gives CopyFaces and an unchecked one gives Extract. Nothing happens until a view
    /// model is the DataContext.
    /// </summary>
    void ModeChanged()
    {
      var view_model = DataContext as ExtractMeshFacesByAreaViewModel;

      if (view_model != null)
      {
        if (m_border_only_check.Checked == true)
        {
          view_model.Mode = CommandMode.Border;
          m_make_copy_box.Enabled = false;
          m_make_copy_box.Checked = false;
        }
        else
        {
          m_make_copy_box.Enabled = true;
          view_model.Mode = m_make_copy_box.Checked == true ? CommandMode.CopyFaces : CommandMode.Extract;
        }
      }
    }

    /// <summary>
    /// Type 0 sets the lower bound from a picked face. Typed numbers are not accepted because the
    /// first argument is false.
    /// </summary>
    public void SelectGreaterFace()
    {
      var view_model = DataContext as ExtractMeshFacesByAreaViewModel;
      if (view_model != null)
        view_model.GetFaceArea(false, 0);
    }

    /// <summary>
    /// Type 1 sets the upper bound from the picked face's area.
    /// </summary>
    public void SelectLessFace()
    {
      var view_model = DataContext as ExtractMeshFacesByAreaViewModel;
      if (view_model != null)
        view_model.GetFaceArea(false, 1);
    }
    
    /// <summary>
    /// Type 2 sets both bounds to the picked face's area plus and minus ten percent.
    /// </summary>
    public void SelectFaceRange()
    {
      var viewModel = DataContext as ExtractMeshFacesByAreaViewModel;
      if (viewModel != null)
        viewModel.GetFaceArea(false, 2);
    }

    /// <summary>
    /// startingIncrement seeds the increment control; the view model derives it from the midpoint
    /// of the starting range.
    /// </summary>
    public ExtractMeshFacesByAreaDlg(CommandMode mode, double startingIncrement)
    {
      var increment_edit = new NumericUpDownByOrderOfMagnitude();
      increment_edit.SetBaseValue(startingIncrement);

      var greater_than_label = new Label { Text = Localization.LocalizeString("Select faces larger than:", 301), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
      var greater_than_button = new Button { Text = Localization.LocalizeString("Select smallest face", 302) };
      // The pick runs through PushPickButton rather than directly in the click handler, so the
      // user can click a face in a viewport.
      greater_than_button.Click += (sender, e) => this.PushPickButton((s, e2) => SelectGreaterFace());

      var greater_than_face_area_edit = new Eto.Forms.NumericStepper();
      greater_than_face_area_edit.ValueBinding.BindDataContext<ExtractMeshFacesByAreaViewModel>(m => m.GreaterThanFaceArea);
      greater_than_face_area_edit.DecimalPlaces = 6;
      // Stops negative areas from being entered, matching the non-negative areas the face measure
      // produces.
      greater_than_face_area_edit.MinValue = 0.0;
      greater_than_face_area_edit.Increment = increment_edit.Value;
      // Keeps this stepper's step in step with the shared increment whenever the user changes it.
      increment_edit.ValueChanged += (sender, args) =>
      {
        greater_than_face_area_edit.Increment = increment_edit.Value;
      };

      var less_than_label = new Label { Text = Localization.LocalizeString("Select faces smaller than:", 303), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
      var less_than_button = new Button { Text = Localization.LocalizeString("Select largest face", 304) };
      less_than_button.Click += (sender, e) => this.PushPickButton((s, e2) => SelectLessFace());

      var less_than_face_area_edit = new Eto.Forms.NumericStepper();
      // Bound to the upper bound, so typing here refilters faces through the view model's property
      // change handler.
      less_than_face_area_edit.ValueBinding.BindDataContext<ExtractMeshFacesByAreaViewModel>(m => m.LessThanFaceArea);
      less_than_face_area_edit.DecimalPlaces = 6;
      less_than_face_area_edit.MinValue = 0.0;
      less_than_face_area_edit.Increment = increment_edit.Value;
      increment_edit.ValueChanged += (sender, args) =>
      {
        less_than_face_area_edit.Increment = increment_edit.Value;
      };

      var increment_label = new Label { Text = Localization.LocalizeString("Increment:", 305), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
      var from_face_button = new Button { Text = Localization.LocalizeString("Set range from face", 306) };
      from_face_button.Click += (sender, e) => this.PushPickButton((s, e2) => SelectFaceRange());

      var controls = new TableLayout
      {
        Spacing = new Size(7, 5), Padding = new Padding(0, 0, 0, 5),
        Rows = 
        {
          new TableRow(new TableCell(greater_than_label, false), new TableCell(greater_than_face_area_edit, false), greater_than_button),
          new TableRow(new TableCell(less_than_label, false), new TableCell(less_than_face_area_edit, false), less_than_button),
          new TableRow(new TableCell(increment_label, false), new TableCell(increment_edit, false), from_face_button)
        }
      };

      // Stays null for collapse and select modes, leaving only the range rows in the content.
      TableLayout options = null;

      m_border_only_check = new CheckBox();
      m_make_copy_box = new CheckBox();

      // The checkboxes apply only to the extract-style modes that they can switch between.
      if (mode == CommandMode.Extract || mode == CommandMode.Border || mode == CommandMode.CopyFaces)
      {
        m_border_only_check.Text = Localization.LocalizeString("Border only", 675);
        m_border_only_check.Checked = (CommandMode.Border == mode);
        m_border_only_check.CheckedChanged += (sender, e) => ModeChanged();

        m_make_copy_box.Text = Localization.LocalizeString("Extract a copy", 676);
        m_make_copy_box.Checked = (CommandMode.CopyFaces == mode);
        m_make_copy_box.CheckedChanged += (sender, e) => ModeChanged();

        // Repeats ModeChanged's rule for the initial display, since that handler only runs on
        // later changes.
        if (CommandMode.Border == mode)
          m_make_copy_box.Enabled = false;

        options = new TableLayout
        {
          Spacing = new Size(10, -1), Padding = new Padding(0, 0, 0, 5),
          Rows =
          {
            new TableRow(new TableCell(m_border_only_check, false), null),
            new TableRow(new TableCell(m_make_copy_box, false), null)
          }
        };
      }

      // A null options row leaves the table with only the range controls.
      Content = new TableLayout { Padding = new Padding(10), Rows = { controls, options } };
    }
  }
}
