/*
 * Draws a live catenary preview while the user picks a point, and builds it as a polyline through
 * m_p0 and m_p1. The caller sets Point0, Point1, Gravity and UpdateSettings; preview work starts
 * only once gravity is valid. On each mouse move the mode picks a solver: through the cursor
 * point, from a length, from a parameter, or from an apex height. Each solver uses GetPlane to map
 * the ends into a 2D frame with m_p0 at the origin and "up" as +Y. It then fits a curve y =
 * a·cosh((x+m)/a)+n that passes through the origin, scales back and calls CreateCurve.
 * OnDynamicDraw then paints the curve and apex that OnMouseMove cached.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Collections;
using Rhino.Display;
using Rhino.ApplicationSettings;

namespace Commands.Commands.Developer
{
    class GetCatenaryPoint : GetPoint
    {
        /// <summary>
        /// Apex of the current preview in world coordinates, filled through the solvers' ref
        /// argument; reset to Unset on every move, so a failed solve draws no apex.
        /// </summary>
        Point3d  m_apex = Point3d.Unset;
        /// <summary>
        /// Preview curve rebuilt on each mouse move; null when the active solver finds no solution.
        /// </summary>
        Curve    m_curve;
        /// <summary>
        /// Direction arrow shown before gravity is known; it stays Unset once gravity is valid.
        /// </summary>
        Vector3d m_dir  = Vector3d.Unset;
        Point3d  m_p0   = Point3d.Unset;    // first point
        Point3d  m_p1   = Point3d.Unset;    // second point
        /// <summary>
        /// Gravity direction; while Unset, OnMouseMove builds no curve and only the arrow can show.
        /// </summary>
        Vector3d m_g    = Vector3d.Unset;
        /// <summary>
        /// Largest horizontal span the solvers work in; wider spans are scaled down to it so cosh
        /// and sinh arguments stay small, then results are scaled back.
        /// </summary>
        const double m_dScaleLimit = 10.0;
        /// <summary>
        /// Selects the solver in OnMouseMove: 0 through the cursor point, 1 cursor distance as
        /// length, 2 cursor distance as parameter, 3 cursor height as apex.
        /// </summary>
        int m_mode;                         // options
        private bool m_bSmooth = true;
        /// <summary>
        /// Requested sample count for CreateCurve; values below 4 are raised to 4 there.
        /// </summary>
        private int  m_pointcount = 20;

        public Point3d Point0 { set { m_p0 = value; } }
        
        public Point3d Point1 { set { m_p1 = value; } }

        public Vector3d Gravity { set { m_g = value; } }

        /// <summary>
        /// Takes effect on the next mouse move, since the curve is only rebuilt there.
        /// </summary>
        public void UpdateSettings(int mode, bool bSmooth, int pointcount)
        {
            m_mode        = mode;
            m_bSmooth     = bSmooth;
            m_pointcount = pointcount;
        }

        private readonly Point3dList m_points;
        
        public Point3dList Points{ get{ return m_points; } }

        /// <summary>
        /// Rebuilds the preview for the current cursor position according to m_mode and reports the
        /// solved length or parameter on the status bar.
        /// </summary>
        protected override void OnMouseMove(GetPointMouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_g.IsValid)
            {
                // Clearing first means a failed solve leaves nothing stale for OnDynamicDraw.
                m_curve = null;
                m_apex = Point3d.Unset;
                switch (m_mode)
                {
                    case 0:
                        {
                            double p2Y = 0.0, pLength = 0.0, pDeviation = 0.0;
                            // The hanging (unflipped) solution is tried first; only if it fails is
                            // gravity reversed to look for an arch through the same point.
                            m_curve = CatenaryFromPoints(e.Point, false, ref pLength, ref p2Y, ref m_apex, ref pDeviation);
                            if (m_curve == null)
                                m_curve = CatenaryFromPoints(e.Point, true, ref pLength, ref p2Y, ref m_apex, ref pDeviation);
                            if (m_curve != null)
                                Rhino.UI.StatusBar.SetDistancePane(pLength);
                        }
                        break;
                    case 1:
                        {
                            var l = e.Point.DistanceTo(m_p0);
                            // A negative dot product means the cursor lies against gravity from
                            // m_p0, so the curve is solved as an arch.
                            var bFlipGravity = m_g * (e.Point - m_p0) < 0;
                            double pParameter = 0.0;
                            double pDeviation = 0.0;
                            m_curve = CatenaryFromLength(l, bFlipGravity, ref pParameter, ref m_apex, ref pDeviation);
                        }
                        break;
                    case 2:
                        {
                            var l = e.Point.DistanceTo(m_p0);
                            var bFlipGravity = m_g * (e.Point - m_p0) < 0;
                            double pParameter = 0.0;
                            double pDeviation = 0.0;
                            // Here the cursor distance is used as the catenary parameter a rather
                            // than as a length; larger values give a flatter curve.
                            m_curve = CatenaryFromParameter(l, bFlipGravity, ref pParameter, ref m_apex, ref pDeviation);
                            if (m_curve != null)
                                Rhino.UI.StatusBar.SetNumberPane(l);
                        }
                        break;
                    case 3:
                        {
                            double dLengthOut = 0.0;
                            double dParameterOut = 0.0;
                            double pDeviation = 0.0;
                            // Same unflipped-then-flipped order as mode 0, with the cursor's
                            // height fixing the apex.
                            m_curve = CatenaryFromApex(e.Point, false, ref dLengthOut, ref dParameterOut, ref m_apex, ref pDeviation);
                            if (m_curve == null)
                                m_curve = CatenaryFromApex(e.Point, true, ref dLengthOut, ref dParameterOut, ref m_apex, ref pDeviation);
                            if (m_curve != null)
                                Rhino.UI.StatusBar.SetDistancePane(dLengthOut);
                        }
                        break;
                }
            }
            m_dir = Vector3d.Unset;
            // With m_p1 set but no gravity yet, the arrow points down the active construction
            // plane's Y axis.
            if (m_p1.IsValid && !m_g.IsValid)
                m_dir = -e.Viewport.ConstructionPlane().YAxis;
        }

        /// <summary>
        /// Only draws state cached by OnMouseMove, so it does no solving.
        /// </summary>
        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            if (m_dir.IsValid)
                e.Display.DrawDirectionArrow(m_p0, m_dir, AppearanceSettings.FeedbackColor);
            // In apex mode a tracking line links the cursor to the solved apex it controls.
            if (3 == m_mode && m_apex.IsValid)
            {
                var line = new Line(e.CurrentPoint, m_apex);
                e.Display.DrawLine(line, AppearanceSettings.TrackingColor);
            }
            if (m_curve != null)
                e.Display.DrawCurve(m_curve, e.Display.DisplayPipelineAttributes.ObjectColor);
            if (m_p0.IsValid)
                e.Display.DrawPoint(m_p0);
            if (m_p1.IsValid)
                e.Display.DrawPoint(m_p1);
            Point3d[] points = GetConstructionPoints();
            if (points != null)
            {
                foreach (Point3d p in points)
                    e.Display.DrawPoint(p);
            }

            if (m_apex.IsValid)
                e.Display.DrawPoint(m_apex);

            base.OnDynamicDraw(e);
        }

        /// <summary>
        /// Newton residual for 2·a0·sinh(d/(2·a0)) = llhh, with its derivative in a0; returns false
        /// when sinh or cosh would overflow or the slope is zero, so the caller never divides by
        /// zero.
        /// </summary>
        bool Evaluate(double a0, double d, double llhh, ref double fa0, ref double dfa0)
        {
            var a = d / (2 * a0);
            // Beyond about 708 the hyperbolic functions overflow a double.
            if (Math.Abs(a) > 708.4)
                return false;
            var sha = Math.Sinh(a);
            fa0 = 2 * a0 * sha - llhh;
            // Approximately 0 in the limit as a0 -> infinity
            dfa0 = 2 * Math.Sinh(a) - d * Math.Cosh(a) / a0;
            return Math.Abs(dfa0) > 0;
        }

        /// <summary>
        /// Newton iteration for the catenary parameter a, given horizontal span d, height
        /// difference h and length l, starting from a = 1. Returns 0 on any failure, which callers
        /// reject with their small-value test.
        /// </summary>
        private double SolveNumerically(double d, double h, double l)
        {
            var TOL = 2.3283064365386963E-10;
            var maxIterations = 100;
            // Needs l ≥ |h|; CatenaryFromLength ensures this by requiring l to be at least the
            // chord between the ends.
            var llhh = Math.Sqrt(l * l - h * h);
            var a0_0 = 1.0;
            var asum = a0_0;
            for (var i = 0; i < maxIterations; i++)
            {
                var a0 = asum;
                double fa0 = 0;
                double dfa0 = 0;
                if (!Evaluate(asum, d, llhh, ref fa0, ref dfa0))
                    return 0;
                // a_{n+1} = a_n − f/f'; iteration stops once a step moves less than TOL, or after
                // 100 steps.
                asum = asum - fa0 / dfa0;
                if (!RhinoMath.IsValidDouble(asum))
                    return 0;
                if (Math.Abs(asum - a0) < TOL)
                    break;
            }
            return asum;
        }

        /// <summary>
        /// Samples y = a·cosh((x+k)/a)+m at evenly spaced X between P0 and P1 in scaled plane
        /// units, multiplies by dScale and maps the points onto the plane.
        /// </summary>
        private Curve CreateCurve(Plane plane, double dScale, Point2d P0, Point2d P1, double a, double k, double m)
        {
            var points = new Point3dList();
            var pointCount = m_pointcount;
            if (pointCount < 4)
                pointCount = 4;
            // pointCount−2 samples with t from 0 to 1 inclusive; e.g. pointCount 20 gives 18
            // samples at steps of 1/17, and the minimum of 4 gives just the two ends.
            var dt = 1.0 / (pointCount - 3);
            for (var i = 0; i < pointCount - 2; i++)
            {
                var t = i * dt;
                Point2d points2d = default(Point2d);
                points2d.X = (1 - t) * P0.X + t * P1.X;
                points2d.Y = a * Math.Cosh((points2d.X + k) / a) + m;
                points2d *= dScale;
                points.Add(plane.PointAt(points2d.X, points2d.Y));
            }

            var SFrom = Math.Sinh((P0.X + k) / a);
            var FromTangent = plane.PointAt(1.0, SFrom) - plane.Origin;
            FromTangent.Unitize();
            var STo = Math.Sinh((P1.X + k) / a);
            var ToTangent = plane.PointAt(1.0, STo) - plane.Origin;
            ToTangent.Unitize();

            // The end samples are replaced with the exact picked points so rounding in the solve
            // cannot leave a gap at either end.
            points[0] = m_p0;
            points[points.Count - 1] = m_p1;

            Curve curve;
            if (!m_bSmooth)
                curve = new PolylineCurve(points);
            else
                curve = new PolylineCurve(points);

            return curve;
        }

        /// <summary>
        /// Solves for the curve of total length l between m_p0 and m_p1; returns null if l is
        /// shorter than the chord, the plane is degenerate or Newton fails.
        /// </summary>
        public Curve CatenaryFromLength(double l, bool bFlipGravity, ref double dParameterOut, ref Point3d pApexOut, ref double pDeviation)
        {
            if (l < m_p0.DistanceTo(m_p1) || !RhinoMath.IsValidDouble(l))
                return null;

            Plane plane;
            if (!GetPlane(bFlipGravity, out plane)) return null;
            var P0 = Point2d.Origin;
            var P1 = Point2d.Origin;
            double x;
            double y;
            // P1.X is the horizontal distance to m_p1 and P1.Y its height above m_p0 in the
            // gravity frame.
            if (plane.ClosestParameter(m_p1, out x, out y))
            {
                P1.X = x;
                P1.Y = y;
            }

            var dScale = 1.0;
            // E.g. P1.X = 50 gives dScale = 5, so the span becomes 10 and l is divided by 5;
            // outputs are multiplied back by 5.
            if (P1.X > m_dScaleLimit)
            {
                dScale = P1.X / m_dScaleLimit;
                var dScaleInv = 1.0 / dScale;
                P1 *= dScaleInv;
                l *= dScaleInv;
            }

            var h = P1.X;
            var k = P1.Y;
            var a = SolveNumerically(h, k, l);
            if (Math.Abs(a) < 2.3283064365386963E-10)
                return null;

            // Shift m makes the curve also pass through (h, k) given the length, and n =
            // −a·cosh(m/a) makes it pass through the origin.
            var m = 0.5 * (a * Math.Log((l + k) / (l - k)) - h);
            var n = -a * Math.Cosh(m / a);

            dParameterOut = a;
            // The cosh minimum lies at x = −m, where y = a + n.
            var vPnt = new Point2d(-m, a + n);
            vPnt *= dScale;
            pApexOut = plane.PointAt(vPnt.X, vPnt.Y);
            return CreateCurve(plane, dScale, P0, P1, a, m, n);
        }

        /// <summary>
        /// Searches for the parameter whose lowest point has the same plane height as p2; the span
        /// ends stay m_p0 and m_p1.
        /// </summary>
        public Curve CatenaryFromApex(Point3d p2, bool bFlipGravity, ref double dLengthOut, ref double dParameterOut, ref Point3d pApexOut, ref double pDeviation)
        {
            Plane plane;
            if (!GetPlane(bFlipGravity, out plane)) return null;
            var P0 = Point2d.Origin;
            var P1 = Point2d.Origin;
            double x;
            double y;
            if (plane.ClosestParameter(m_p1, out x, out y))
            {
                P1.X = x;
                P1.Y = y;
            }
            var P2 = Point2d.Origin;
            if (plane.ClosestParameter(p2, out x, out y))
            {
                P2.X = x;
                P2.Y = y;
            }

            // An apex at or above both ends cannot belong to a curve between them.
            if (P2.Y >= P0.Y && P2.Y >= P1.Y)
                return null;

            var dScale = 1.0;
            if (P1.X > m_dScaleLimit)
            {
                dScale = P1.X / m_dScaleLimit;
                var dScaleInv = 1.0 / dScale;
                P1 *= dScaleInv;
                P2 *= dScaleInv;
            }

            var h = P1.X;
            var k = P1.Y;

            var p1 = h * 0.5;
            var pStep = p1;
            var bFlip = true;

            // Keeps the squared sinh term plus k² below double.MaxValue in the length formula.
            var dAposToleranceCheck = Math.Sqrt(double.MaxValue - k * k);

            // Here p1 is the trial parameter, starting at half the span with a step of the same
            // size; the search gives up after 100 trials.
            for (var i = 0; i < 100; i++)
            {
                var a4 = 0.5 * h / p1;
                if (Math.Abs(a4) > 708.4 || Math.Abs(a4) < 2.3283064365386963E-10)
                    break;
                var a5 = Math.Sinh(a4);
                a5 *= 2 * p1;
                if (a5 > dAposToleranceCheck)
                    break;
                var dLengthAtGuess = Math.Sqrt(a5 * a5 + k * k);
                if (!RhinoMath.IsValidDouble(dLengthAtGuess))
                    break;
                // Same shift and offset formulas as CatenaryFromLength, using the length that the
                // trial parameter implies.
                var a7 = 0.5 * (p1 * Math.Log((dLengthAtGuess + k) / (dLengthAtGuess - k)) - h);
                var a8 = -p1 * Math.Cosh(a7 / p1);
                // Signed error of the trial apex height; a larger parameter gives a flatter curve
                // with a higher apex.
                var guessApexY = p1 + a8 - P2.Y;
                if (Math.Abs(guessApexY) < 2.3283064365386963E-10)
                {
                    dLengthOut = dLengthAtGuess * dScale;
                    dParameterOut = p1;
                    var vPnt = new Point2d(-a7, p1 + a8);
                    vPnt *= dScale;
                    pApexOut = plane.PointAt(vPnt.X, vPnt.Y);
                    return CreateCurve(plane, dScale, P0, P1, p1, a7, a8);
                }
                // While the error keeps the same sign the step doubles to bracket the root; the
                // first overshoot reverses and halves it, and from then on it only halves, as in
                // bisection.
                if (guessApexY * pStep > 0)
                {
                    bFlip = false;
                    pStep = -pStep * 0.5;
                }
                else if (bFlip)
                    pStep *= 2.0;
                else
                    pStep *= 0.5;
                p1 += pStep;
                // A parameter at or near zero has no usable curve, so the search stops.
                if (p1 < 2.3283064365386963E-10)
                    break;
            }
            return null;
        }

        /// <summary>
        /// Searches for the parameter whose curve from the origin to P2 also passes through the
        /// cursor point p2, using the same bracketing step search as CatenaryFromApex.
        /// </summary>
        public Curve CatenaryFromPoints(Point3d p2, bool bFlipGravity, ref double dLengthOut, ref double dParameterOut, ref Point3d pApexOut, ref double pDeviation)
        {
            Plane plane;
            if (!GetPlane(bFlipGravity, out plane)) return null;
            var P0 = Point2d.Origin;
            var P1 = Point2d.Origin;
            double x;
            double y;
            if (plane.ClosestParameter(m_p1, out x, out y))
            {
                P1.X = x;
                P1.Y = y;
            }
            var P2 = P1;
            var P3 = Point2d.Origin;
            if (plane.ClosestParameter(p2, out x, out y))
            {
                P3.X = x;
                P3.Y = y;
            }
            // Orders the two points by plane X so that P2 is the farther end and P3 the point that
            // must lie between.
            if (P3.X > P2.X)
            {
                // Swap points
                var tmp = P2;
                P2 = P3;
                P3 = tmp;
            }

            // No solution when the middle point is not between the end points
            // or lies above both of them.
            if (P3.X <= P0.X || P3.X >= P2.X || P3.Y >= P0.Y && P3.Y >= P2.Y)
                return null;

            var dScale = 1.0;
            if (P2.X > m_dScaleLimit)
            {
                dScale = P2.X / m_dScaleLimit;
                var dScaleInv = 1.0 / dScale;
                P2 *= dScaleInv;
                P1 *= dScaleInv;
                P3 *= dScaleInv;
            }

            var h = P2.X;
            var k = P2.Y;

            var p1 = h * 0.5;
            var pStep = p1;
            var bFlip = true;

            // Numbers above this will overflow the exponential and sqrt functions
            var dAposToleranceCheck = Math.Sqrt(double.MaxValue - k * k);

            for (var i = 0; i < 100; i++)
            {
                var a4 = 0.5 * h / p1;
                if (Math.Abs(a4) > 708.4 || Math.Abs(a4) < 2.3283064365386963E-10)
                    break;
                var a5 = Math.Sinh(a4);
                a5 *= 2 * p1;
                if (a5 > dAposToleranceCheck)
                    break;
                var dLengthAtGuess = Math.Sqrt(a5 * a5 + k * k);
                if (!RhinoMath.IsValidDouble(dLengthAtGuess))
                    break;
                var a7 = 0.5 * (p1 * Math.Log((dLengthAtGuess + k) / (dLengthAtGuess - k)) - h);
                var a8 = -p1 * Math.Cosh(a7 / p1);
                // Error is now the curve height at P3.X minus P3.Y, instead of the apex height.
                var guessApexY = p1 * Math.Cosh((P3.X + a7) / p1) + a8 - P3.Y;
                if (Math.Abs(guessApexY) < 2.3283064365386963E-10)
                {
                    dLengthOut = dLengthAtGuess * dScale;
                    dParameterOut = p1;
                    var vPnt = new Point2d(-a7, p1 + a8);
                    vPnt *= dScale;
                    pApexOut = plane.PointAt(vPnt.X, vPnt.Y);
                    return CreateCurve(plane, dScale, P0, P1, p1, a7, a8);
                }
                if (guessApexY * pStep > 0)
                {
                    bFlip = false;
                    pStep = -pStep * 0.5;
                }
                else if (bFlip)
                    pStep *= 2.0;
                else
                    pStep *= 0.5;
                p1 += pStep;
                if (p1 < 2.3283064365386963E-10)
                    break;
            }
            return null;
        }

        /// <summary>
        /// Builds a frame at m_p0 whose Y axis points against gravity (along it when flipped) and
        /// whose X axis is the part of m_p0→m_p1 normal to gravity; it is invalid when the two
        /// points lie along the gravity line.
        /// </summary>
        private bool GetPlane(bool bFlipGravity, out Plane plane)
        {
            var vG = bFlipGravity ? m_g : -m_g;
            var t = m_p1 - m_p0;
            var t2 = Vector3d.CrossProduct(t, vG);
            // Double cross product removes the gravity component of the chord direction, so P1.X
            // is never negative.
            t = Vector3d.CrossProduct(vG, t2);
            plane = new Plane(m_p0, t, vG);
            return plane.IsValid;
        }

        /// <summary>
        /// Direct case with no search: the given parameter fixes the length, and from that the
        /// shift and apex follow in closed form.
        /// </summary>
        public Curve CatenaryFromParameter(double dParameterIn, bool bFlipGravity, ref double dLengthOut, ref Point3d pApexOut, ref double pDeviation)
        {
            Plane plane;
            if (!GetPlane(bFlipGravity, out plane)) return null;
            var P0 = Point2d.Origin;
            var P1 = Point2d.Origin;
            double x;
            double y;
            if (plane.ClosestParameter(m_p1, out x, out y))
            {
                P1.X = x;
                P1.Y = y;
            }

            var dScale = 1.0;
            if (P1.X > m_dScaleLimit)
            {
                dScale = P1.X / m_dScaleLimit;
                var dScaleInv = 1.0 / dScale;
                P1 *= dScaleInv;
                // The parameter is a length-like value, so it is scaled with the span.
                dParameterIn *= dScaleInv;
            }

            var h = P1.X;
            var k = P1.Y;
            var c = 0.5 * h / dParameterIn;
            if (Math.Abs(c) > 708.4)
                return null;

            // Horizontal part of the arc length: 2a·sinh(h/(2a)); with the height difference k it
            // gives the total length.
            c = 2 * dParameterIn * Math.Sinh(c);
            var d = c * c + k * k;
            var dLengthAtGuess = Math.Sqrt(d);
            if (!RhinoMath.IsValidDouble(dLengthAtGuess))
                return null;

            var dinverted = dParameterIn * Math.Log((dLengthAtGuess + k) / (dLengthAtGuess - k)) - h;
            var dhalved = 0.5 * dinverted;
            var a8 = -dParameterIn * Math.Cosh(dhalved / dParameterIn);
            dLengthOut = dLengthAtGuess * dScale;
            var apex = new Point2d(-dhalved, dParameterIn + a8);
            apex *= dScale;
            pApexOut = plane.PointAt(apex.X, apex.Y);

            return CreateCurve(plane, dScale, P0, P1, dParameterIn, dhalved, a8);
        }
    }
}
