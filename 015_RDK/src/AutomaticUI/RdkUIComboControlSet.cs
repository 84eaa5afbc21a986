/*
 * Shows an integer parameter as an index into a drop-down list. The list items come from the
 * "combo-box-contents" context value split on ';', so "Low;Medium;High" gives three items at
 * indexes 0 to 2. DisplayData selects the stored index with the change handler detached.
 * OnValueChanged writes the selected index back and raises RowChanged.
 */
using System;
using System.ComponentModel;
using Rhino.Render;
using Rhino.UI.Controls;
using Eto.Forms;
using Eto.Drawing;

using Rhino.Runtime;

namespace RDK.AutomaticUI
{
  class RdkUIComboControlSet : RdkUIControlSet
  {
    readonly ComboBox m_combo;
    readonly Title m_label;
    /// <summary>
    /// Records whether OnValueChanged is attached, so the attach and detach calls stay paired.
    /// </summary>
    bool m_control_hook = false;

    public RdkUIComboControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) : base(row, section)
    {
      m_combo = new ComboBox();

      // An absent or varying context value leaves the item string empty.
      Variant contents = GetContextValue(m_row.ParamName(), "combo-box-contents");
      string strContents = "";
      if (!contents.IsNull)
        if (!contents.Varies)
          strContents = contents.ToString((IFormatProvider)null);

      if (strContents != null)
      {
        string[] strArr = null;
        char[] splitchar = { ';' };
        // Split keeps empty parts, so "A;;B" adds three items with a blank middle one.
        strArr = strContents.Split(splitchar);
        foreach (string s in strArr)
          m_combo.Items.Add(s);
      }

      m_label = new Title(m_EnableDisableCheckBox);

      if (m_row.DisplayName() != null)
      {
        m_label.Text = m_row.DisplayName();
      }
      else
      {
        m_label.Text = "";
      }

      // The label column is added even when the title is empty, and the combo box stretches to
      // fill the rest of the row.
      var layout_content = new TableLayout
      {
        Spacing = StandardSpacing(),
        Rows =
        {
          null, // Preceding spacing row
          new TableRow(new TableCell(InLabelColumn(m_label), false), new TableCell(m_combo, true)),
          null  // Trailing spacing row
        }
      };

      this.Content = layout_content;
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
      // Detaching first stops the SelectedIndex assignment from raising SelectedIndexChanged and
      // writing the index back.
      UnRegisterControl();

      base.DisplayData();

      Variant val = m_row.Value();
      if (val.Varies)
      {
        // An index of -1 clears the selection when values vary; a value that is neither varying
        // nor Int leaves the selection unchanged.
        m_combo.SelectedIndex = -1;
      }
      else if (val.Type == Variant.Types.Int)
      {
        // The stored integer is used directly as the index, so 2 selects the third item.
        m_combo.SelectedIndex = val.ToInt32();
      }

      RegisterControl();

    }

    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);
      m_combo.Enabled = bEnabled;
    }

    void RegisterControl()
    {
      if (m_control_hook == false)
      {
        m_combo.SelectedIndexChanged += OnValueChanged;
        m_control_hook = true;
      }
    }
    void UnRegisterControl()
    {
      if (m_control_hook == true)
      {
        m_combo.SelectedIndexChanged -= OnValueChanged;
        m_control_hook = false;
      }
    }
    void OnValueChanged(object sender, EventArgs e)
    {
      Variant data = m_row.Value();
      // The index is written only for Int-typed values, but RowChanged is raised in either case.
      if (data.Type == Variant.Types.Int)
      {
        m_row.SetValue(new Variant(m_combo.SelectedIndex));
      }
      m_row.RowChanged("");
    }
  }
}
