/*
 * Draws a grid of tenths from 0 to 1 on an Eto drawable and lets the user drag two endpoints and
 * two handles that shape a cubic Bezier curve drawn over it. Points are kept in normalized 0-to-1
 * units in parallel lists: index i pairs an endpoint in curve_points_b with its handle in
 * curve_points_a and with one drag flag in each flag list. Every paint recomputes the plot size
 * from the client size and the label margins, and the mouse handlers convert pixels using the
 * sizes from the latest paint. Mouse down flags the markers under the pointer, mouse move shifts
 * flagged points and repaints, and mouse up clears the flags.
 */
namespace RDK.Controls
{
    using Eto.Drawing;
    using Eto.Forms;
    using Rhino;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Custom curve constructor made solely on Eto drawable
    /// </summary>
    class CustomCurve : Drawable
    {
        // Member variables..
        bool m_mouse_is_down;
        /// <summary>
        /// Client rectangle of the latest paint; the plot area inside it is m_rect_width by
        /// m_rect_heigth once the label margins are removed.
        /// </summary>
        RectangleF m_rect;
        float m_rect_width, m_rect_heigth;      // width and height of the main rectange

        float fontHeight, fontWidth;            // font width and height to use them with margins
        int curveMarkerSize;                    // the size of marker (curve point)

        /// <summary>
        /// Handles in normalized units; each is drawn as a filled marker joined by a line to the
        /// endpoint with the same index.
        /// </summary>
        List<CurvePoint> curve_points_a;
        /// <summary>
        /// Curve endpoints, (0,0) and (1,1) by default; dragging one carries its handle along.
        /// </summary>
        List<CurvePoint> curve_points_b;
        /// <summary>
        /// Drag flags parallel to the point lists: set in OnMouseDown for markers under the
        /// pointer, read in OnMouseMove, cleared in OnMouseUp.
        /// </summary>
        List<bool> curve_points_a_move;
        List<bool> curve_points_b_move;

        public CustomCurve() : base()
        {
            // Side in pixels of the square drawn at each handle.
            curveMarkerSize = 8;

            curve_points_a = new List<CurvePoint>();
            curve_points_b = new List<CurvePoint>();
            curve_points_a_move = new List<bool>();
            curve_points_b_move = new List<bool>();

            // Adding the left click point
            CurvePoint cp = new CurvePoint();
            bool temp_bool = false;

            // The left handle starts a twentieth of the range inside the lower-left endpoint at
            // (0,0).
            cp.X = 0.05f;
            cp.Y = 0.05f;

            curve_points_a.Add(cp);
            curve_points_a_move.Add(temp_bool);

            cp = new CurvePoint();
            temp_bool = false;
            cp.X = 0.0f;
            cp.Y = 0.0f;

            curve_points_b.Add(cp);
            curve_points_b_move.Add(temp_bool);

            // Adding the right click point
            cp = new CurvePoint();
            temp_bool = false;

            cp.X = 0.95f;
            cp.Y = 0.95f;

            curve_points_a.Add(cp);
            curve_points_a_move.Add(temp_bool);

            cp = new CurvePoint();
            temp_bool = false;
            cp.X = 1.0f;
            cp.Y = 1.0f;

            curve_points_b.Add(cp);
            curve_points_b_move.Add(temp_bool);
        }

        public override bool Enabled
        {
            set
            {
                // Returns early when unchanged, so a repeated assignment causes no repaint.
                if(Enabled == value)
                    return;
                base.Enabled = value;
                
                Invalidate();
            }
        }

        /// <summary>
        /// Restores the four points to the constructor's positions and repaints; it indexes 0 and 1
        /// directly, relying on the constructor having made two entries per list. Drag flags are
        /// left as they are.
        /// </summary>
        public void Reset()
        {
            curve_points_a[0].X = 0.05f;
            curve_points_a[0].Y = 0.05f;

            curve_points_b[0].X = 0.0f;
            curve_points_b[0].Y = 0.0f;

            curve_points_a[1].X = 0.95f;
            curve_points_a[1].Y = 0.95f;

            curve_points_b[1].X = 1.0f; ;
            curve_points_b[1].Y = 1.0f;

            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.DrawGraph(e.Graphics);
        }


