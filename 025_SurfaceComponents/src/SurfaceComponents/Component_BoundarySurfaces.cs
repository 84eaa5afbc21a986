/*
 * Grasshopper component that fills boundary curves with planar Breps, running the work on
 * background tasks when Grasshopper asks for them. In the pre-solve pass, SolveInstance reads the
 * curves through GetData and queues Compute on a task. In the next pass it collects that task's
 * result, or reads and computes inline when no result is stored. Compute takes a shortcut for a
 * single curve that ToPolyline accepts as a closed, planar, convex three- or four-sided polyline,
 * building the Brep from its corners; otherwise it hands all curves to Brep.CreatePlanarBreps.
 */
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Geometry.ConvexHull;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rhino.Collections;

namespace SurfaceComponents.SurfaceComponents
{

    public class Component_BoundarySurfaces : GH_TaskCapableComponent<Brep[]>
    {
        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.PlanarSrf_24x24;
            }
        }

        public Component_BoundarySurfaces() : base("Boundary Surfaces", "Boundary", "Create planar surfaces from a collection of boundary edge curves.", "Surface", "Freeform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Boundary curves", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "S", "Resulting boundary surfaces", GH_ParamAccess.list);
        }

        /// <summary>
        /// Returns null when there are no edges. Every other result comes from RhinoCommon and may
        /// itself be null, which SolveInstance reports as a warning.
        /// </summary>
        private Brep[] Compute(CurveList edges)
        {
            // No edges set
            if (edges.Count == 0)
            {
                return null;
            }
            else if (edges.Count == 1 && ToPolyline(edges[0]) is Polyline ptls)
            {
                // Try to use faster corner surface functions if we can
                if (ptls.SegmentCount == 3 && Brep.CreateFromCornerPoints(ptls[0], ptls[1], ptls[2], DocumentTolerance()) is Brep trisrf)
                {
                    return new Brep[] { trisrf };
                }
                else if (ptls.SegmentCount == 4 && Brep.CreateFromCornerPoints(ptls[0], ptls[1], ptls[2], ptls[3], DocumentTolerance()) is Brep quadsrf)
                {
                    return new Brep[] { quadsrf };
                }
            }

            return Brep.CreatePlanarBreps(edges, DocumentTolerance());
        }

        /// <summary>
        /// Every failure returns null: a failed read, a null or empty list, or a list whose entries
        /// are all null. Null items mixed with valid ones are skipped.
        /// </summary>
        private CurveList GetData(IGH_DataAccess access)
        {
            var ghc = new List<GH_Curve>();
            if (!access.GetDataList(0, ghc))
            {
                return default;
            }
            else if (ghc == null)
            {
                return default;
            }
            else if (ghc.Count == 0)
            {
                return default;
            }
            else
            {
                var raw = new CurveList();
                foreach (GH_Curve c in ghc)
                {
                    if (c is not null && c.Value is not null)
                    {
                        raw.Add(c.Value);
                    }
                }

                if (raw.Count == 0)
                {
                    // This is the only case that warns, because the input held entries but none of
                    // them carried a curve.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "All curves failed to load");
                    return null;
                }
                else
                {
                    return raw;
                }
            }
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            // Grasshopper calls SolveInstance once in a pre-solve pass to gather tasks, then again
            // per iteration to collect their results.
            if (InPreSolve)
            {
                var crvs = GetData(access);
                Task<Brep[]> rhinotask = null;
                if (crvs is not null)
                {
                    rhinotask = Task.Run(() => Compute(crvs), CancelToken);
                }

                // A null task is still added, so each iteration holds exactly one slot in
                // TaskList.
                TaskList.Add(rhinotask);
            }
            else
            {
                Brep[] srflist = default;
                // False means there is no stored result for this iteration, for example when tasks
                // are not in use. The curves are then read and computed here on the calling
                // thread.
                if (!GetSolveResults(access, out srflist))
                {
                    var crvs = GetData(access);
                    if (crvs is null)
                    {
                        return;
                    }

                    srflist = Compute(crvs);
                }

                // A null array here comes from Compute or from the stored task result, and nothing
                // is output in that case.
                if (srflist is null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Planar surface routine returned no results");
                }
                else
                {
                    access.SetDataList(0, srflist);
                }
            }
        }

        // Returns the curve as a closed, convex polyline with three or four segments, or null
        private Polyline ToPolyline(Curve curve)
        {
            if (curve is null)
            {
                return default;
            }

            // Check if the curve is planar
            var plane = Plane.WorldXY;
            // Twice the document tolerance is allowed so that slightly uneven curves still count
            // as planar. The fitted plane is used below for the projection and for 2D hull
            // coordinates.
            if (!curve.TryGetPlane(out plane, 2.0D * DocumentTolerance()))
            {
                return default;
            }

            // Check if the curve is set is already polyline
            var ptls = default(Polyline);
            // TryGetPolyline fails for curves that are not built from straight segments, such as
            // arcs, and those curves take the general path.
            if (!curve.TryGetPolyline(out ptls))
            {
                return default;
            }

            if (!ptls.IsClosed)
            {
                return default;
            }

            // Transform and reduce the curve
            ptls.Transform(Transform.PlanarProjection(plane));
            // Merging nearly collinear segments lets a square drawn with an extra vertex mid-edge
            // drop from 5 segments to 4 and still take the shortcut.
            ptls.ReduceSegments(0.1D * DocumentTolerance());

            // Check the segment count
            if (ptls.SegmentCount < 3)
            {
                return default;
            }
            else if (ptls.SegmentCount > 4)
            {
                return default;
            }

            // Using the convex hull handles the majority of non planar or inconsistent curves

            // Compute the convex hull
            var hullIndices = new List<int>();
            var nodes = new Node2List();

            int i = 0;
            // Count - 2 skips the closing point that repeats the first. A quad has 5 points, so
            // indices 0 to 3 are used.
            int loopTo = checked(ptls.Count - 2);
            for (i = 0; i <= loopTo; i++)
            {
                var u = 0.0D;
                var v = 0.0D;
                // Plane parameters u and v give each vertex 2D coordinates in the curve's own
                // plane, which the hull solver works with.
                plane.ClosestParameter(ptls[i], out u, out v);
                nodes.Append(new Node2(u, v));
            }

            if (!Grasshopper.Kernel.Geometry.ConvexHull.Solver.Compute(nodes, hullIndices))
            {
                return default;
            }
            else if (hullIndices.Count != ptls.SegmentCount)
            {
                return default;
            }

            // Done! :)
            return ptls;
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{D51E9B65-AA4E-4fd6-976C-CEF35D421D05}");
            }
        }

        public override IEnumerable<string> Keywords
        {
            get
            {
                return new string[] { "Planar", "Srf" };
            }
        }
    }
}
