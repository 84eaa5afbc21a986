/*
 * Adds a point to an existing leader. RunCommand picks a leader through GetLeader, which accepts
 * only leader objects. GetNewControlPoint then has the user pick a point on a polyline through the
 * leader's points and finds the segment containing the pick. The point is inserted at that index
 * and the object's geometry is replaced. GetPolygonPoint draws the polyline dotted while the user
 * picks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Linq;

namespace Commands.Commands
{
    /// <summary>
    /// Hidden keeps the command out of autocomplete; it runs by its name TestLeaderAddPoint.
    /// </summary>
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
    public class PointOnCurve : Command
    {
        public override string EnglishName { get { return "TestLeaderAddPoint"; } }

        /// <summary>
        /// Select a leader, pick a point on it, and add control point there
        /// </summary>
        private int GetNewControlPoint(Leader leader, ref Point3d new_cv)
        {
            var cvpts = leader.Points3D;
            int numpts = cvpts.Length;
            List<Point3d> pts = new List<Point3d>(numpts);
            pts = cvpts.ToList();

            // The leader's points become a polyline, so picks can be constrained to it and mapped
            // to a curve parameter.
            var cvcrv = new PolylineCurve(pts);

            // 0 means no segment has been found yet. The loop starts at 1, so a found index is
            // always at least 1, and the pick repeats until it lies strictly inside a segment.
            var insert_at = 0;
            while (insert_at == 0)
            {
                var gpp = new GetPolygonPoint(cvcrv);
                gpp.Constrain(cvcrv, false);
                var res = gpp.Get();
                if (res != Rhino.Input.GetResult.Point)
                    return 0;
                new_cv = gpp.Point();

                // Find a span
                double t;
                // t is the parameter of the picked point on the polyline.
                gpp.PointOnCurve( out t );
                int count = pts.Count;
                double d0 = cvcrv.Domain.Min;
                double d1;
                // d0 and d1 are the parameters of the ends of segment i-1..i, and the pick must be
                // more than 1e-3 from both. For example, with points at parameters 0, 1, 2, 3, a
                // pick at t = 1.5 gives insert_at = 2; a pick within 1e-3 of a point matches no
                // segment, and the user picks again.
                for (int i = 1; i < count; i++)
                {
                    if (cvcrv.ClosestPoint(pts[i], out d1))
                    {
                        if ((t - d0) > 1e-3 && (d1 - t) > 1e-3)
                        {
                            insert_at = i;
                            break;
                        }
                    }
                    d0 = d1;
                }
            }
            return insert_at;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetLeader gl = new GetLeader();
            gl.GeometryFilter = ObjectType.Annotation;
            var res = gl.Get();
            if (res != GetResult.Object) return Result.Failure;
            ObjRef orf = gl.Object(0);
            var ann_obj = orf.Object() as LeaderObject;
            if (ann_obj == null) return Result.Failure;
            var leader = ann_obj.LeaderGeometry;
            if (leader == null) return Result.Failure;

            Point3d new_cv = new Point3d();
            int insert_at = GetNewControlPoint(leader, ref new_cv);
            // 0 covers both a cancelled pick and no segment found.
            if (insert_at == 0) return Result.Failure;
            if (insert_at < 0) return Result.Failure;

            var new_leader = new Leader();
            new_leader = leader;

            var pts = new List<Point3d>(leader.Points3D.ToList());
            // Inserting at index i puts the new point between the old points i-1 and i, the
            // segment found above.
            pts.Insert(insert_at, new_cv);
            new_leader.Points3D = pts.ToArray();
            doc.Objects.Replace(orf, new_leader);
            return Result.Success;
        }

        public class GetPolygonPoint : GetPoint
        {
            Polyline m_pline;
            public GetPolygonPoint(PolylineCurve pc)
            {
                m_pline = pc.ToPolyline();
                // Constraining to the polyline keeps each pick on it, so PointOnCurve can report a
                // parameter.
                Constrain(pc, false);
            }
            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                // The polyline is drawn open (false) and dotted in black before the base class
                // draws its feedback.
                e.Display.DrawDottedPolyline(m_pline, Color.Black, false);
                base.OnDynamicDraw(e);
            }


        }

        private class GetLeader : GetObject
        {
            /// <summary>
            /// Rejects anything that is not a LeaderObject carrying Leader geometry; objects that
            /// pass still go through the base filter.
            /// </summary>
            public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
            {
                var ann_obj = rhObject as LeaderObject;
                var leader = geometry as Leader;
                if (ann_obj == null || leader == null) return false;
                return base.CustomGeometryFilter(rhObject, geometry, componentIndex);
            }
        }
    }
}
