/*
 * Canvas attributes for TransformMatrix that draw a resizable capsule holding a 4x4 grid of the
 * owner's display matrix. Layout formats every cell value with the owner's digit count and
 * measures it. It splits the inset width among the four columns in proportion to their widest
 * text, splits the height into four equal rows, and caches the sixteen cell rectangles in _cells.
 * Render paints the capsule, then fills a 6 pixel inset with a translucent backdrop, hatched cell
 * backgrounds, the numbers and the separator lines, all placed through MatrixCell. MatrixCell and
 * Render both run Layout themselves when the cache has not been built yet.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace XformComponents
{
    public class TransformMatrixAttributes : GH_ResizableAttributes<TransformMatrix>
    {
        /// <summary>
        /// Starts at the origin with the same 150 by 100 size as MinimumSize.
        /// </summary>
        internal TransformMatrixAttributes(TransformMatrix owner) : base(owner)
        {
            Pivot = new PointF(0f, 0f);
            Bounds = new RectangleF(Pivot, new SizeF(150f, 100f));
        }

        /// <summary>
        /// Lower limit for resizing, in pixels.
        /// </summary>
        protected override Size MinimumSize
        {
            get { return new Size(150, 100); }
        }

        protected override Padding SizingBorders
        {
            // 6 pixel drag border, the same width as the inset that Layout and MatrixBounds leave
            // around the grid.
            get { return new Padding(6); }
        }

        protected override void Layout()
        {
            // Snaps the bounds to whole pixels at Pivot while keeping the current size.
            Bounds = GH_Convert.ToRectangle(new RectangleF(Pivot, Bounds.Size));
            RectangleF matrixRect = Bounds;
            // The grid sits 6 pixels inside the capsule on every side. With the default 150 by 100
            // bounds at the origin, this gives a 138 by 88 area starting at (6, 6).
            matrixRect.Inflate(-6f, -6f);
            // Column widths are measured from the first non-null transform in the volatile data,
            // or from identity when there is none.
            GH_Transform xform = ((GH_Structure<GH_Transform>)Owner.VolatileData).FirstItem(true);
            Transform t = Transform.Identity;
            if (xform != null)
                t = xform.Value;
            Font font = GH_FontServer.ConsoleSmall;
            // Fixed-point custom format with Digits decimal places, e.g. "0.000" for 3 digits,
            // which turns 1 into "1.000" and -0.5 into "-0.500".
            string text = "0." + new string('0', Owner.Digits);
            // Each column starts at 25 pixels and is widened to the widest formatted value among
            // its four rows.
            int w0 = 25, w1 = 25, w2 = 25, w3 = 25;
            w0 = Math.Max(w0, GH_FontServer.StringWidth(t.M00.ToString(text), font)); //Col #0
            w0 = Math.Max(w0, GH_FontServer.StringWidth(t.M10.ToString(text), font));
            w0 = Math.Max(w0, GH_FontServer.StringWidth(t.M20.ToString(text), font));
            w0 = Math.Max(w0, GH_FontServer.StringWidth(t.M30.ToString(text), font));
            w1 = Math.Max(w1, GH_FontServer.StringWidth(t.M01.ToString(text), font)); //Col #1
            w1 = Math.Max(w1, GH_FontServer.StringWidth(t.M11.ToString(text), font));
            w1 = Math.Max(w1, GH_FontServer.StringWidth(t.M21.ToString(text), font));
            w1 = Math.Max(w1, GH_FontServer.StringWidth(t.M31.ToString(text), font));
            w2 = Math.Max(w2, GH_FontServer.StringWidth(t.M02.ToString(text), font)); //Col #2
            w2 = Math.Max(w2, GH_FontServer.StringWidth(t.M12.ToString(text), font));
            w2 = Math.Max(w2, GH_FontServer.StringWidth(t.M22.ToString(text), font));
            w2 = Math.Max(w2, GH_FontServer.StringWidth(t.M32.ToString(text), font));
            w3 = Math.Max(w3, GH_FontServer.StringWidth(t.M03.ToString(text), font)); //Col #3
            w3 = Math.Max(w3, GH_FontServer.StringWidth(t.M13.ToString(text), font));
            w3 = Math.Max(w3, GH_FontServer.StringWidth(t.M23.ToString(text), font));
            w3 = Math.Max(w3, GH_FontServer.StringWidth(t.M33.ToString(text), font));
            // Column shares are proportional to measured width. If all four columns measure 25,
            // total is 100 and each gets 138 * 0.25 = 34.5 pixels. No fourth share is computed
            // because the last column runs to the right edge.
            double total = w0 + w1 + w2 + w3;
            double p0 = matrixRect.Width * (w0 / total);
            double p1 = matrixRect.Width * (w1 / total);
            double p2 = matrixRect.Width * (w2 / total);

            // Column boundaries are floored to whole pixels, which gives 6, 40, 75 and 109 when X
            // is 6. The right edge 144 is taken with Ceiling so the last column reaches the full
            // inset width.
            int c00 = Convert.ToInt32(Math.Floor((double)matrixRect.X));
            int c01 = Convert.ToInt32(Math.Floor(matrixRect.X + p0));
            int c02 = Convert.ToInt32(Math.Floor(matrixRect.X + p0 + p1));
            int c03 = Convert.ToInt32(Math.Floor(matrixRect.X + p0 + p1 + p2));
            int c04 = Convert.ToInt32(Math.Ceiling((double)matrixRect.Right));
            // Rows split the height into four equal bands regardless of content; for Y = 6 and
            // height 88 the boundaries are 6, 28, 50, 72 and 94.
            int r00 = Convert.ToInt32(Math.Floor((double)matrixRect.Y));
            int r01 = Convert.ToInt32(Math.Floor(matrixRect.Y + 0.25 * matrixRect.Height));
            int r02 = Convert.ToInt32(Math.Floor(matrixRect.Y + 0.50 * matrixRect.Height));
            int r03 = Convert.ToInt32(Math.Floor(matrixRect.Y + 0.75 * matrixRect.Height));
            int r04 = Convert.ToInt32(Math.Ceiling((double)matrixRect.Bottom));

            // The first index is the row and the second the column, matching the Mrc values that
            // RenderMatrixContent draws into each cell. Neighbouring cells share boundary
            // coordinates, so the grid has no gaps.
            _cells = new Rectangle[4, 4];
            _cells[0, 0] = Rectangle.FromLTRB(c00, r00, c01, r01);
            _cells[0, 1] = Rectangle.FromLTRB(c01, r00, c02, r01);
            _cells[0, 2] = Rectangle.FromLTRB(c02, r00, c03, r01);
            _cells[0, 3] = Rectangle.FromLTRB(c03, r00, c04, r01);
            _cells[1, 0] = Rectangle.FromLTRB(c00, r01, c01, r02);
            _cells[1, 1] = Rectangle.FromLTRB(c01, r01, c02, r02);
            _cells[1, 2] = Rectangle.FromLTRB(c02, r01, c03, r02);
            _cells[1, 3] = Rectangle.FromLTRB(c03, r01, c04, r02);
            _cells[2, 0] = Rectangle.FromLTRB(c00, r02, c01, r03);
            _cells[2, 1] = Rectangle.FromLTRB(c01, r02, c02, r03);
            _cells[2, 2] = Rectangle.FromLTRB(c02, r02, c03, r03);
            _cells[2, 3] = Rectangle.FromLTRB(c03, r02, c04, r03);
            _cells[3, 0] = Rectangle.FromLTRB(c00, r03, c01, r04);
            _cells[3, 1] = Rectangle.FromLTRB(c01, r03, c02, r04);
            _cells[3, 2] = Rectangle.FromLTRB(c02, r03, c03, r04);
            _cells[3, 3] = Rectangle.FromLTRB(c03, r03, c04, r04);
        }

        /// <summary>
        /// Cell rectangles cached by Layout. The field is null until the first layout, and
        /// MatrixCell and Render both check for that.
        /// </summary>
        private Rectangle[,] _cells;

        /// <summary>
        /// The same 6 pixel inset as the rectangle Layout divides into cells, recomputed from the
        /// current Bounds on each call.
        /// </summary>
        RectangleF MatrixBounds
        {
            get
            {
                RectangleF rec = Bounds;
                rec.Inflate(-6f, -6f);
                return rec;
            }
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            switch (channel)
            {
                // The wires channel draws the incoming connections in the owner's chosen wire
                // display style.
                case GH_CanvasChannel.Wires:
                    RenderIncomingWires(canvas.Painter, Owner.Sources, Owner.WireDisplay);
                    break;
                case GH_CanvasChannel.Objects:
                    GH_Capsule capsule;
                    // Uses the error palette when the owner has reported an error, and the normal
                    // palette otherwise.
                    if (Owner.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error)
                        capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Error, 5, 0);
                    else
                        capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal, 5, 0);
                    // Grips sit at the attributes' input and output grip heights so wires attach
                    // to the sides of the capsule.
                    capsule.AddInputGrip(InputGrip.Y);
                    capsule.AddOutputGrip(OutputGrip.Y);
                    capsule.Render(graphics, Selected, Owner.Locked, true);
                    capsule.Dispose();
                    // Painting can happen before any layout, so the cells are built on demand.
                    if (_cells == null)
                        Layout();
                    Rectangle rectangle = GH_Convert.ToRectangle(MatrixBounds);
                    // Translucent white backdrop (alpha 100) under the grid. From here the drawing
                    // order is backdrop, hatches, numbers, separator lines, and finally the black
                    // outline on top.
                    SolidBrush brush = new SolidBrush(Color.FromArgb(100, Color.White));
                    graphics.FillRectangle(brush, rectangle);
                    brush.Dispose();
                    RenderMatrixCells(graphics);
                    RenderMatrixContent(graphics);
                    RenderMatrixEdges(graphics);
                    graphics.DrawRectangle(Pens.Black, rectangle);
                    break;
            }
        }

        private Rectangle MatrixCell(int x, int y)
        {
            // Both indexes must be in 0..3; the first selects the row and the second the column.
            if (x < 0 || x > 3)
                throw new IndexOutOfRangeException("x");
            if (y < 0 || y > 3)
                throw new IndexOutOfRangeException("y");
            if (_cells == null)
                Layout();
            // If Layout still leaves no cells, an empty rectangle is returned rather than indexing
            // null.
            if (_cells == null)
                return Rectangle.Empty;
            return _cells[x, y];
        }
        private void RenderMatrixCells(Graphics G)
        {
            // Anchors the hatch patterns to the grid's corner so the pattern stays aligned with
            // the cells when the capsule moves.
            G.RenderingOrigin = GH_Convert.ToPoint(MatrixBounds.Location);
            Color c0 = Color.FromArgb(15, Color.Black);
            Color c1 = Color.FromArgb(40, Color.White);
            Brush brush = null;

            // Hatching groups the cells. Upward diagonals fill the first three diagonal cells, and
            // downward diagonals fill the first three cells of the bottom row. A 50 percent
            // pattern fills the bottom-right cell, and downward diagonals with swapped colors fill
            // the top three cells of the last column. All other cells keep the plain backdrop.
            brush = new HatchBrush(HatchStyle.DarkUpwardDiagonal, c0, c1);
            G.FillRectangle(brush, MatrixCell(0, 0));
            G.FillRectangle(brush, MatrixCell(1, 1));
            G.FillRectangle(brush, MatrixCell(2, 2));
            brush.Dispose();
            brush = new HatchBrush(HatchStyle.DarkDownwardDiagonal, c0, c1);
            G.FillRectangle(brush, MatrixCell(3, 0));
            G.FillRectangle(brush, MatrixCell(3, 1));
            G.FillRectangle(brush, MatrixCell(3, 2));
            brush.Dispose();
            brush = new HatchBrush(HatchStyle.Percent50, c0, c1);
            G.FillRectangle(brush, MatrixCell(3, 3));
            brush.Dispose();
            brush = new HatchBrush(HatchStyle.DarkDownwardDiagonal, c1, c0);
            G.FillRectangle(brush, MatrixCell(0, 3));
            G.FillRectangle(brush, MatrixCell(1, 3));
            G.FillRectangle(brush, MatrixCell(2, 3));
            brush.Dispose();
        }
        private void RenderMatrixContent(Graphics G)
        {
            // The first element of the graphics transform is read as the canvas zoom; at 0.5 or
            // below the numbers are skipped entirely.
            float zoomScale = G.Transform.Elements[0];
            if (zoomScale <= 0.5)
                return;

            // Text alpha is blended from 0 to 255 as zoom goes from 0.5 to 1.0, so the values fade
            // in as the canvas zooms in.
            int valueAlpha = GH_GraphicsUtil.BlendInteger(0.5, 1.0, 0, 255, zoomScale);
            Transform display = Owner.DisplayTransform;
            // Centered and single-line, with an ellipsis when a value is wider than its cell, e.g.
            // after the grid is narrowed.
            StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap)
            { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            Brush valueBrush = new SolidBrush(Color.FromArgb(valueAlpha, Color.Black));
            // Crisp text is used only at exactly 100 percent zoom; any other scale gets smooth
            // text.
            if (zoomScale.Equals(1.0f))
                G.TextRenderingHint = GH_TextRenderingConstants.GH_CrispText;
            else
                G.TextRenderingHint = GH_TextRenderingConstants.GH_SmoothText;

            // The same format string Layout used to size the columns, so the drawn text matches
            // the measured widths.
            string text = "0." + new string('0', Owner.Digits);

            // Rows are drawn top to bottom, and each Mrc goes into cell (r, c), so row 0 holds M00
            // to M03.
            G.DrawString(display.M00.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(0, 0), stringFormat);
            G.DrawString(display.M01.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(0, 1), stringFormat);
            G.DrawString(display.M02.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(0, 2), stringFormat);
            G.DrawString(display.M03.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(0, 3), stringFormat);

            G.DrawString(display.M10.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(1, 0), stringFormat);
            G.DrawString(display.M11.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(1, 1), stringFormat);
            G.DrawString(display.M12.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(1, 2), stringFormat);
            G.DrawString(display.M13.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(1, 3), stringFormat);

            G.DrawString(display.M20.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(2, 0), stringFormat);
            G.DrawString(display.M21.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(2, 1), stringFormat);
            G.DrawString(display.M22.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(2, 2), stringFormat);
            G.DrawString(display.M23.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(2, 3), stringFormat);

            G.DrawString(display.M30.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(3, 0), stringFormat);
            G.DrawString(display.M31.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(3, 1), stringFormat);
            G.DrawString(display.M32.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(3, 2), stringFormat);
            G.DrawString(display.M33.ToString(text), GH_FontServer.ConsoleSmallAdjusted, valueBrush, MatrixCell(3, 3), stringFormat);
            valueBrush.Dispose();
            stringFormat.Dispose();
        }
        private void RenderMatrixEdges(Graphics G)
        {
            Pen thin = new Pen(Color.FromArgb(40, Color.Black));
            Pen thick = new Pen(Color.FromArgb(255, Color.Black));
            Rectangle rectangle = GH_Convert.ToRectangle(MatrixBounds);
            // Antialiasing is switched off at exactly 100 percent zoom so the one-pixel lines land
            // on whole pixels.
            if (G.Transform.Elements[0] == 1f)
                G.SmoothingMode = SmoothingMode.None;
            else
                G.SmoothingMode = SmoothingMode.AntiAlias;
            // Each pass uses cell (i, i). Its right edge gives the full-height line after column
            // i, and its bottom edge gives the full-width line after row i, so three passes draw
            // all six internal separators.
            for (int i = 0; i < 3; i++)
            {
                Rectangle cell = MatrixCell(i, i);
                int x1 = cell.Right;
                int x2 = x1;
                int y1 = rectangle.Y;
                int y2 = rectangle.Bottom;
                G.DrawLine(thick, x1, y1, x2, y2);
                y1 = cell.Bottom;
                y2 = y1;
                x1 = rectangle.X;
                x2 = rectangle.Right;
                G.DrawLine(thick, x1, y1, x2, y2);
            }
            thin.Dispose();
            thick.Dispose();
            thick.Dispose();
        }
    }
}
