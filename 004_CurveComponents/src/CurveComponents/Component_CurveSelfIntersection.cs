/*
 * Finds where a curve crosses or overlaps itself and outputs the locations together with the curve
 * parameters, sorted by parameter. When tasks are in use, the pre-solve pass reads each curve on
 * the main thread and starts Compute on a background task. The following pass collects those
 * results through GetSolveResults. Without tasks, Compute runs directly during the normal pass.
 * SolveResults carries the sorted point and parameter arrays between the two passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents
{
    public class Component_CurveSelfIntersection : GH_TaskCapableComponent<Component_CurveSelfIntersection.SolveResults>
    {
        /// <summary>
        /// Initializes a new instance of the Component_CurveSelfIntersection class.
        /// </summary>
        public Component_CurveSelfIntersection()
          : base("Curve | Self", "CX", "Solve all self intersection events for a curve.", "Intersect", "Physical")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve for self-intersections", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection events", GH_ParamAccess.list);
            pManager.AddNumberParameter("Params", "t", "Parameters on curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Container passed from a task to the output phase. P[i] is the point at parameter T[i].
        /// </summary>
        public class SolveResults
        {
            public Point3d[] P { get; set; }
            public double[] T { get; set; }
        }

        /// <summary>
        /// Builds the arrays for one curve. Each point event adds both of its locations and
        /// parameters, and each overlap adds its two start and two end points with the start and
        /// end parameters of both overlap intervals. If there are no events, or the solver returns
        /// null, the result holds two empty arrays instead of null.
        /// </summary>
        private SolveResults Compute(Curve crv)
        {
            List<Point3d> pts = new List<Point3d>();
            List<double> t = new List<double>();

            CurveIntersections events = Intersection.CurveSelf(crv, GH_Component.DocumentTolerance());
            if (events != null && events.Count > 0)
            {
                for (int i = 0; i < events.Count; i++)
                {
                    if (events[i].IsPoint)
                    {
                        pts.Add(events[i].PointA);
                        pts.Add(events[i].PointB);
                        t.Add(events[i].ParameterA);
                        t.Add(events[i].ParameterB);
                    }
                    else
                    {
                        pts.Add(events[i].PointA);
                        pts.Add(events[i].PointA2);
                        pts.Add(events[i].PointB);
                        pts.Add(events[i].PointB2);
                        t.Add(events[i].OverlapA.T0);
                        t.Add(events[i].OverlapA.T1);
                        t.Add(events[i].OverlapB.T0);
                        t.Add(events[i].OverlapB.T1);
                    }
                }
            }

            var pt_array = pts.ToArray();
            var t_array = t.ToArray();
            // Sorts the parameters ascending and reorders the points to match. For example,
            // entries (t 0.7, P1), (t 0.2, P2) become T = [0.2, 0.7] and P = [P2, P1].
            Array.Sort(t_array, pt_array);

            return new SolveResults
            {
                P = pt_array,
                T = t_array
            };
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // First pass: reads input on the main thread and queues the calculation without
            // writing outputs.
            if (InPreSolve)
            {
                // Gather unmanaged input data on main thread.
                Curve crv = null;
                Task<SolveResults> task_solve = null;
                if (DA.GetData(0, ref crv))
                {
                    // The curve is captured by the lambda. The cancel token lets Grasshopper stop
                    // the task if the solution is abandoned.
                    task_solve = Task.Run(() => Compute(crv), CancelToken);
                }
                // A null task is added even when no curve was read, so each iteration still gets
                // its own slot in the task list.
                this.TaskList.Add(task_solve);
            }
            else
            {
                // If no task result exists for this iteration, the input is read again here and
                // solved synchronously on the current thread.
                if (!GetSolveResults(DA, out SolveResults results))
                {
                    // Input extraction started here.
                    Curve crv = null;
                    if (!DA.GetData(0, ref crv)) { return; }
                    // Input extraction finished here.
                    results = Compute(crv);
                }

                // A null result, as from a null task, leaves the outputs empty.
                if (results != null)
                {
                    DA.SetDataList(0, results.P);
                    DA.SetDataList(1, results.T);
                }
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.CurveSelfIntersection_24x24;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{0991AC99-6A0B-47a9-B07D-DD510CA57F0F}");
    }
}
