/*
 * Provides the add tile for the thumbnail list. AddButtonNew only paints: a caller sets Rect, and
 * optionally Color, then calls DrawControl with a graphics context to draw a boxed plus sign.
 * AddButtonItem is a panel that nests an AddButtonLayout inside a table and a bordered panel. It
 * highlights the border background while the pointer is over it and relays the inner layout's
 * click as its own AddButtonItemClicked event. Colours follow Rhino's utility colours on Windows
 * and system colours elsewhere.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RDK.Controls.Thumbnaillist
{
    /// <summary>
    /// Holds no Eto control of its own; it only paints into a Graphics it is handed, so the owner
    /// decides when it is redrawn.
    /// </summary>
    internal class AddButtonNew
    {
        Eto.Drawing.Color m_color;
        /// <summary>
        /// Bounds shared by the outline and the plus sign; until Rect is set this is a zero-size
        /// rectangle and every line collapses to a point at the origin.
        /// </summary>
        Eto.Drawing.Rectangle m_rect;

        public Rectangle Rect { get{return m_rect;} set { m_rect = value; } }
        /// <summary>
        /// Write-only, and setting it requests no repaint, so a new colour shows on the next
        /// DrawControl call.
        /// </summary>
        public Eto.Drawing.Color Color { set { this.m_color = value; } }
        public AddButtonNew()
        {
            // Windows takes the colour from RdkUtilities; other platforms use the system control
            // text colour.
            this.m_color = Rhino.Runtime.HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : SystemColors.ControlText;
        }

        public void DrawControl(Eto.Drawing.Graphics g)
        {

            // First pass: four 1-pixel edges trace the outline of the rectangle.
            Eto.Drawing.Pen pen = new Eto.Drawing.Pen(m_color, 1);
            
            g.DrawLine(pen, m_rect.Left, m_rect.Top, m_rect.Right, m_rect.Top);
            g.DrawLine(pen, m_rect.Left, m_rect.Bottom, m_rect.Right, m_rect.Bottom);
            g.DrawLine(pen, m_rect.Left, m_rect.Top, m_rect.Left, m_rect.Bottom);
            g.DrawLine(pen, m_rect.Right, m_rect.Top, m_rect.Right, m_rect.Bottom);

            // Second pass with a 2-pixel pen draws the plus sign, each arm spanning the middle
            // half of the box. For a 40x40 Rect at the origin the vertical arm runs from (20,10)
            // to (20,30) and the horizontal arm from (10,20) to (30,20); integer division rounds
            // odd sizes down.
            pen = new Eto.Drawing.Pen(this.m_color, 2);
            g.DrawLine(pen, m_rect.Left + (m_rect.Width / 2), m_rect.Top + (m_rect.Height / 4), m_rect.Left + (m_rect.Width / 2), m_rect.Bottom - (m_rect.Height / 4));
            g.DrawLine(pen, m_rect.Left + (m_rect.Width / 4), m_rect.Top + (m_rect.Height / 2), m_rect.Right - (m_rect.Width / 4), m_rect.Top + (m_rect.Height / 2));
        }
    }

    internal class AddButtonItem : Panel
    {
        public event PropertyChangedEventHandler AddButtonItemClicked;

        AddButtonLayout m_add_button;
        TableLayout m_add_button_table;
        PanelWithBorder m_border;

        /// <summary>
        /// height fixes the tile height; the width is not set here.
        /// </summary>
        public AddButtonItem(int height)
        {
            this.Height = height;
            Padding = new Eto.Drawing.Padding(2, 2, 1, 1);
            m_add_button = new AddButtonLayout();
            // This subscription is the only path by which a click on the inner layout reaches
            // AddButtonItemClicked.
            m_add_button.AddButtonClicked += AddButtonClicked;

            m_add_button_table = new TableLayout();

            // Windows puts the button in one row beside an empty cell, while macOS pads the table
            // and places the button between two empty rows. On any other platform no row is added
            // and the table stays empty.
            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
                m_add_button_table.Rows.Add(new TableRow(m_add_button, null));
            }

            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                m_add_button_table.Padding = 2;
                m_add_button_table.Rows.Add(null);
                m_add_button_table.Rows.Add(new TableRow(m_add_button));
                m_add_button_table.Rows.Add(null);
            }

            m_border = new PanelWithBorder();
            m_border.BorderThickness = 1;
            // Border and background colours use the same platform choice as AddButtonNew.
            // OnMouseLeave restores the same background value, so the two must stay in step.
            m_border.BorderColor = Rhino.Runtime.HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : SystemColors.ControlText;
            m_border.BackgroundColor = Rhino.Runtime.HostUtils.RunningOnWindows ? RdkUtilities.EditBackgroundColor() : SystemColors.ControlBackground;
            m_border.Content = m_add_button_table;

            Content = m_border;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Hover highlight; OnMouseLeave undoes it.
            m_border.BackgroundColor = Colors.AliceBlue;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_border.BackgroundColor = Rhino.Runtime.HostUtils.RunningOnWindows ? RdkUtilities.EditBackgroundColor() : SystemColors.ControlBackground;
        }

        private void AddButtonClicked(object sender, PropertyChangedEventArgs e)
        {
            // The name is passed explicitly, so PropertyName is always OnAddButtonClicked rather
            // than the caller name the attribute would otherwise supply.
            OnAddButtonClicked("OnAddButtonClicked"); 
        }

        #region Event Stuff
        void OnAddButtonClicked([CallerMemberName] string memberName = null)
        {
            // With no subscribers nothing is raised.
            if (AddButtonItemClicked != null)
                AddButtonItemClicked(this, new PropertyChangedEventArgs(memberName));
        }
        #endregion
    }
}
