/*
 * A focusable drawable that fills its whole client area with solid red, starting at 20 by 20
 * pixels.
 */
using Eto.Forms;
using Eto.Drawing;

namespace RDK.Panels
{
    class RedDrawable : Drawable
    {
        public RedDrawable()
        {
            
            this.Size = new Size(20,20);
            CanFocus = true;
            
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Draw(e.Graphics);
        }

        internal void Draw(Graphics g)
        {
            // If either side is under 10 pixels, nothing is painted; for example, a 20 by 8
            // control stays blank.
            if (Width < 10 || Height < 10)
                return;


            Color color = Eto.Drawing.Colors.Red;
            var rect = new RectangleF(ClientSize);
            g.FillRectangle(color, rect);
            
        }
    }
}
