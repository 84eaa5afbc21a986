/*
 * Draws a small square plus-sign button and places it in a one-cell table layout that re-raises
 * the button's click as its own event. AddButton tracks whether the pointer is over it, switches
 * its stroke color on enter and leave, and repaints. On mouse up while the pointer is inside, it
 * raises AddButtonClicked. AddButtonLayout subscribes to that event in its constructor and
 * forwards it with a PropertyChangedEventArgs named "OnAddButtonClicked".
 */
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.CompilerServices;

namespace RDK.Controls.Thumbnaillist
{
    class AddButtonLayout : TableLayout
    {
        /// <summary>
        /// Static and writable. The AddButton constructor reads it once, so a change only affects
        /// buttons created afterwards.
        /// </summary>
        public static int AddButtonSize = 20;

        AddButton m_button;

        public event System.ComponentModel.PropertyChangedEventHandler AddButtonClicked;

        public AddButtonLayout()
        {
            m_button = new AddButton();

            // The null cell after the button and the null row below are empty cells that take up
            // the spare width and height, which keeps the button at the top-left corner.
            Rows.Add(new TableRow(m_button, null));
            Rows.Add(null);

            m_button.AddButtonClicked += ButtonClicked;
        }

        void ButtonClicked(object sender, SegmentedItemClickEventArgs e)
        {
            OnAddButtonClicked("OnAddButtonClicked");
        }

        void ButtonClicked(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnAddButtonClicked("OnAddButtonClicked");
        }

        /// <summary>
        /// Every caller passes the literal explicitly, so the property name in the event args is
        /// always "OnAddButtonClicked" rather than the caller's name.
        /// </summary>
        void OnAddButtonClicked([CallerMemberName] string memberName = null)
        {
            if (AddButtonClicked != null)
                AddButtonClicked(this, new System.ComponentModel.PropertyChangedEventArgs(memberName));
        }
    }

    class AddButton : Drawable
    {
        public event System.ComponentModel.PropertyChangedEventHandler AddButtonClicked;

        Color m_color;
        bool m_mouse_on_top;

        public AddButton()
        {
            m_color = SystemColors.ControlText;

            Height = AddButtonLayout.AddButtonSize;
            Width = Height;

            // The 4 pixels are added after squaring the control: with AddButtonSize 20 the control
            // is 24 by 24.
            Height = Height + 4;
            Width = Width + 4;
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Skips the repaint when the value does not change.
                if (base.Enabled == value)
                    return;

                base.Enabled = value;

                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A click counts only if the button is released while the pointer is still inside, as
            // tracked by the enter and leave handlers. Pressing, dragging out and releasing raises
            // nothing.
            if (m_mouse_on_top)
                OnAddButtonClicked("OnAddButtonClicked");
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            m_mouse_on_top = false;
            m_color = SystemColors.ControlText;
            Invalidate();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            m_mouse_on_top = true;
            m_color = Eto.Drawing.Colors.LightBlue;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawLine(e.Graphics);
        }

        /// <summary>
        /// Draws a 1-pixel frame inset by one pixel and a 2-pixel plus whose arms span the middle
        /// half. For a 24 by 24 client area the frame edges are at 1 and 23, the vertical arm runs
        /// from (12,6) to (12,18) and the horizontal arm from (6,12) to (18,12).
        /// </summary>
        internal void DrawLine(Graphics g)
        {
            Pen p = new Pen(m_color, 1);
            RectangleF rect = new RectangleF(ClientSize);

            g.DrawLine(p, 1, 1, rect.Width, 1);
            g.DrawLine(p, 1, rect.Height - 1, rect.Width, rect.Height - 1);
            g.DrawLine(p, 1, 1, 1, rect.Height);
            g.DrawLine(p, rect.Width - 1, 1, rect.Width - 1, rect.Height);

            p = new Pen(m_color, 2);
            g.DrawLine(p, rect.Width / 2, rect.Height / 4, rect.Width / 2, rect.Height - rect.Height / 4);
            g.DrawLine(p, rect.Width / 4, rect.Height / 2, rect.Width - rect.Width / 4, rect.Height / 2);
        }

        void OnAddButtonClicked([CallerMemberName] string memberName = null)
        {
            if (AddButtonClicked != null)
                AddButtonClicked(this, new System.ComponentModel.PropertyChangedEventArgs(memberName));
        }
    }
}
