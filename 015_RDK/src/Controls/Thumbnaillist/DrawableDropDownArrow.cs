/*
 * Supplies two drop-down arrow visuals. DropDownListArrowImage shows a fixed 18x18 icon loaded
 * from an embedded resource. DropDownListArrowDrawable paints a filled downward triangle whose
 * colour can be changed at run time; it starts at 15x12 and repaints when SetColor is called.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls.Thumbnaillist
{
    internal class DropDownListArrowImage : ImageView
    {
        public DropDownListArrowImage()
        {
            this.Size = new Size(18, 18);
            this.Image = Icon.FromResource("RDK.Resources.spinner_down_gray.ico");
        }
    }

    internal class DropDownListArrowDrawable : Drawable
    {
        int m_width = 15;
        int m_height = 12;
        Eto.Drawing.Color m_color = Eto.Drawing.Colors.Gray;

        public DropDownListArrowDrawable()
        {
            // The starting size matches the triangle's nominal 15x12 footprint.
            this.Size = new Size(m_width, m_height);
        }

        public void SetColor(Eto.Drawing.Color col)
        {
            this.m_color = col;
            // Invalidate queues a repaint, so the new colour appears without the owner asking for
            // one.
            this.Invalidate();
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

        void DrawControl(Graphics g)
        {
            RectangleF rect = new RectangleF(ClientSize);

            int width = (int)rect.Width;
            int height = (int)rect.Height;

            // Chooses between filling the client area and centring a fixed 15x12 triangle. At the
            // default 15x12 size, width 15 is greater than 12, so the else branch runs with zero
            // offsets and fills (0,0), (15,0), (7.5,12).
            if (height <= m_width && width <= m_height)
            {
                // This triangle spans the full client width, with its tip at the bottom centre.
                PointF pt1 = new PointF(0, 0);
                PointF pt2 = new PointF(width, 0);
                PointF pt3 = new PointF(width / 2f, height);
                PointF[] pts1 = new PointF[] { pt1, pt2, pt3 };
                g.FillPolygon(m_color, pts1);
            }

            else
            {
                // Spare room around the fixed triangle; half of it on each side centres the shape.
                // For a 31x20 client, middlex is 16 and middley is 8, giving corners (8,4), (23,4)
                // and (15.5,16).
                float middlex = width - m_width;
                float middley = height - m_height;

                PointF pt1 = new PointF((middlex / 2), (middley / 2));
                PointF pt2 = new PointF(m_width + (middlex / 2), (middley / 2));
                PointF pt3 = new PointF((m_width / 2f) + (middlex / 2), (m_height + (middley / 2)));

                PointF[] pts1 = new PointF[] { pt1, pt2, pt3 };
                g.FillPolygon(m_color, pts1);
            }
        }
    }
}
