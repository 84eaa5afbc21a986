/*
 * Finds where a curve crosses a stack of parallel planes spaced a fixed distance along a
 * direction. It outputs the crossing points and their curve parameters as two trees with matching
 * paths, one branch per plane. SolveInstance repeats the input checks and plane stepping of
 * Component_Contour1.Compute, uses that class's IsSectionPlane against the curve's bounding box,
 * and calls the static Contour here for each plane. Leading planes that miss the curve get no
 * branch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using SurfaceComponents.My;

namespace SurfaceComponents.SolidComponents
{

    public class Component_CurveContour1 : GH_Component
    {
        public Component_CurveContour1() : base("Contour", "Contour", "Create a set of Curve contours", "Curve", "Division")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get {
                return My.Resources.Resources.CurveContour_24x24;
            }
        }

        /// <summary>
        /// Exposure overrides.
        /// Exposure controls where the component shows up in the Grasshopper user interface.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary | GH_Exposure.obscure; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get {
                return new System.Guid("{88CFF285-7F5E-41b3-96D5-9588FF9A52B1}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to contour", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P", "Contour start point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("Direction", "N", "Contour normal direction", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddNumberParameter("Distance", "D", "Distance between contours", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Contours", "C", "Resulting contour points (grouped by section)", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Parameters", "t", "Curve parameters for all contour points", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve curve = null;
            var start = Point3d.Unset;
            var normal = Vector3d.Unset;
            var offset = double.NaN;
            if (!DA.GetData(0, ref curve)) return;
            if (!DA.GetData(1, ref start)) return;
            if (!DA.GetData(2, ref normal)) return;
            if (!DA.GetData(3, ref offset)) return;
            // Invalid values end the solution without a message; the zero-length and tolerance
            // checks below do warn.
            if (!start.IsValid) { return; }
            if (!normal.IsValid) { return; }
            if (!RhinoMath.IsValidDouble(offset)) { return; }

            // 0 length normals are not allowed.
            if (normal.IsTiny())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Normal direction vector cannot be zero-length");
                return;
            }
            ;
            var tol = GH_Component.DocumentTolerance();
            if (Math.Abs(offset) < tol)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Contour distance must be larger than the document absolute tolerance");
                return;
            }

            // Ensure that offset are along the normal direction.
            if (offset < 0)
            {
                // Flipping the normal for a negative distance keeps every later step positive
                // while producing the same planes.
                offset = Math.Abs(offset);
                normal.Reverse();
            }

            normal.Unitize();
            // Accurate box (true), so planes are classified against the curve itself rather than
            // an estimate.
            var box = curve.GetBoundingBox(true);

            // Contour iteratively, until we are above the shape.
            var ctree = new GH_Structure<GH_Point>();
            var ntree = new GH_Structure<GH_Number>();
            var target = DA.ParameterTargetPath(0);
            // Same path scheme as the solid contour: input path {0;1} in iteration 3 becomes
            // {1;3}, and plane j is then written to {1;3;j}.
            target = target.AppendElement(DA.Iteration);
            target = target.CullFirstElement();
            Plane plane = new Plane(start, normal);

            // Downshift by offset until we're below the shape.
            for (int i = 0; i < int.MaxValue; i++)
            {
                // Steps down by whole distances until the box lies entirely on the positive side
                // of the plane or touches it.
                if (Component_Contour1.IsSectionPlane(plane, box) == PlaneSection.TooLow)
                    break;

                plane = new Plane(start - (i * offset * normal), normal);
            }
            start = plane.Origin;

            bool @start_contouring_with_data = false;
            int j = -1;
            for (int i = 0; i < int.MaxValue; i++)
            {
                var p = new Plane(start + (i * offset * normal), normal);
                // Stops at the first plane with the whole box on its negative side or on it.
                if (Component_Contour1.IsSectionPlane(p, box) == PlaneSection.TooHigh)
                    break;

                // Both lists are reset to null for each plane. Contour replaces them only when
                // there is at least one intersection, so null here means the plane missed the
                // curve.
                List<GH_Point> points=null;
                List<GH_Number> parameters=null;
                                    Contour(curve, p, ref points, ref parameters);
                    if (points == null) { points = new List<GH_Point>(); }
                    if (parameters == null) { parameters = new List<GH_Number>(); }
                    // Leading misses are skipped. After the first hit, empty planes still get
                    // branches at the same index in both trees.
                    if (points.Count == 0 & !@start_contouring_with_data) { continue; }

                    j += 1;
                    ctree.AppendRange(points, target.AppendElement(j));
                    ntree.AppendRange(parameters, target.AppendElement(j));
                    @start_contouring_with_data = true;
            
            }


            //' Remove all branches with no contours

            for (int i = ctree.PathCount - 1; i >= 0; i -= 1)
            {
                // Trailing empty branches of the point tree are removed by walking its paths
                // backward and stopping at the first non-empty one.
                if (ctree.Branches[i] == null)
                {
                    ctree.RemovePath(ctree.Paths[i]);
                }
                else if (ctree.Branches[i].Count == 0)
                {
                    ctree.RemovePath(ctree.Paths[i]);
                }
                else
                {
                    break;
                }

            }

            // Output
            DA.SetDataTree(0, ctree);
            DA.SetDataTree(1, ntree);
        }

        /// <summary>
        /// Intersects the curve with the plane at the document tolerance. When there is at least
        /// one event, both lists are replaced with new ones holding each event's PointA and
        /// ParameterA in the order the intersection returns them; with no event the lists are left
        /// as passed. An overlap event contributes only its start point and parameter.
        /// </summary>
        public static void Contour(Curve curve, Plane plane, ref List<GH_Point> points, ref List<GH_Number> @params)
        {
            var ccx = Intersection.CurvePlane(curve, plane, GH_Component.DocumentTolerance());
            if (ccx != null && ccx.Count != 0)
            {
                points = new List<GH_Point>();
                @params = new List<GH_Number>();
                foreach (IntersectionEvent x in ccx)
                {
                    points.Add(new GH_Point(x.PointA));
                    @params.Add(new GH_Number(x.ParameterA));
                }
            }
        }
    }
}
