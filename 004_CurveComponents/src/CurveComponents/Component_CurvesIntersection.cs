/*
 * Intersects every unordered pair of curves in a list and outputs one flat row per intersection
 * point. Each row holds the point, the indices of the two curves and the parameter on each curve.
 * When UseTasks is set, all pairwise intersections are started as tasks first. The results are
 * then read back in the same pair order, so the n-th task always belongs to the n-th pair visited.
 * Otherwise each pair is solved inline. Null curves are skipped but keep their index, so reported
 * indices always refer to positions in the input list.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CurveComponents
{
    public class Component_CurvesIntersection : GH_TaskCapableComponent<object>
    {
        /// <summary>
        /// Initializes a new instance of the Component_CurvesIntersection class.
        /// </summary>
        public Component_CurvesIntersection()
          : base("Multiple Curves", "MCX", "Solve intersection events for multiple curves.", "Intersect", "Physical")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves to intersect", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection events", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Index A", "iA", "Index of first intersection curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Index B", "iB", "Index of second intersection curve", GH_ParamAccess.list);
            pManager.AddNumberParameter("Param A", "tA", "Parameter on first curve", GH_ParamAccess.list);
            pManager.AddNumberParameter("Param B", "tB", "Parameter on second curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // This component does nothing in the pre-solve pass and instead runs its own tasks
            // inside the main solve.
            if (InPreSolve)
                return;

            var crvs = new List<Curve>();
            if (!DA.GetDataList(0, crvs))
                return;

            var pts = new List<Point3d>();
            var idxA = new List<int>();
            var idxB = new List<int>();
            var tA = new List<double>();
            var tB = new List<double>();

            List<Task<CurveIntersections>> tasks = null;
            if (UseTasks)
            {
                // Count squared is an upper bound on the number of pairs. For n curves only
                // n(n-1)/2 tasks are added, for example 3 for 3 curves.
                tasks = new List<Task<CurveIntersections>>(crvs.Count * crvs.Count);
                // The tolerance is read once on this thread and captured by every task.
                var doc_tol = DocumentTolerance();
                for (int i = 0; i < (crvs.Count - 1); i++)
                {
                    if (crvs[i] == null)
                        continue;
                    // j starts at i + 1, so each pair is visited once and no curve is paired with
                    // itself.
                    for (int j = i + 1; j < crvs.Count; j++)
                    {
                        if (crvs[j] == null)
                            continue;
                        // Locals are copied for the lambda so each task captures its own pair
                        // instead of the shared loop variables.
                        Curve crv_a = crvs[i];
                        Curve crv_b = crvs[j];
                        tasks.Add(Task.Run(() => Intersection.CurveCurve(crv_a, crv_b, doc_tol, 5.0 * doc_tol)));
                    }
                }
            }

            int ti = 0;
            // This loop repeats the task loop's skips and order exactly. ti advances only for
            // pairs that got a task, so a change to either loop breaks the match. With an empty
            // list or a single curve, neither loop runs and empty lists are output.
            for (int i = 0; i < (crvs.Count - 1); i++)
            {
                if (crvs[i] == null)
                    continue;
                for (int j = i + 1; j < crvs.Count; j++)
                {
                    if (crvs[j] == null)
                        continue;
                    CurveIntersections events = null;
                    if (tasks != null)
                    {
                        // Blocks until this pair's task has finished.
                        events = tasks[ti++].Result;
                    }
                    else
                    {
                        // Same tolerances as the task path: document tolerance, and five times
                        // that for overlaps.
                        events = Intersection.CurveCurve(crvs[i], crvs[j], DocumentTolerance(), 5.0 * DocumentTolerance());
                    }
                    if (events != null && events.Count != 0)
                    {
                        var p = new List<Point3d>(events.Count);
                        var a = new List<double>(events.Count);
                        var b = new List<double>(events.Count);
                        for (int k = 0; k < events.Count; k++)
                        {
                            var overlap_a = events[k].OverlapA;
                            var overlap_b = events[k].OverlapB;
                            // Each point is the midpoint of the event's locations on the two
                            // curves, which can be up to the tolerance apart.
                            p.Add(0.5 * (events[k].PointA + events[k].PointB));
                            // T0 of each overlap interval is used as the parameter for every
                            // event; for an overlap, T1 gives the second row.
                            a.Add(overlap_a.T0);
                            b.Add(overlap_b.T0);
                            if (events[k].IsOverlap)
                            {
                                p.Add(0.5 * (events[k].PointA2 + events[k].PointB2));
                                a.Add(overlap_a.T1);
                                b.Add(overlap_b.T1);
                            }
                        }
                        // Every row from this pair is tagged with i and j. For example, inputs [A,
                        // null, B] give rows with iA = 0 and iB = 2.
                        for (int k = 0; k < p.Count; k++)
                        {
                            pts.Add(p[k]);
                            idxA.Add(i);
                            idxB.Add(j);
                            tA.Add(a[k]);
                            tB.Add(b[k]);
                        }
                    }
                }
            }

            DA.SetDataList(0, pts);
            DA.SetDataList(1, idxA);
            DA.SetDataList(2, idxB);
            DA.SetDataList(3, tA);
            DA.SetDataList(4, tB);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.CurveCurveIntersection2_24x24;

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{931E6030-CCB3-4a7b-A89A-99DCCE8770CD}");
    }
}
