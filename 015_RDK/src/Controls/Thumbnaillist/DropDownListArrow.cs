/*
 * Eto drawable that fills a downward-pointing triangle. It starts at 12 by 15. When its client
 * area is larger, a triangle of that size is centered in it. When the area is small, the triangle
 * is stretched across the whole area.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls.Thumbnaillist
{
    internal class DropDownListArrow : Drawable
    {
        /// <summary>
        /// Arrow size in pixels; these also set the control's initial Size.
        /// </summary>
        private int m_width = 12;
        private int m_height = 15;
        private Color m_color = SystemColors.ControlText;

        public DropDownListArrow()
        {
            Size = new Size(m_width, m_height);
        }

        /// <summary>
        /// The new color is used at the next paint, since no redraw is requested here.
        /// </summary>
        public void SetColor(Color col)
        {
            m_color = col;
        }

        Rectangle RectViewport()
        {
            return new Rectangle(ClientSize);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawControl(e.Graphics);
        }

        private void DrawControl(Graphics g)
        {
            var rect = new RectangleF(ClientSize);
            // Client sizes are truncated to whole pixels before the arrow is laid out.
            var vp_width = (float)((int)rect.Width);
            var vp_height = (float)((int)rect.Height);

            // Taken only when the width is at most 15 and the height at most 12; this branch fills
            // with the system text color, not m_color.
            if (vp_height <= m_width && vp_width <= m_height)
            {
                // arrow is larger than the given client area
                // we draw our arrow in the complete client area ...

                var p1 = new PointF(0f, 0f);
                var p2 = new PointF(vp_width, 0f);
                var p3 = new PointF(vp_width / 2f, vp_height);

                var arrow = new PointF[] {p1, p2, p3};
                g.FillPolygon(SystemColors.ControlText, arrow);
            }
            else
            {
                float free_width = (vp_width - m_width);
                float free_height = (vp_height - m_height);

                // Half the spare space offsets every point to center the arrow: a 20 by 25 area
                // gives free 8 and 10, so the points are (4,5), (16,5) and (10,20).
                var p1 = new PointF((free_width / 2f), (free_height / 2f));
                var p2 = new PointF((m_width + free_width / 2f), (free_height / 2f));
                var p3 = new PointF(((m_width / 2f + free_width / 2f)), (m_height + free_height / 2f));

                var arrow = new PointF[] {p1, p2, p3};
                g.FillPolygon(m_color, arrow);
            }
        }
    }
}