        /// <summary>
        /// Draws the graph of the curve
        /// </summary>
        /// <param name="g"></param>
        internal void DrawGraph(Graphics g)
        {
            Color color;
            color = Colors.Gray;

            Font font = SystemFonts.Default();

            // Recomputed on each paint, so resizing the control rescales the plot.
            m_rect = new RectangleF(this.ClientSize);
            
            // get the size of the biggest string, which is measured in control margins
            SizeF font_height = g.MeasureString(font, "0.1");
            // Measuring "0.1" gives one label's size; its width becomes the left margin for the Y
            // labels and its height the bottom margin for the X labels.
            fontHeight = font_height.Height;
            fontWidth = font_height.Width;

            // Example: a 210 by 110 client with a 10 by 10 label leaves a 200 by 100 plot, so each
            // grid step is 20 pixels across and 10 down.
            m_rect_width = m_rect.Width - fontWidth;
            m_rect_heigth = m_rect.Height - fontHeight;

            float heigth_step = m_rect_heigth / 10.0f;
            float wdth_step = m_rect_width / 10.0f;

            // horizontal points and lines drawing
            for (int i = 0; i < 11; i++)
            {
                // Eleven horizontal lines, from the plot bottom at i = 0 up to pixel row 0 at i =
                // 10.
                g.DrawLine(color, fontWidth, (m_rect_heigth - i * heigth_step), m_rect_width + fontWidth, m_rect_heigth - i * heigth_step);
            }

            // Y labels run "0.0" to "0.9" then "1.0", each raised by half the font height so its
            // middle sits on its grid line.
            for (int i = 0; i < 11; i++)
            {
                if (i != 10)
                    g.DrawText(font, color, 0, (m_rect_heigth - i * heigth_step) - fontHeight / 2, "0." + i);
                else
                    g.DrawText(font, color, 0, (m_rect_heigth - i * heigth_step - fontHeight / 2), "1.0");
            }

            // vertical lines and points drawing
            for (int i = 0; i < 11; i++)
            {
                g.DrawLine(color, fontWidth + i * wdth_step, m_rect_heigth, fontWidth + i * wdth_step, 0);
            }

            for (int i = 0; i < 11; i++)
            {
                // X labels start half a label width left of their line, at fontWidth / 2 plus the
                // step, so they sit roughly centred under it in the bottom margin.
                if (i != 10)
                    g.DrawText(font, color, fontWidth / 2 + i * wdth_step, m_rect_heigth, "0." + i.ToString());
                else
                    g.DrawText(font, color, fontWidth / 2 + i * wdth_step, m_rect_heigth, "1.0");
            }

            color = Colors.Black;

            // For each index, a line runs from the endpoint to the handle, and a square marker is
            // centred on the handle.
            for (int i = 0; i < curve_points_a.Count; i++)
            {
                g.DrawLine(color, PointToPixelX(curve_points_b[i]), PointToPixelY(curve_points_b[i]), PointToPixelX(curve_points_a[i]), PointToPixelY(curve_points_a[i]));
                g.FillRectangle(color, PointToPixelX(curve_points_a[i]) - curveMarkerSize / 2, PointToPixelY(curve_points_a[i]) - curveMarkerSize / 2, curveMarkerSize, curveMarkerSize);
            }

            // Adding Bezier points
            List<double> points_on_bezier = new List<double>();

            BezierCurve bc = new BezierCurve();

            // Scale factor applied to the handles before they become the two inner Bezier control
            // points.
            float th = 1.7f;

            points_on_bezier.Add(curve_points_b[0].X);
            points_on_bezier.Add(curve_points_b[0].Y);

            // The first inner control point is the left handle scaled from (0,0); the default
            // (0.05, 0.05) becomes (0.085, 0.085).
            points_on_bezier.Add(curve_points_a[0].X * th);
            points_on_bezier.Add(curve_points_a[0].Y * th);

            // The second is the right handle scaled away from (1,1): the default 0.95 gives 1 -
            // 1.7 × 0.05 = 0.915 on each axis.
            float tX = 1 - (th * (1 - curve_points_a[1].X));
            float tY = 1 - (th * (1 - curve_points_a[1].Y));

            points_on_bezier.Add(tX);
            points_on_bezier.Add(tY);

            points_on_bezier.Add(curve_points_b[1].X);
            points_on_bezier.Add(curve_points_b[1].Y);

            // Control points are passed as interleaved x, y doubles, four points in eight slots;
            // the output buffer holds 1000 sampled points in 2000 slots.
            double[] data_to_bezier = new double[points_on_bezier.Count];
            double[] points_from_bezier = new double[1000 * 2];

            points_on_bezier.CopyTo(data_to_bezier, 0);

            bc.Bezier(data_to_bezier, 1000, points_from_bezier);

            // Steps over odd indices 1 to 1997, reading slot i + 1 as the pixel column and slot i
            // as the row, and draws a one-pixel rectangle for each, 999 in all.
            for (int i = 1; i != 1999; i += 2)
            {
                g.DrawRectangle(color, new Rectangle((int)PointToPixelX(points_from_bezier[i + 1]), (int)PointToPixelY(points_from_bezier[i]), 1, 1));
            }
        }

