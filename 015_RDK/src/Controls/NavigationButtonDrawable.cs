/*
 * Draws a navigation button as the standard rounded body with a left- or right-pointing arrow on
 * top. The arrow is a horizontal shaft plus a three-point head, stroked as one path in the
 * foreground color.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls
{
    class NavigationButtonDrawable : DrawableCtrl
    {
        readonly NavigationButtonType m_type;

        public NavigationButtonDrawable(NavigationButtonType type)
            : base()
        {
            m_type = type;
        }

        protected override void Draw(Graphics g)
        {
            GetStandardColors(out var bgColor, out var fgColor);

            var bounds = new RectangleF(ClientSize);
            // Shrinks the body by one pixel on each side so its outline stays inside the control.
            bounds.Inflate(-1.0f, -1.0f);
            
            DrawBody(g, bounds, bgColor, fgColor, 4, false);

            // The shaft is inset a fifth of the width from each side at half height; a 100x40
            // control gives a shaft from x=20 to x=80 at y=20.
            float width = Width / 5;
            float height = Height / 2;
            float endDepth = Height / 4;
            float endHeight = Height / 4;

            var arrow = new PointF[3];
            var tail = new PointF[2];

            tail[0] = new PointF(width, Height - height);
            tail[1] = new PointF(Width - width, Height - height);

            if (m_type == NavigationButtonType.Left)
            {
                // The tip sits on the shaft end, and the barbs lie a quarter of the height inward
                // and a quarter from top and bottom (y=10 and y=30 for a height of 40).
                arrow[0] = new PointF(width + endHeight, endDepth);
                arrow[1] = new PointF(width, Height - height);
                arrow[2] = new PointF(width + endHeight, Height - endDepth);
            }
            else if (m_type == NavigationButtonType.Right)
            {
                arrow[0] = new PointF((Width - width - endHeight), endDepth);
                arrow[1] = new PointF((Width - width), Height - height);
                arrow[2] = new PointF((Width - width - endHeight), Height - endDepth);
            }

            using (var path = new GraphicsPath())
            {
                path.AddLines(arrow);
                // Starts a new figure so the shaft is drawn on its own rather than joined to the
                // arrowhead's last point.
                path.StartFigure();
                path.AddLines(tail);
                
                var pen = new Pen(fgColor, 3.0f) { LineCap = PenLineCap.Round };
                g.DrawPath(pen, path);
            }
        }
    }
}
