/*
 * Computes the intersection events between two curves as a task-capable Grasshopper component,
 * outputting a point list and matching parameter lists for each curve. SolveInstance can run in
 * two passes: in pre-solve it queues Compute on a background task, and in the output pass it takes
 * the queued result, or runs Compute inline if none is found. Compute does all the geometry work
 * and returns its three index-aligned lists in a SolveResults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents
{
    public class Component_CurveIntersection : GH_TaskCapableComponent<Component_CurveIntersection.SolveResults>
    {
        public Component_CurveIntersection()
          : base("Curve | Curve", "CCX",
            "Solve intersection events for two curves.",
            "Intersect", "Physical")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve A", "A", "First curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve B", "B", "Second curve", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection events", GH_ParamAccess.list);
            pManager.AddNumberParameter("Params A", "tA", "Parameters on first curve", GH_ParamAccess.list);
            pManager.AddNumberParameter("Params B", "tB", "Parameters on second curve", GH_ParamAccess.list);
        }

        private SolveResults Compute(Curve crvA, Curve crvB)
        {
            if (crvA is null || crvB is null) return new SolveResults();

            // The intersection tolerance is the document tolerance and the overlap tolerance is
            // five times that, so a document tolerance of 0.01 gives 0.05.
            CurveIntersections CCX = Intersection.CurveCurve(crvA, crvB, DocumentTolerance(), (5 * DocumentTolerance()));
            if (CCX is null) return new SolveResults();
            var M = new List<Point3d>(CCX.Count);
            var tA = new List<double>(CCX.Count);
            var tB = new List<double>(CCX.Count);

            // Each event adds exactly one entry to all three lists, and an overlap adds a second,
            // so the lists stay aligned: one point event plus one overlap yields three entries.
            for (int i = 0; i < CCX.Count; i++)
            {
                Interval C = CCX[i].OverlapA;
                Interval D = CCX[i].OverlapB;

                // The reported point is the midpoint of the two curves' points, which can differ
                // by up to the tolerance.
                M.Add(0.5 * (CCX[i].PointA + CCX[i].PointB));
                // The interval start pairs with PointA and PointB; the end pairs with PointA2 and
                // PointB2 below.
                tA.Add(C.T0);
                tB.Add(D.T0);

                if (CCX[i].IsOverlap == true)
                {
                    M.Add(0.5 * (CCX[i].PointA2 + CCX[i].PointB2));
                    tA.Add(C.T1);
                    tB.Add(D.T1);
                }
            }

            return new SolveResults { M = M, A = tA, B = tB };
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Curve crvA = null, crvB = null;
            access.GetData(0, ref crvA);
            access.GetData(1, ref crvB);

            if (InPreSolve)
            {
                // The lambda captures this iteration's curves, and CancelToken lets Grasshopper
                // abandon pending work.
                var task = Task.Run(() => Compute(crvA, crvB), CancelToken);
                TaskList.Add(task);
                return;
            }

            // False means no queued result exists for this iteration, so the solve is done
            // synchronously here.
            if (!GetSolveResults(access, out SolveResults R))
                R = Compute(crvA, crvB);

            // A result built from a null curve or a solve with no events has null lists, so the
            // outputs are left empty rather than set.
            if (R is null || R.A is null) return;

            // Output indices follow the registration order: points, then parameters on A, then on
            // B.
            access.SetDataList(0, R.M);
            access.SetDataList(1, R.A);
            access.SetDataList(2, R.B);
        }

        public override Guid ComponentGuid => new Guid("{84627490-0FB2-4498-8138-AD134EE4CB36}");
        protected override Bitmap Icon => Properties.Resources.CurveCurveIntersection_24x24;
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Carries one iteration's results from Compute to the output pass; M, A and B are
        /// index-aligned.
        /// </summary>
        public class SolveResults
        {
            public List<Point3d> M { get; set; }
            public List<double> A { get; set; }
            public List<double> B { get; set; }
        }
    }
}
