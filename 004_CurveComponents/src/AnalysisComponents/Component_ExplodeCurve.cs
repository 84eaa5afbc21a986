/*
 * Breaks a curve into its segments and lists the vertices that join them. CurveSegments dispatches
 * on curve type: poly-curves are exploded, recursing into each piece when asked, and polylines or
 * curves readable as polylines become individual lines. Lines and arcs are copied whole, and
 * anything else is converted to NURBS and cut at its tangent breaks by the private overload.
 * SolveInstance then derives the vertices from the finished segment list.
 */
using CurveComponents.Properties;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace AnalysisComponents
{
    public class Component_ExplodeCurve : GH_Component
    {
        public Component_ExplodeCurve()
          : base
          (
            "Explode",
            "Explode",
            "Explode a curve into smaller segments.",
            "Curve",
            "Util"
          ) {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "C", "Curve to explode", GH_ParamAccess.item);
            // Defaults to true, so nested poly-curves are flattened unless the input is set to
            // false.
            pManager.AddBooleanParameter("Recursive", "R", "Recursive decomposition until all segments are atomic", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Segments", "S", "Exploded segments that make up the base curve", GH_ParamAccess.list);
            pManager.AddPointParameter("Vertices", "V", "Vertices of the exploded segments", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess access) {
            Curve crv = null;
            if (!access.GetData(0, ref crv)) return;
            bool rec = false;
            if (!access.GetData(1, ref rec)) return;

            List<Curve> list = new List<Curve>();
            List<Point3d> points = new List<Point3d>();

            CurveSegments(list, crv, rec);
            // Vertices are the start of the first segment followed by the end of every segment, so
            // n segments yield n + 1 points and an empty list yields none.
            if (list.Count > 0) points.Add(list[0].PointAtStart);
            for (int i = 0; i < list.Count; i++) points.Add(list[i].PointAtEnd);

            access.SetDataList(0, list);
            access.SetDataList(1, points);
        }

        /// <summary>
        /// Appends to list instead of returning a new one, so recursive calls share one output; the
        /// bool result is not read by SolveInstance or by the recursive calls.
        /// </summary>
        protected static bool CurveSegments(List<Curve> list, Curve curve, bool recursive) {
            if (curve == null) return false;

            if (curve is PolyCurve poly) {
                if (recursive) poly.RemoveNesting();

                var cs = poly.Explode();
                if (cs == null) return false;
                if (cs.Length == 0) return false;

                if (recursive) {
                    foreach (Curve c in cs) CurveSegments(list, c, recursive);
                } else {
                    foreach (Curve c in cs) list.Add(c);
                }

                return true;
            }

            if(curve is PolylineCurve poly2) {
                for(int i = 0; i < poly2.PointCount-1; i++) {
                    list.Add(new LineCurve(poly2.Point(i), poly2.Point(i + 1)));
                }
                return true;
            }

            if(curve.TryGetPolyline(out var poly3)) {
                for(int i = 0; i < poly3.Count - 1; i++) {
                    list.Add(new LineCurve(poly3[i], poly3[i + 1]));
                }
                return true;
            }

            if(curve is LineCurve lc) {
                list.Add(lc.DuplicateCurve());
                return true;
            }

            if(curve is ArcCurve ac) {
                list.Add(ac.DuplicateCurve());
                return true;
            }
            // Any other curve is converted to NURBS and split at its C1 discontinuities.
            return CurveSegments(list, curve.ToNurbsCurve());
        }

        private static bool CurveSegments(List<Curve> list, NurbsCurve nurbs) {
            int initial_count = list.Count;
            if (nurbs == null) return false;

            double t0 = nurbs.Domain.Min;
            double t1 = nurbs.Domain.Max;

            while (nurbs.GetNextDiscontinuity(Continuity.C1_locus_continuous, t0, t1, out double ti)) {
                Interval segment = new Interval(t0, ti);
                // t0 advances before the length check, so a skipped sliver does not shift later
                // intervals. For domain [0, 3] with kinks at 1 and 2, the loop trims [0, 1] and
                // [1, 2] and leaves [2, 3] for the tail below.
                t0 = ti;

                if (segment.Length < 1e-16) continue;

                Curve crv = nurbs.Trim(segment);
                if (crv.IsValid) list.Add(crv);
            }

            Interval ilast = new Interval(t0, t1);

            if (ilast.Length > 1e-16) {
                Curve crv = nurbs.Trim(ilast);
                if (crv.IsValid) list.Add(crv);
            }

            // If every trimmed piece was rejected, the whole NURBS curve is added, so this call
            // always contributes at least one segment.
            if (list.Count == initial_count) list.Add(nurbs);

            return true;
        }

        public override GH_Exposure Exposure {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid {
            get { return new Guid("{AFB96615-C59A-45c9-9CAC-E27ACB1C7CA0}"); }
        }

        protected override System.Drawing.Bitmap Icon {
            get { return Resources.DecomposeCurve_24x24; }
        }
    }
}
