/*
 * Custom canvas attributes for RightTriangleTrig give the component a fixed 125 by 100 body
 * showing a right triangle. Its edges are labelled P, Q and R on black dots, and its two acute
 * angles are marked α and β. Layout sizes the body and places the parameters around it. Render
 * draws the diagram on the Objects channel only and hands every other channel to the base class.
 * As the canvas zooms out, a white overlay fades the diagram, and the diagram is skipped once
 * ZoomFadeLow reaches zero.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using System.Drawing;
using Point = System.Drawing.Point;
using Grasshopper.GUI;

namespace XformComponents
{
    public class RightTriangleTrigAttributes : GH_ComponentAttributes
    {
        public RightTriangleTrigAttributes(RightTriangleTrig owner)
            : base(owner)
        {
        }

        protected override void Layout()
        {
            // Rounding the pivot to whole pixels keeps the integer rectangles drawn in Render
            // aligned with these bounds.
            Pivot = GH_Convert.ToPoint(Pivot);

            // The inner bounds must be set before the parameters are laid out, because both
            // parameter columns are placed against them and LayoutBounds derives the full Bounds
            // from them.
            m_innerBounds = new RectangleF(Pivot.X, Pivot.Y, 125, 100);
            LayoutInputParams(this.Owner, m_innerBounds);
            LayoutOutputParams(this.Owner, m_innerBounds);

            Bounds = LayoutBounds(this.Owner, m_innerBounds);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Notice how we check for the Objects channel first, and then let the base class
            // render everything else.
            // Please look up the GH_CanvasChannel enum's definition for more info.
            if (channel != GH_CanvasChannel.Objects)
            {
                base.Render(canvas, graphics, channel);
                return;
            }
            // The capsule is drawn first so that the white body and the diagram paint over it.
            base.RenderComponentCapsule(canvas, graphics, true, false, false, true, true, true);

            // Fill inner rectangle in white
            Rectangle renderRect = GH_Convert.ToRectangle(m_innerBounds);
            graphics.FillRectangle(Brushes.White, renderRect);

            // Paint the lines
            if (GH_Canvas.ZoomFadeLow > 0)
            {
                // Compute drawing coordinates
                Rectangle rec = renderRect;
                // Inflating by -10 leaves a 105 by 80 area. The right angle sits at p1
                // (bottom-right), α at p0 (bottom-left) and β at p2 (top-right).
                rec.Inflate(-10, -10);
                Point p0 = new Point(rec.Left, rec.Bottom);
                Point p1 = new Point(rec.Right, rec.Bottom);
                Point p2 = new Point(rec.Right, rec.Top);
                Point m01 = new Point((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2);
                Point m12 = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
                Point m02 = new Point((p0.X + p2.X) / 2, (p0.Y + p2.Y) / 2);
                m01.Offset(16, 1);
                m12.Offset(0, 10);
                int dotDiameter = 14;
                Rectangle dot01 = new Rectangle(m01, new Size(dotDiameter, dotDiameter));
                Rectangle dot12 = new Rectangle(m12, new Size(dotDiameter, dotDiameter));
                Rectangle dot02 = new Rectangle(m02, new Size(dotDiameter, dotDiameter));
                // Shifting each dot by half its 14 px diameter centres it on its anchor point.
                dot01.Offset(-dotDiameter / 2, -dotDiameter / 2);
                dot12.Offset(-dotDiameter / 2, -dotDiameter / 2);
                dot02.Offset(-dotDiameter / 2, -dotDiameter / 2);
                Point tA = new Point(p0.X + 26, p0.Y - 8);
                Point tB = new Point(p2.X - 10, p2.Y + 24);
                Rectangle rA = new Rectangle(p0.X - 1, p0.Y - 1, 2, 2);
                Rectangle rB = new Rectangle(p2.X - 1, p2.Y - 1, 2, 2);
                // The arcs have radii of about 21 and 19 px around p0 and p2. Their sweeps are
                // tied to this fixed shape: the hypotenuse rises atan(80/105) ≈ 37°, so α's arc
                // runs from 323° to 360° and β's runs from 90° to 143°. Changing the body size
                // would need new angles.
                rA.Inflate(20, 20);
                rB.Inflate(18, 18);

                // Draw lines
                Pen pen = new Pen(Color.Black, 3);
                pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                graphics.DrawPolygon(pen, new Point[] { p0, p1, p2, p0 });
                pen.Dispose();
                graphics.DrawArc(Pens.Black, rA, 323, 37);
                graphics.DrawArc(Pens.Black, rB, 90, 53);
                // These two 8 px strokes draw the small right-angle square at p1.
                graphics.DrawLine(Pens.Black, p1.X - 8, p1.Y - 0, p1.X - 8, p1.Y - 8);
                graphics.DrawLine(Pens.Black, p1.X - 8, p1.Y - 8, p1.X - 0, p1.Y - 8);

                // Draw black dots
                graphics.FillEllipse(Brushes.Black, dot01);
                graphics.FillEllipse(Brushes.Black, dot12);
                graphics.FillEllipse(Brushes.Black, dot02);

                // Draw text
                if (canvas.Viewport.Zoom == 1f)
                {
                    m01.Offset(0, 1);
                    m12.Offset(0, 1);
                    m02.Offset(0, 1);
                    tA.Offset(0, 1);
                    tB.Offset(0, 1);
                }
                GH_GraphicsUtil.RenderCenteredText(graphics, "P", GH_FontServer.ConsoleAdjusted, Color.White, m01);
                GH_GraphicsUtil.RenderCenteredText(graphics, "Q", GH_FontServer.ConsoleAdjusted, Color.White, m12);
                GH_GraphicsUtil.RenderCenteredText(graphics, "R", GH_FontServer.ConsoleAdjusted, Color.White, m02);
                GH_GraphicsUtil.RenderCenteredText(graphics, "α", GH_FontServer.ConsoleAdjusted, Color.Black, tA);
                GH_GraphicsUtil.RenderCenteredText(graphics, "β", GH_FontServer.ConsoleAdjusted, Color.Black, tB);

                // Draw drop shadow
                GH_GraphicsUtil.ShadowRectangle(graphics, renderRect, 10, 50);
            }

            // Draw the white overlay
            if (GH_Canvas.ZoomFadeLow < 255)
            {
                // The overlay's opacity is 255 - ZoomFadeLow; for example, a ZoomFadeLow of 200
                // gives alpha 55. The diagram therefore whitens as the fade value drops.
                Brush brush = new SolidBrush(Color.FromArgb(255 - GH_Canvas.ZoomFadeLow, Color.White));
                graphics.FillRectangle(brush, renderRect);
                brush.Dispose();
            }

            // Draw edge last
            graphics.DrawRectangle(Pens.Black, renderRect);
        }
    }
}
