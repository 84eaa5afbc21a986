/*
 * A check box that, on a mouse-up with any button other than the primary one, checks itself and
 * clears every sibling registered through SetSiblings, giving an exclusive choice.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;

namespace Commands.Commands.LayerStateManager
{
    class FancyCheckBox : CheckBox
    {
        private readonly List<CheckBox> m_controls = new List<CheckBox>();

        public void SetSiblings(params CheckBox[] controls)
        {
            if (controls == null)
            {
                throw new ArgumentNullException("controls");
            }

            // Siblings accumulate across calls, and duplicates are simply cleared twice.
            m_controls.AddRange(controls);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Buttons != MouseButtons.Primary)
            {
                Checked = true;
                foreach (var checkBox in m_controls)
                {
                    checkBox.Checked = false;
                }
            }
            // Primary clicks skip the block above and get only the normal toggle.
            base.OnMouseUp(e);
        }
    }
}
