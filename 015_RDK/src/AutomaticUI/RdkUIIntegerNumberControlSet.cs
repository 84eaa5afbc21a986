/*
 * Edits an integer parameter through a numeric up/down field, optionally beside an
 * extra-requirements control. The constructor applies the row's limits and a step of 1 with no
 * decimals, switching to a 0.01 step with two decimals when the row has texturing. It then picks a
 * layout by whether a title and an extra control exist. DisplayData loads Int values while the
 * change handler is detached. OnValueChanged casts the field back to int and writes it to the row.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;

using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Utilities;
using System.Drawing.Drawing2D;
using Rhino.Runtime;
using Rhino.Render;

namespace RDK.AutomaticUI
{
  class RdkUIIntegerNumberControlSet : RdkUIControlSet
  {
    readonly NumericUpDownWithUnitParsing m_ud;
    readonly Title m_label;
    /// <summary>
    /// Records whether OnValueChanged is attached, so RegisterControl and UnRegisterControl stay
    /// paired.
    /// </summary>
    bool m_control_hook = false;

    public RdkUIIntegerNumberControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) : base(row, section)
    {
      m_ud = new NumericUpDownWithUnitParsing(true) { TextAlignment = TextAlignment.Left, AlternateText = Rhino.UI.Localization.LocalizeString("varies", 1603), Width = ControlWidth(m_colorbutton_stepper_width) };
      m_label = new Title(m_EnableDisableCheckBox);

      if (m_row.DisplayName() != null)
      {
        m_label.Text = m_row.DisplayName();
      }
      else
      {
        m_label.Text = "";
      }

      m_ud.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.IdleNoFocus;

      // A null bound leaves that side of the field's range unchanged.
      Variant max = m_row.Max();
      Variant min = m_row.Min();
      if (!max.IsNull)
        m_ud.MaxValue = max.ToDouble();
      if (!min.IsNull)
        m_ud.MinValue = min.ToDouble();

      m_ud.Increment = 1.0;
      m_ud.DecimalPlaces = 0;

      // With texturing, the field steps by 0.01 and shows two decimals, but OnValueChanged still
      // truncates to int when it writes.
      if (HasTexturing())
      {
        m_ud.Increment = 0.01;
        m_ud.DecimalPlaces = 2;
      }

      RegisterControl();

      var extra_reqs_control = ExtraReqsControl();

      // The first layout needs both a title and an extra control; a title alone uses the label
      // row, and an empty title leaves only the field.
      if (extra_reqs_control != null && m_label.Text.Length > 0)
      {
        if (m_label.Text.Length > 0) {
          // The label and the textured field stay at their natural width on the left, and the
          // extra-requirements table fills the remaining width.
          var layout_content_label = new TableLayout() {
            Spacing = StandardSpacing(),
            Rows =
            {
              null, // Preceding spacing row
              new TableRow(new TableCell(InLabelColumn(m_label), false), new TableCell(TexturedRowControl(m_ud), false)),
              null // Trailing spacing row
            }
          };

          var layout_content_trailing = new TableLayout
          {
            Spacing = StandardSpacing(),
            Rows =
            {
              null, // Preceding spacing row
              new TableRow(new TableCell(extra_reqs_control)),
              null // Trailing spacing row
            }
          };

          var layout_content_row = new TableLayout
          {
            Rows =
            {
              new TableRow(new TableCell(layout_content_label, false), new TableCell(layout_content_trailing, true)),
              null // Trailing spacing row
            }
          };

          this.Content = layout_content_row;
        }
      }
      else if (extra_reqs_control == null && m_label.Text.Length > 0) // extra spacing if label present
      {
        var layout_content = new TableLayout
        {
          Spacing = LabelControlSpacing(),
          Rows =
        {
          null, // Preceding spacing row
          LabelControlRow(InLabelColumn(m_label), m_ud),
          null // Trailing spacing row
        }
        };
        this.Content = layout_content;
      }
      else
      { // no other stuff on row
        this.Content = m_ud;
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
      // Detaching first stops the Value assignment below from firing OnValueChanged and writing
      // the same value back.
      UnRegisterControl();

      base.DisplayData();

      Variant val = m_row.Value();
      if (val.Varies)
      {
        m_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_ud.IsAlternateTextVisible = false;
        // Only Int-typed values are loaded; any other type leaves the field showing its previous
        // number.
        if (val.Type == Variant.Types.Int)
        {
          m_ud.Value = val.ToInt32();
        }
      }

      RegisterControl();

    }

    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);
      m_ud.Enabled = bEnabled;
    }

    void RegisterControl()
    {
      if (m_control_hook == false)
      {
        m_ud.ValueChanged += OnValueChanged;
        m_control_hook = true;
      }
    }
    void UnRegisterControl()
    {
      if (m_control_hook == true)
      {
        m_ud.ValueChanged -= OnValueChanged;
        m_control_hook = false;
      }
    }
    /// <summary>
    /// Every change is written without comparing it to the stored value, and the int cast truncates
    /// toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
    /// </summary>
    void OnValueChanged(object sender, EventArgs e)
    {
      m_row.SetValue(new Variant((int)m_ud.Value));
      m_row.RowChanged("");
    }
  }
}
