/*
 * Edits a colour parameter through a ColorButton. The constructor connects the button to the
 * section, child slot and parameter with SetController, then picks one of three layouts: label
 * with an extra-requirements control, label alone, or the bare button. DisplayData pushes the
 * row's colour into the button while its PropertyChanged handler is detached. OnValueChanged turns
 * the button's colour back into a row value and raises RowChanged. HookListeners and
 * UnHookListeners also forward to the button's own listeners.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Utilities;
using Rhino.Render;

namespace RDK.AutomaticUI
{
  class RdkUIColorControlSet : RdkUIControlSet
  {
    readonly ColorButton m_color;
    readonly Title m_label;
    /// <summary>
    /// Records whether OnValueChanged is attached, so subscribe and unsubscribe calls stay paired.
    /// </summary>
    bool m_control_hook = false;

    public RdkUIColorControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) : base(row, section)
    {
        m_color = new ColorButton { Width = ControlWidth(m_colorbutton_stepper_width) };

      // The check for "texturing" ignores case because of ToLower; a match connects the controller
      // with a false flag and skips the second SetController call below.
      bool do_texturing = false;
      if (m_row.ExtraReqs() != null)
        if (m_row.ExtraReqs().ToLower().Contains("texturing"))
        {
          m_color.SetController(m_section, m_row.ChildSlotName(), m_row.ParamName(), false);
          do_texturing = true;
        }
      // Otherwise, a row with a parameter name is connected with a true flag, and a row with
      // neither gets no controller.
      if (m_row.ParamName() != null)
        if (!do_texturing)
          m_color.SetController(m_section, m_row.ChildSlotName(), m_row.ParamName(), true);

      m_label = new Title(m_EnableDisableCheckBox);

      if (m_row.DisplayName() != null) { 
        m_label.Text = m_row.DisplayName(); 
      }
      else {
        m_label.Text = "";
      }

      RegisterControl();
      var extra_reqs_control = ExtraReqsControl();

      // The first branch needs both an extra-requirements control and a title; with a title but no
      // extra control the second branch is used, and an empty title leaves only the button.
      if (extra_reqs_control != null && m_label.Text.Length > 0)
      {
        if (m_label.Text.Length > 0) {

          // The label and the textured button sit in a non-stretching left table, and the
          // extra-requirements table takes the remaining width.
          var layout_content_label = new TableLayout
          {
            Spacing = StandardSpacing(),
            Rows =
            {
              null, // Preceding spacing row
              new TableRow(new TableCell(InLabelColumn(m_label), false), new TableCell(TexturedRowControl(m_color), false)),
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
      else  if (extra_reqs_control == null && m_label.Text.Length > 0) {
        var layout_content = new TableLayout
        {
          Spacing = LabelControlSpacing(),
          Rows =
        {
          null, // Preceding spacing row
          LabelControlRow(InLabelColumn(m_label), m_color),
          null // Trailing spacing row
        }
        };
        this.Content = layout_content;
      }
      else {
        this.Content = m_color;
      }

    }

    /// <summary>
    /// The button's listeners are hooked and unhooked together with the base listeners, so both
    /// follow the same lifetime.
    /// </summary>
    public override void HookListeners() {
      base.HookListeners();
      m_color.HookListeners();
    }

    public override void UnHookListeners() {
      base.UnHookListeners();
      m_color.UnHookListeners();
    }

    public override void DisplayData() {
      // Detaching first stops the Color assignment below from raising "ColorChanged" and writing
      // the colour back to the row.
      UnRegisterControl();

      base.DisplayData();

      Variant val = m_row.Value();
      if (val.Varies)
      {
        // A colour that varies across the edited items clears the button's colour to null.
        m_color.Color = null;
      }
      else
      {
        System.Drawing.Color col = val.ToSystemColor();
        m_color.Color = RdkUtilities.ConvertToEtoColor(col, false);
      }

      RegisterControl();
    }

    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);
      m_color.Enabled = bEnabled;
    }

    void RegisterControl()
    {
      if (m_control_hook == false)
      {
        m_color.PropertyChanged += OnValueChanged;
        m_control_hook = true;
      }
    }
    void UnRegisterControl()
    {
      if (m_control_hook == true)
      {
        m_color.PropertyChanged -= OnValueChanged;
        m_control_hook = false;
      }
    }
    void OnValueChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only notifications named "ColorChanged" are handled; other property names are ignored.
      if (e.PropertyName.Equals("ColorChanged"))
      {
        Variant value = m_row.Value();
        ColorButton cb = sender as ColorButton;

        System.Drawing.Color cmp_col = value.ToSystemColor();
        System.Drawing.Color? current_color = RdkUtilities.ConvertToSystemColor(cb.Color);

        // A non-null colour is written only when it differs from the stored one, but a null colour
        // is written and reported every time.
        if (current_color != null)
        {
          if (!current_color.Value.Equals(cmp_col))
          {
            m_row.SetValue(new Variant(current_color));
            m_row.RowChanged("");
          }
        }
        else
        { // so in the even that it's null then just set it anyway
          m_row.SetValue(new Variant(current_color));
          m_row.RowChanged("");
        }
      }
    }
  }
}
