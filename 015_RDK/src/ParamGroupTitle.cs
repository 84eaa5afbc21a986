/*
 * Draws a single-line caption on a plain drawable. Each paint measures Text in Font and draws it
 * in the control text colour at a fixed left inset, centred vertically. Text and Font are plain
 * fields, so changing them does not repaint on its own, and the Enabled setter repaints only when
 * the state actually changes.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.CompilerServices;



namespace RDK
{
    namespace RenderContent
    {
        class ParamGroupTitle : Drawable
        {
            public string Text;
            public Font Font;

            public ParamGroupTitle()
            {
                Font = Eto.Drawing.SystemFonts.Default();
                Text = "";
            }

            public override bool Enabled
            {
                set
                {
                    if (Enabled == value) return;

                    base.Enabled = value;
                    Invalidate();
                }
            }

            protected override void OnMouseEnter(MouseEventArgs e)
            {
                base.OnMouseEnter(e);
            }

            protected override void OnMouseLeave(MouseEventArgs e)
            {
                base.OnMouseLeave(e);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                DrawText(e.Graphics);
            }


            internal void DrawText(Graphics g)
            {
                SizeF s = g.MeasureString(Font, Text);
                float text_height = s.Height;
                float text_width = s.Width;

                RectangleF rect = new RectangleF(ClientSize);
                
                // Example: a control 20 high with text 14 high gives y = 3, with x fixed at 2 px.
                g.DrawText(Font, Eto.Drawing.SystemColors.ControlText, 2, (rect.Height - text_height) / 2, Text);
            }
        }
    }
}
