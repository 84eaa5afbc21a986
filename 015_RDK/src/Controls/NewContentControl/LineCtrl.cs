/*
 * Eto drawable that paints a gray horizontal line across its full width at half its client height.
 * Toggling Enabled requests a repaint, but the gray color does not depend on it.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls.NewContentControl
{
    class LineCtrl : Drawable
    {
        public LineCtrl()
        {
        }

        public override bool Enabled
        {
            set
            {
                // The comparison keeps repeated assignments of the same value from invalidating
                // the control again.
                if (base.Enabled != value)
                {
                    base.Enabled = value;
                    // force the control to be redrawn
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawLine(e.Graphics);
        }

        internal void DrawLine(Graphics g)
        {
            Color color = Colors.Gray;

            var rect = new RectangleF(ClientSize);
            // With a 150 by 6 client area, the line runs from (0,3) to (150,3).
            g.DrawLine(color, 0f, rect.Height / 2f, rect.Width, rect.Height / 2f);
        }

    }
}
