/*
 * Tooltip that shows text for a control at a given position and hides it when the mouse leaves
 * that control. The dictionary records each control already seen, so the MouseLeave handler is
 * attached once per control, and later calls just update its text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Rhino.UI.Help;

internal class HelpEventHelper : ToolTip
{
    private readonly Dictionary<Control, string> m_ToolTipDictionary = new Dictionary<Control, string>();

    public HelpEventHelper(IContainer container)
      : base(container)
    {
    }

    public void ShowToolTip(Control control, string sToolTip, int x, int y)
    {
        // Empty text or a null control shows nothing.
        if (String.IsNullOrEmpty(sToolTip) || control == null) return;

        if (m_ToolTipDictionary.ContainsKey(control))
            m_ToolTipDictionary[control] = sToolTip;
        else
        {
            m_ToolTipDictionary.Add(control, sToolTip);
            control.MouseLeave += control_MouseLeave;
        }

        Show(sToolTip, control, new System.Drawing.Point(x, y));
    }

    private void control_MouseLeave(object sender, EventArgs e)
    {
        Control control = sender as Control;
        if (control != null)
            Hide(control);
    }
}
