/*
 * Lays out a check box followed by a divider on one row, acting as a labeled section separator.
 * Text and Color pass through to the inner check box and divider, and CheckBox exposes the box so
 * callers can handle it.
 */
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI.Controls;

namespace Commands.Commands.LayerStateManager
{
    class CheckBoxSeparator : Panel
    {
        private readonly Divider m_divider;

        public CheckBoxSeparator()
        {
            CheckBox = new CheckBox();
            m_divider = new Divider();
            // On macOS the divider is set to dark gray; other platforms keep its default color.
            if (HostUtils.RunningOnOSX)
            {
                m_divider.Color = Eto.Drawing.Colors.DarkGray;
            }
            // The divider's item expands to fill the width left after the check box.
            base.Content = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Bottom,
                Spacing = 2,
                Items =
                {
                    CheckBox,
                    new StackLayoutItem(m_divider, true)
                }
            };
        }

        public CheckBox CheckBox { get; }

        public string Text
        {
            get { return CheckBox.Text; }
            set { CheckBox.Text = value; }
        }

        public Eto.Drawing.Color Color
        {
            get { return m_divider.Color; }
            set { m_divider.Color = value; }
        }
    }
}
