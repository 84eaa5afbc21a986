/*
 * Edits a two-component value of a row through two numeric up/down fields, one for X and one for
 * Y. The constructor builds both fields, gives them the row's limits and any fixed decimal places,
 * and lays them out with or without a title column. DisplayData copies the row's value into the
 * fields while their change handlers are detached, so loading a value does not write it straight
 * back. Each handler reads the row's stored vector, replaces one component, writes the vector back
 * and raises RowChanged. m_control_hook keeps the attach and detach calls paired.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;

using Rhino.UI.Controls;
using Rhino.Render;

namespace RDK.AutomaticUI
{
  class RdkUI2dPointControlSet : RdkUIControlSet
 {
    readonly NumericUpDownWithUnitParsing m_ud_x;
    readonly NumericUpDownWithUnitParsing m_ud_y;
    readonly Title m_label;
    /// <summary>
    /// Records whether the ValueChanged handlers are attached, so RegisterControl adds them at most
    /// once and UnRegisterControl removes them only after they were added.
    /// </summary>
    bool m_control_hook = false;

    public RdkUI2dPointControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) : base(row, section)
    {
      m_ud_x = new NumericUpDownWithUnitParsing(true) { TextAlignment = TextAlignment.Left, AlternateText = Rhino.UI.Localization.LocalizeString("varies", 1540) };
      m_ud_y = new NumericUpDownWithUnitParsing(true) { TextAlignment = TextAlignment.Left, AlternateText = Rhino.UI.Localization.LocalizeString("varies", 1541) }; 

      m_label = new Title(m_EnableDisableCheckBox);

      // Both fields take the same width so the X and Y rows line up.
      int col = ControlWidth(m_colorbutton_stepper_width);
      m_ud_x.Width = col;
      m_ud_y.Width = col;

      if (m_row.DisplayName() != null) { 
        m_label.Text = m_row.DisplayName(); 
      }
      else {
        m_label.Text = ""; 
      }

      m_ud_x.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.IdleNoFocus;
      m_ud_y.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.IdleNoFocus;

      // The row's limits apply to both components alike; a null bound leaves that field's own
      // limit unchanged.
      Variant max = m_row.Max();
      Variant min = m_row.Min();
      if (!max.IsNull)
      {
        m_ud_x.MaxValue = max.ToDouble();
        m_ud_y.MaxValue = max.ToDouble();
      }
      if (!min.IsNull)
      {
        m_ud_x.MinValue = min.ToDouble();
        m_ud_y.MinValue = min.ToDouble();
      }

      // Fixed decimal places come from a per-parameter context value, which is ignored when it is
      // absent or varies.
      Variant decs = GetContextValue(m_row.ParamName(), "fixed-decimal-places-amount");
      if (!decs.IsNull)
        if (!decs.Varies)
        {
          m_ud_x.DecimalPlaces = decs.ToInt32();
          m_ud_y.DecimalPlaces = decs.ToInt32();
        }

      // Handlers are attached here so user edits reach the row from the start; DisplayData
      // detaches them only while it loads values.
      RegisterControl();

      // Without a fixed control width, the up/down cells stretch to fill the row.
      bool do_expand = !HasFixedControlWidth();

      var rows = new TableLayout
      {
        Rows =
        {
            new TableRow(new TableCell("X: ", false), new TableCell(m_ud_x, do_expand)),
            new TableRow(new TableCell("Y: ", false), new TableCell(m_ud_y, do_expand)),
            null // end of column items
        }
      };

      // Only a non-empty title gets a label column; otherwise the X/Y table alone becomes the
      // content.
      if (m_label.Text.Length > 0)
      {
        var title_control = new TableLayout
        {
          Padding = new Padding(0, 3, 0, 0), // In order to have a closer start of the columns if possible (works if there are not multi-line titles)
          Rows =
          {
            new TableRow(m_label),
            null // end of column items  
          }
        };

        // The label column gets a callback rather than a number, so the title's preferred width is
        // read when the column is measured.
        var layout_content = new TableLayout
        {
          Spacing = LabelControlSpacing(),
          Rows =
          {
            LabelControlRow(InLabelColumn(title_control, () => m_label.PreferredWidth()), rows),
            null // end of labelled rows                                                                               
          }
        };
        this.Content = layout_content;
      }
      else
      {
        this.Content = rows;
      }

    }

    public override void HookListeners()
    {
      base.HookListeners();
    }

    public override void UnHookListeners()
    {
      base.UnHookListeners();
    }

    public override void DisplayData()
    {
      // Detaching first stops the Value assignments below from firing OnValueXChanged or
      // OnValueYChanged and writing the same value back to the row.
      UnRegisterControl();

      base.DisplayData();

      Variant val = m_row.Value();
      // When the value differs among the edited items, both fields show the localized "varies"
      // text instead of a number.
      if (val.Varies)
      {
        m_ud_x.IsAlternateTextVisible = true;
        m_ud_y.IsAlternateTextVisible = true;
      }
      else
      {
        Variant data = m_row.Value();
        m_ud_x.IsAlternateTextVisible = false;
        m_ud_y.IsAlternateTextVisible = false;

        if (!data.IsNull)
        {
          // The stored value is read as a 3D vector and only X and Y are shown, so (0.5, 2, 0)
          // displays X 0.5 and Y 2.
          Rhino.Geometry.Vector3d vec = data.ToVector3d();
          m_ud_x.Value = vec.X; 
          m_ud_y.Value = vec.Y; 
        }
      }

      RegisterControl();

    }

    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);
      m_ud_x.Enabled = bEnabled;
      m_ud_y.Enabled = bEnabled;
    }

    void RegisterControl()
    {
      if (m_control_hook == false)
      {
        m_ud_x.ValueChanged += OnValueXChanged;
        m_ud_y.ValueChanged += OnValueYChanged;
        m_control_hook = true;
      }
    }
    void UnRegisterControl()
    {
      if (m_control_hook == true)
      {
        m_ud_x.ValueChanged -= OnValueXChanged;
        m_ud_y.ValueChanged -= OnValueYChanged;
        m_control_hook = false;
      }
    }
    /// <summary>
    /// Only X is replaced, so Y and Z keep their stored values; for example, stored (1, 2, 0) with
    /// the X field set to 3 writes (3, 2, 0).
    /// </summary>
    void OnValueXChanged(object sender, EventArgs e)
    {
      Variant value = m_row.Value();
      Rhino.Geometry.Vector3d vec = value.ToVector3d();

      // An unchanged X skips the write, so no RowChanged is raised for a value the row already
      // holds.
      if (!vec.X.Equals(m_ud_x.Value))
      {
        vec.X = m_ud_x.Value;
        m_row.SetValue(new Variant(vec));
        m_row.RowChanged("");
      }
    }
    void OnValueYChanged(object sender, EventArgs e)
    {
      Variant value = m_row.Value();
      Rhino.Geometry.Vector3d vec = value.ToVector3d();

      if (!vec.Y.Equals(m_ud_y.Value))
      {
        vec.Y = m_ud_y.Value;
        m_row.SetValue(new Variant(vec));
        m_row.RowChanged("");
      }
    }
  }
}