        /// <summary>
        /// Maps normalized x to pixels as plot width times x, shifted right by the left label
        /// margin; with a 200-wide plot and a 10-pixel margin, x = 0.5 gives 110.
        /// </summary>
        private float PointToPixelX(CurvePoint point)
        {
            float tX;
            tX = point.X;
            float tRes;
            tRes = m_rect_width * tX + fontWidth;
            return tRes;
        }

        /// <summary>
        /// Double overload of the same mapping, used for the sampled Bezier values.
        /// </summary>
        private double PointToPixelX(double point)
        {
            double tRes;
            tRes = m_rect_width * point + fontWidth;
            return tRes;
        }

        /// <summary>
        /// Flips y because pixel rows grow downward: y = 0 lands on the plot's bottom edge and y =
        /// 1 on row 0; with a 100-high plot, y = 0.25 gives row 75.
        /// </summary>
        private float PointToPixelY(CurvePoint point)
        {
            float tY;
            tY = point.Y;
            tY = m_rect_heigth - (m_rect_heigth * tY);
            return tY;
        }

        private double PointToPixelY(double point)
        {
            double tRes;
            tRes = m_rect_heigth - (m_rect_heigth * point);
            return tRes;
        }

        /// <summary>
        /// Inverse of PointToPixelX, using the sizes from the latest paint; the result is not
        /// clamped, so a pointer in the margins gives values below 0 or above 1.
        /// </summary>
        private float PixelToPointX(float x)
        {
            x = x - fontWidth;
            return x / m_rect_width;
        }

        /// <summary>
        /// Inverse of PointToPixelY; row 75 in a 100-high plot gives 0.25.
        /// </summary>
        private float PixelToPointY(float y)
        {
            y = m_rect_heigth - y;
            return y / m_rect_heigth;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Stays set until OnMouseUp, so moves made with the button held keep updating the
            // flagged points.
            m_mouse_is_down = true;

            // Every marker under the pointer is flagged, so an overlapping handle and endpoint can
            // be picked up together.
            for (int i = 0; i < curve_points_a.Count; i++)
            {
                if(CheckMouseToMarker(curve_points_a[i], e.Location.X, e.Location.Y))
                    curve_points_a_move[i] = true;
            }
            for (int i = 0; i < curve_points_b.Count; i++)
            {
                if (CheckMouseToMarker(curve_points_b[i], e.Location.X, e.Location.Y))
                    curve_points_b_move[i] = true;
            }
        }

