/*
 * Holds the settings and geometry for matching one curve's end to another: the two picked curves,
 * the end each was picked near, the continuity and display options, and a target position on a
 * target curve. Init must run first. It turns both object references into NURBS curves and
 * reverses each one whose pick lay past its domain midpoint, so that the picked end becomes the
 * start. The per-control-point distances form a 1-based store of four values. ResetPointDistances
 * fills them from a curve's current control points, and AdjustPointDistances writes them back by
 * moving points along the start direction.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System;

namespace Commands.ViewModels
{
    class MatchCurveViewModel : ViewModel
    {
        NurbsCurve.NurbsCurveEndConditionType m_continuity = NurbsCurve.NurbsCurveEndConditionType.Tangency;
        NurbsCurve.NurbsCurveEndConditionType m_preserve = NurbsCurve.NurbsCurveEndConditionType.Position;
        bool m_average;
        bool m_join;
        bool m_merge;
        bool m_perpendicular;
        bool m_polygon;
        bool m_curvaturegraph;
        int m_crvgraph_scale = 100;

        public RhinoDoc Document { get; set; }

        public NurbsCurve InCurve0 { get; set; }
        public NurbsCurve InCurve1 { get; set; }

        public bool Rev0 { get; set; }
        public bool Rev1 { get; set; }

        /// <summary>
        /// These are the curve parameters where each curve was picked, taken before Init reverses
        /// the curve. They are zero when the reference was not a mouse pick.
        /// </summary>
        public double Pickt0 { get; set; }
        public double Pickt1 { get; set; }

        double m_target_param;
        /// <summary>
        /// Normalized param [0,1] where 0 maps to Domain.Min and 1 maps to Domain.Max
        /// </summary>
        public double NormalizedTargetParam
        {
            get { return m_target_param; }
            set { SetProperty(value, ref m_target_param); }
        }

        public Point3d TargetPoint
        {
            get
            {
                if (TargetCurve == null)
                    return Point3d.Unset;

                // ParameterAt maps the normalized value onto the domain; for example, domain [2,6]
                // with 0.25 gives 3. The tangent and curvature below use the same mapping.
                return TargetCurve.PointAt(TargetCurve.Domain.ParameterAt(NormalizedTargetParam));
            }
        }
        
        public Vector3d TargetTangent
        { 
            get 
            {
                if (TargetCurve == null)
                    return Vector3d.Unset;

                return TargetCurve.TangentAt(TargetCurve.Domain.ParameterAt(NormalizedTargetParam));
            }
        }
        public Vector3d TargetCurvature
        { 
            get
            {
                if (TargetCurve == null)
                    return Vector3d.Unset;

                return TargetCurve.CurvatureAt(TargetCurve.Domain.ParameterAt(NormalizedTargetParam));
            }
        }

        public NurbsCurve HandleCurve { get; set; }
        public NurbsCurve TargetCurve { get; set; }

        /// <summary>
        /// Places control point 1 at distance d from the start along the unit start tangent. The
        /// curve needs at least two control points; otherwise this returns false and leaves the
        /// curve unchanged.
        /// </summary>
        bool SetTangentLength(NurbsCurve curve, double d)
        {
            if (curve.Points.Count > 1)
            {
                var v = Vector3d.Multiply(d, curve.TangentAtStart);
                curve.Points.SetPoint(1, curve.PointAtStart + v);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves control point 1 to distance d from the start, along the current direction from
        /// point 0 to point 1. The curve needs more than two control points; otherwise this returns
        /// false.
        /// </summary>
        bool SetCurvatureLength(NurbsCurve curve, double d)
        {
            if (curve.Points.Count > 2)
            {
                var v0 = curve.Points[1].Location - curve.Points[0].Location;
                double m = v0.Length;  // previous magnitude
                v0.Unitize();
                var v1 = Vector3d.Multiply(d, v0);
                var cpt = curve.Points[2].Location - v1;
                curve.Points.SetPoint(1, curve.PointAtStart + v1);
                return true;
            }

            return false;
        }
        
        public void Init(RhinoDoc doc, ObjRef curveRef0, ObjRef curveRef1)
        {
            Document = doc;

            NurbsCurve curve0;
            bool rev0;
            double pickt0;
            NurbsCurve curve1;
            bool rev1;
            double pickt1;

            CalcInputCurves(
                curveRef0, curveRef1,
                out curve0, out rev0, out pickt0,
                out curve1, out rev1, out pickt1);

            // Reversing puts the end nearer the pick at the curve's start, which is the end that
            // the start-based helpers in this class operate on.
            if (rev0) curve0.Reverse();
            if (rev1) curve1.Reverse();

            InCurve0 = curve0;
            InCurve1 = curve1;
            Rev0 = rev0;
            Rev1 = rev1;
            Pickt0 = pickt0;
            Pickt1 = pickt1;

            // Every Init resets the target to the domain minimum of TargetCurve.
            NormalizedTargetParam = 0.0;
        }

        void CalcInputCurve(ObjRef objref, out NurbsCurve nc, out bool rev, out double pickt)
        {
            rev = false;
            pickt = 0.0;
            Curve crv;
            // Only a mouse pick carries a pick parameter. On domain [0,10], a pick at 7 lies past
            // the midpoint 5, so rev is true and pickt is 7. Other selection methods leave rev
            // false and pickt at 0.
            if (objref.SelectionMethod() == SelectionMethod.MousePick)
            {
                double edgept;
                crv = objref.CurveParameter(out edgept);
                if (crv != null)
                {
                    if (edgept > crv.Domain.Mid)
                        rev = true;
                    pickt = edgept;
                }
            }
            else
            {
                crv = objref.Curve();
            }
            // A reference that yields no curve gives null here, and CalcInputCurves turns that
            // into an exception.
            nc = crv != null ? crv.ToNurbsCurve() : null;
        }

        void CalcInputCurves
          ( ObjRef ref0, ObjRef ref1,
            out NurbsCurve curve0, out bool rev0, out double pickt0,
            out NurbsCurve curve1, out bool rev1, out double pickt1
            )
        {
            curve0 = null;
            curve1 = null;
            rev0 = false;
            rev1 = false;
            // Throws ArgumentNullException for a missing reference and ArgumentException when
            // either reference yields no curve. Init therefore receives two curves or an
            // exception.
            if (ref0 == null)
                throw new ArgumentNullException("ref0");
            if (ref1 == null)
                throw new ArgumentNullException("ref1");

            CalcInputCurve(ref0, out curve0, out rev0, out pickt0);
            CalcInputCurve(ref1, out curve1, out rev1, out pickt1);
            if (curve0 == null)
                throw new ArgumentException("ref0: curve must not be null");
            if (curve1 == null)
                throw new ArgumentException("ref1: curve must not be null");
        }

        double[] m_point_distances;

        double[] PointDistances
        {
            get
            {
                // Creates the four slots on first use, each defaulting to 1.0.
                if (m_point_distances == null)
                {
                    m_point_distances = new double[4];
                    for (int i = 0; i < 4; i++)
                        m_point_distances[i] = 1.0;
                }

                return m_point_distances;
            }
        }

        /// <summary>
        /// Indices are 1-based, from 1 to 4. An index outside that range, or a read before any
        /// value has been stored, returns 1.0.
        /// </summary>
        public double PointDistance(int i)
        {
            if (i < 1 || i > 4) return 1.0;
            if (m_point_distances == null) return 1.0;
            return m_point_distances[i - 1];
        }

        /// <summary>
        /// Out-of-range indices are ignored. The first store allocates all four slots at 1.0, so
        /// slots that were never set still read as 1.0.
        /// </summary>
        public void SetPointDistance(int i, double d)
        {
            if (i < 1 || i > 4) return;

            if (m_point_distances == null)
            {
                m_point_distances = new double[4];
                for (int j = 0; j < 4; j++)
                    m_point_distances[j] = 1.0;
            }

            if (m_point_distances == null) return;

            m_point_distances[i - 1] = d;
        }

        public void AdjustPointDistances(NurbsCurve nc)
        {
            // count is the integer value of the Continuity enum. Points 1 to count-1 are adjusted,
            // and the curve must have at least count control points.
            int count = (int)Continuity;
            
            if (nc.Points.Count < count)
                return;

            Vector3d source_v = nc.Points[1].Location - nc.Points[0].Location;
            // A zero-length first leg has no direction, so nothing is moved.
            if (!source_v.Unitize())
                return;

            for (int i = 1; i < count; i++)
            {
                Point3d pt0 = nc.Points[i - 1].Location;
                Point3d pt1 = nc.Points[i].Location;
                Vector3d v = pt1 - pt0;
                // proj_d is the length of the leg from point i-1 to point i, measured along the
                // start direction. Point i is then shifted along that direction by the difference
                // from the stored distance; for example, a stored 2 and a projected 1.5 move it
                // 0.5 forward. Point i-1 has already been moved by this point, so each leg is
                // measured from its updated start.
                double proj_d = source_v * v;

                double d = PointDistance(i);

                double diff = d - proj_d;
                // Differences within 1e-9 are left alone, so a curve that already matches is not
                // rewritten.
                if (Math.Abs(diff) > 1e-9)
                {
                    pt1 = pt1 + (source_v * diff);
                    nc.Points.SetPoint(i, pt1);
                }
            }
        }

        /// <summary>
        /// Records the curve's current distances, so that AdjustPointDistances on the same curve
        /// would move nothing.
        /// </summary>
        public void ResetPointDistances(NurbsCurve nc)
        {
            int count = (int)Continuity;

            if (nc.Points.Count < count)
                return;

            Vector3d source_v = nc.Points[1].Location - nc.Points[0].Location;
            // Slot 1 stores the true length of the first leg. It is written before the early
            // return, so it is set even when that leg has zero length.
            SetPointDistance(1, source_v.Length);

            if (!source_v.Unitize())
                return;

            // Later slots store lengths projected onto the start direction. These can be negative
            // when a point lies behind the previous one.
            for (int i = 2; i < count; i++)
            {
                Point3d pt0 = nc.Points[i - 1].Location;
                Point3d pt1 = nc.Points[i].Location;
                Vector3d v = pt1 - pt0;
                double proj_d = source_v * v;
                SetPointDistance(i, proj_d);
            }
        }

        /// <summary>
        /// Continuity also sets how many control points the distance methods touch.
        /// </summary>
        public NurbsCurve.NurbsCurveEndConditionType Continuity
        {
            get { return m_continuity; }
            set { SetProperty(value, ref m_continuity); }
        }

        public NurbsCurve.NurbsCurveEndConditionType Preserve
        {
            get { return m_preserve; }
            set { SetProperty(value, ref m_preserve); }
        }

        public bool Average
        {
            get { return m_average; }
            set { SetProperty(value, ref m_average); }
        }

        public bool Join
        {
            get { return m_join; }
            set { SetProperty(value, ref m_join); }
        }

        public bool Merge
        {
            get { return m_merge; }
            set { SetProperty(value, ref m_merge); }
        }

        public bool PerpToEdge
        {
            get { return m_perpendicular; }
            set { SetProperty(value, ref m_perpendicular); }
        }

        public bool ShowPolygon
        {
            get { return m_polygon; }
            set { SetProperty(value, ref m_polygon); }
        }

        public bool ShowCurvature
        {
            get { return m_curvaturegraph; }
            set { SetProperty(value, ref m_curvaturegraph); }
        }

        public int CrvGraphScale
        {
            get { return m_crvgraph_scale; }
            set { SetProperty(value, ref m_crvgraph_scale); }
        }
    }
}