        private bool CheckMouseToMarker(CurvePoint point, float x, float y)
        {
            float tPtX = PointToPixelX(point); 
            float tPtY = PointToPixelY(point);

            // Hit test: the pointer must lie strictly within 8 pixels of the marker centre on both
            // axes, a box wider than the 8-pixel drawn marker.
            if (tPtX - 2 * 4 < x && tPtX + 2 * 4 > x &&
                tPtY - 2 * 4 < y && tPtY + 2 * 4 > y)
                return true;

            return false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // change the Cursor, when mouse is over the marker
            bool tB = false;

            // The pointer cursor appears only over endpoints; hovering over a handle leaves the
            // default cursor.
            for (int i = 0; i < curve_points_b.Count; i++)
            {
                if (CheckMouseToMarker(curve_points_b[i], e.Location.X, e.Location.Y))
                {
                    Cursor tCursor = new Cursor(CursorType.Pointer);
                    Cursor = tCursor;
                    tB = true;
                }
            }

            if (!tB)
                Cursor = new Cursor(CursorType.Default);

            if (m_mouse_is_down)
            {
                for (int i = 0; i < curve_points_a.Count; i++)
                {
                    if (curve_points_a_move[i])
                    {
                        // A flagged handle jumps to the pointer position.
                        curve_points_a[i].X = PixelToPointX(e.Location.X);
                        curve_points_a[i].Y = PixelToPointY(e.Location.Y);

                        Invalidate();
                    }
                }
                for (int i = 0; i < curve_points_b.Count; i++)
                {
                    if (curve_points_b_move[i])
                    {
                        float tTempXpoint = PixelToPointX(e.Location.X);
                        float tTempYpoint = PixelToPointY(e.Location.Y);

                        // A flagged endpoint moves to the pointer, and its handle is shifted by
                        // the same delta so their offset is kept; from endpoint (0,0) and handle
                        // (0.05,0.05), a move to (0.1,0.2) puts the handle at (0.15,0.25).
                        float tTempXCurrentTempPoint = tTempXpoint - curve_points_b[i].X;
                        float tTempYCurrentTempPoint = tTempYpoint - curve_points_b[i].Y;

                        curve_points_a[i].X = curve_points_a[i].X + tTempXCurrentTempPoint;
                        curve_points_a[i].Y = curve_points_a[i].Y + tTempYCurrentTempPoint;

                        curve_points_b[i].X = PixelToPointX(e.Location.X);
                        curve_points_b[i].Y = PixelToPointY(e.Location.Y);

                        Invalidate();
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (m_mouse_is_down)
            {
                m_mouse_is_down = false;
                // Clears both flag lists with one loop bound, relying on the lists having equal
                // length.
                for (int i = 0; i < curve_points_a.Count; i++)
                {
                    curve_points_a_move[i] = false;
                    curve_points_b_move[i] = false;
                }
            }
        }
    }

    /// <summary>
    /// Curve point class to represent X and Y coordinates
    /// </summary>
    class CurvePoint
    {
        /// <summary>
        /// Coordinates in normalized plot units; instances are shared by reference, so the mouse
        /// handlers and Reset edit them in place.
        /// </summary>
        public float X;
        public float Y;

        public CurvePoint()
        {
            X = Y = 0;
        }
    }

    /// <summary>
    /// Bezier class
    /// </summary>
    class BezierCurve
    {
        /// <summary>
        /// Holds n! for n from 0 to 32, indexed by n.
        /// </summary>
        double[] m_factorial_lookup_table;

        public BezierCurve()
        {
            MakeLookupTable();
        }

        /// <summary>
        /// Table lookup that throws outside 0 to 32, which caps a curve at 33 control points.
        /// </summary>
        private double Factorial(int n)
        {
            if (n < 0)
            {
                throw new Exception("n < 0");
            }
            else if (n > 32)
            {
                throw new Exception("n > 32");
            }
            else
            {
                return m_factorial_lookup_table[n];
            }
        }

        private void MakeLookupTable()
        {
            double[] tab = new double[33];

            tab[0] = 1;
            tab[1] = 1;
            tab[2] = 2;
            tab[3] = 6;
            tab[4] = 24;
            tab[5] = 120;
            tab[6] = 720;
            tab[7] = 5040;
            tab[8] = 40320;
            tab[9] = 362880;
            tab[10] = 3628800;
            tab[11] = 39916800;
            tab[12] = 479001600;
            tab[13] = 6227020800;
            tab[14] = 87178291200;
            tab[15] = 1307674368000;
            tab[16] = 20922789888000;
            tab[17] = 355687428096000;
            tab[18] = 6402373705728000;
            tab[19] = 121645100408832000;
            tab[20] = 2432902008176640000;
            // From here on the values exceed the 64-bit integer range, so they are written as
            // double literals; the earlier ones are integer literals converted to double.
            tab[21] = 51090942171709440000d;
            tab[22] = 1124000727777607680000d;
            tab[23] = 25852016738884976640000d;
            tab[24] = 620448401733239439360000d;
            tab[25] = 15511210043330985984000000d;
            tab[26] = 403291461126605635584000000d;
            tab[27] = 10888869450418352160768000000d;
            tab[28] = 304888344611713860501504000000d;
            tab[29] = 8841761993739701954543616000000d;
            tab[30] = 265252859812191058636308480000000d;
            tab[31] = 8222838654177922817725562880000000d;
            tab[32] = 263130836933693530167218012160000000d;

            m_factorial_lookup_table = tab;
        }

        /// <summary>
        /// Binomial coefficient n! / (i! (n − i)!); for n = 3 and i = 1 this is 6 / (1 × 2) = 3.
        /// </summary>
        private double Ni(int n, int i)
        {
            double tAnsw;
            double t1 = Factorial(n);
            double t2 = Factorial(i);
            double t3 = Factorial(n - i);
            tAnsw = t1 / (t2 * t3);
            return tAnsw;
        }

        /// <summary>
        /// Bernstein basis value C(n, i) · t^i · (1 − t)^(n − i); the two branches set the 0^0
        /// cases at t = 0 and t = 1 to 1.
        /// </summary>
        private double Bernstein(int n, int i, double t)
        {
            double tAnsw;
            double t1;

            if (t == 0 && i == 0)
                t1 = 1;
            else
                t1 = Math.Pow(t, i);

            double t2;
            if (n == i && t == 1)
                t2 = 1;
            else
                t2 = Math.Pow(1 - t, n - i);

            tAnsw = Ni(n, i) * t1 * t2;
            return tAnsw;
        }

        /// <summary>
        /// Samples the Bezier curve of the control points in b, read as interleaved x, y pairs, at
        /// half_number_of_points_on_curve evenly spaced parameters from 0 to 1. It writes
        /// interleaved x, y results into points, which must hold twice that many slots.
        /// </summary>
        public void Bezier(double[] b, int half_number_of_points_on_curve, double[] points)
        {
            // Control point count; the curve degree is one less, which is 3 for the four points
            // DrawGraph passes.
            int tB_Length = b.Length / 2;
            double step;
            int X2_index_count;
            int X_index_count = 0;
            double current_parametr_value = 0;

            // Spacing between parameters; for 1000 samples it is 1/999, so sample 999 lands on t =
            // 1.
            step = 1.0 / (half_number_of_points_on_curve - 1);
            for (int i = 0; i != half_number_of_points_on_curve; i++)
            {
                // Snaps t to exactly 1 when accumulated additions leave it within 0.000005 of 1 or
                // past it, so the last sample uses the exact endpoint branch in Bernstein.
                if ((1.0 - current_parametr_value) < 0.000005)
                    current_parametr_value = 1.0;

                X2_index_count = 0;
                points[X_index_count] = 0;
                points[X_index_count + 1] = 0;

                // Sums each control point weighted by its Bernstein value; at t = 0 only the first
                // weight is nonzero, so the first sample equals the first control point.
                for (int i2 = 0; i2 != tB_Length; i2++)
                {
                    double ber = Bernstein(tB_Length - 1, i2, current_parametr_value);
                    points[X_index_count] += ber * b[X2_index_count];
                    points[X_index_count + 1] += ber * b[X2_index_count + 1];
                    X2_index_count += 2;
                }
                X_index_count += 2;
                current_parametr_value += step;
            }
        }
    }
}
