/*
 * Slices a Brep, surface or mesh with a stack of parallel planes spaced a fixed distance along a
 * direction, and returns one tree branch of curves per section. Compute checks the inputs and
 * walks a plane down from the start point until it lies below the shape's bounding box. It then
 * steps the plane up one distance at a time until it passes above the box, contouring each plane
 * either in parallel tasks or in sequence. IsSectionPlane classifies each plane against the box
 * corners, and the static Contour overloads dispatch on geometry type and turn intersection
 * results into Grasshopper curves; the other contour components reuse both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using SurfaceComponents.My.Resources;


namespace SurfaceComponents.SolidComponents
{
    public class Component_Contour1 : GH_TaskCapableComponent<GH_Structure<GH_Curve>>
    {

        public class SolveResults
        {
            GH_Structure<GH_Curve> _Contours;
            public GH_Structure<GH_Curve> Contours
            {
                get { return _Contours; }
                set { _Contours = value; }
            }
        }

        /// <summary>
        /// Initializes a new instance of the Component_Contour1 class.
        /// </summary>
        public Component_Contour1()
          : base("Contour", "Contour", "Create a set of Brep or Mesh contours", "Intersect", "Mathematical")
        {
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get {return Resources.Contour_24x24;}
        }

        /// <summary>
        /// Exposure overrides.
        /// Exposure controls where the component shows up in the Grasshopper user interface.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{3B112FB6-3EBA-42d2-BA75-0F903C18FAAB}"); }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Shape", "S", "Brep or Mesh to contour", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P", "Contour start point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("Direction", "N", "Contour normal direction", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddNumberParameter("Distance", "D", "Distance between contours", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Contours", "C", "Resulting contours (grouped by section)", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Builds the contour tree for one solution, or returns null after any invalid input.
        /// target is the path of the shape input and iteration the solution index; both are used to
        /// name the output branches.
        /// </summary>
        private GH_Structure<GH_Curve> Compute(IGH_GeometricGoo shape, Point3d start, Vector3d normal, double offset, GH_Path target, int iteration)
        {
            if (!start.IsValid) { return null; }
            if (!normal.IsValid) { return null; }
            if (!RhinoMath.IsValidDouble(offset)) { return null; }

            // 0 length normals are not allowed.
            if (normal.IsTiny()) 
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Normal direction vector cannot be zero-length");
                return null;
            };

            var tol = GH_Component.DocumentTolerance();
            if (Math.Abs(offset) < tol)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Contour distance must be larger than the document absolute tolerance");
                return null;
            }

            // Ensure that offset are along the normal direction.
            if (offset < 0)
            {
                // A negative distance flips the normal so the loops below always step by a
                // positive amount. For example, D = -2 with N = +Z becomes D = 2 with N = -Z,
                // which gives the same set of planes.
                offset = Math.Abs(offset);
                normal.Reverse();
            }

            // Unit length makes i * offset * normal a true distance of i times offset.
            normal.Unitize();
            // The box is used only to decide whether a plane lies below, across or above the
            // shape.
            var box = shape.Boundingbox;

            // Contour iteratively, until we are above the shape.
            var tree = new GH_Structure<GH_Curve>();
            // The branch prefix appends the solution index and then drops the first element of the
            // input path. For example, path {0;1} in iteration 3 becomes {1;3}, and sections then
            // get {1;3;0}, {1;3;1} and so on.
            target = target.AppendElement(iteration);
            target = target.CullFirstElement();
            Plane plane = new Plane(start, normal);

            // Downshift by offset until we're below the shape.
            for (int i = 0; i < int.MaxValue; i++)
            {
                // Steps the plane back by whole multiples of the distance until every box corner
                // is on its positive side or on it, so the first plane is at or below the shape
                // and still on the grid through start. With start at z=5, distance 2 and a box
                // from z=3 to 7, the plane at 5 is Valid, and the plane at 3 touches the bottom
                // and already counts as TooLow, so the loop stops there.
                if (IsSectionPlane(plane, box) == PlaneSection.TooLow)
                    break;

                plane = new Plane(start - (i * offset * normal), normal);
            }
            // start now holds the lowest plane's origin, and all later planes are measured upward
            // from it.
            start = plane.Origin;

            // The flag stays false until a section yields curves, so empty sections before the
            // first hit get no branch. j counts the branches actually written, so the first filled
            // section goes to index 0.
            bool @start_contouring_with_data = false;
            int j = -1;
            if (UseTasks)
            {
                // start a parallel task for each plane along the normal direction.
                var tasks = new List<Task<List<GH_Curve>>>();
                for (int i = 0; i < int.MaxValue; i++)
                {
                    var p = new Plane(start + (i * offset * normal), normal);
                    // Planes are generated upward until one has the whole box on its negative side
                    // or on it. In the z=3 to 7 example with distance 2, the planes at 3 and 5 are
                    // contoured, and the plane at 7 touches the top and ends the loop.
                    if (IsSectionPlane(p, box) == PlaneSection.TooHigh)
                        break;
                    // p is declared inside the loop, so each lambda captures its own plane rather
                    // than the last one built.
                    var task = Task.Run(() => Contour(shape, p), CancelToken);
                    tasks.Add(task);
                }

                // Take results out of the tasks and distribute into the separate branches in the tree.
                for (int iTask = 0; iTask <= tasks.Count - 1; iTask++)
                {
                    // Results are read in plane order, so branch indices follow height whatever
                    // order the tasks finish in. Result blocks until that task completes.
                    var contours = tasks[iTask].Result;
                    // A null result, from a null shape, an invalid plane or no intersection
                    // output, is treated as an empty section.
                    if (contours == null) { contours = new List<GH_Curve>(); }
                    // Leading empty sections are skipped. Once data has started, empty sections
                    // still take a branch index, so indices keep matching the plane spacing.
                    if (contours.Count == 0 & !@start_contouring_with_data) { continue; }

                    j += 1;
                    tree.AppendRange(contours, target.AppendElement(j));
                    @start_contouring_with_data = true;
                }

            }
            else
            {
                // Contour mesh iteratively.
                for (int i = 0; i < int.MaxValue; i++)
                {
                    var p = new Plane(start + (i * offset * normal), normal);
                    if (IsSectionPlane(p, box) == PlaneSection.TooHigh)
                        break;

                    // Same per-plane handling as the task branch, run one plane at a time on this
                    // thread.
                    var contours = Contour(shape, p);
                    if (contours == null) { contours = new List<GH_Curve>(); }
                    if (contours.Count == 0 & !@start_contouring_with_data) { continue; }

                    j += 1;
                    tree.AppendRange(contours, target.AppendElement(j));
                    @start_contouring_with_data = true;
                }

            }


            //' Remove all branches with no contours

            for (int i = tree.PathCount - 1; i >= 0; i -= 1)
            {
                // Walks the paths from last to first and removes null or empty branches, stopping
                // at the first non-empty one. Only trailing empties are dropped; empties between
                // filled sections stay.
                if (tree.Branches[i] == null)
                {
                    tree.RemovePath(tree.Paths[i]);
                }
                else if (tree.Branches[i].Count == 0)
                {
                    tree.RemovePath(tree.Paths[i]);
                }
                else
                {
                    break;
                }

            }
            return tree;
        }

        /// <summary>
        /// Does work only outside the pre-solve pass. A result from GetSolveResults is used if one
        /// exists; otherwise the four inputs are read and Compute runs here. A null from Compute
        /// leaves the output unset.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!InPreSolve)
            {
                GH_Structure<GH_Curve> output = null;
                if (!GetSolveResults(DA, out output))
                {
                    IGH_GeometricGoo shape = null;
                    var start = Point3d.Unset;
                    var normal = Vector3d.Unset;
                    var offset = double.NaN;

                    if (!DA.GetData(0, ref shape)) return;
                    if (!DA.GetData(1, ref start)) return;
                    if (!DA.GetData(2, ref normal)) return;
                    if (!DA.GetData(3, ref offset)) return;

                    // Path of the shape input for this iteration, passed to Compute to build
                    // branch paths.
                    var target = DA.ParameterTargetPath(0);
                    output = Compute(shape, start, normal, offset, target, DA.Iteration);

                }
                if (output != null)
                    DA.SetDataTree(0, output);
            }
        }

        /// <summary>
        /// Contour a Brep or Mesh input shape
        /// </summary>
        public static List<GH_Curve> Contour(IGH_GeometricGoo shape, Plane plane)
        {
            // Returns null for a null shape or an invalid plane; the callers shown treat null as
            // an empty section.
            if (shape == null) { return null; }
            if (!plane.IsValid) { return null; }

            // If the shape is a brep or mesh (explicit types), send it to specific methods:
            if (shape is GH_Brep) return Contour(((GH_Brep)shape).Value, plane);
            if (shape is GH_Surface) return Contour(Brep.CreateFromSurface(((GH_Surface)shape).Value), plane);
            if (shape is GH_Mesh) return Contour((((GH_Mesh)shape).Value), plane);

            // Other geometry is tried as a Brep first and then as a mesh, each with
            // GH_Conversion.Both so primary and secondary conversions are allowed. Anything that
            // converts to neither throws.
            Brep brep = null;
            if (GH_Convert.ToBrep(shape, ref brep, GH_Conversion.Both))
                return Contour(brep, plane);

            Mesh mesh = null;
            if (GH_Convert.ToMesh(shape, ref mesh, GH_Conversion.Both))
                return Contour(mesh, plane);

            // When thrown inside a task, this surfaces as an AggregateException when Compute reads
            // Result.
            throw new InvalidOperationException("Shape must be a Mesh or a Brep");
        }

        /// <summary>
        /// Contour a brep input shape
        /// </summary>
        static List<GH_Curve> Contour(Brep brep, Plane plane)
        {
            // Make intersection
            Curve[] crv = null;
            Point3d[] pt = null;
            var tol = GH_Component.DocumentTolerance();
            // Curves are cut at the document tolerance; the point output of the intersection is
            // not used.
            Rhino.Geometry.Intersect.Intersection.BrepPlane(brep, plane, tol, out crv, out pt);
            if (crv == null) { return null; }
            // Joining at the same tolerance merges segments that meet, so pieces cut from adjacent
            // faces come back as fewer, longer curves.
            crv = Curve.JoinCurves(crv, tol);

            // Convert from RhinoCommon curves to Grasshopper curves
            var curves = new List<GH_Curve>();
            foreach (Curve c in crv)
            {
                curves.Add(new GH_Curve(c));
            }
            return curves;
        }

        /// <summary>
        /// Contour a mesh input shape
        /// </summary>
        static List<GH_Curve> Contour(Mesh mesh, Plane plane)
        {
            // Each returned polyline becomes a PolylineCurve; a null result is passed on as null.
            var output = Intersection.MeshPlane(mesh, plane);
            if (output == null) { return null; }

            // Convert from polylines to Grasshopper curves
            var curves = new List<GH_Curve>();
            for (int i = 0, loopTo = unchecked(output.Length) - 1; i <= loopTo; i += 1)
            {
                curves.Add(new GH_Curve(new PolylineCurve(output[i])));
            }
            return curves;
        }

        /// <summary>
        /// Classifies a plane by the signed distance of the eight box corners along its normal.
        /// Corners on both sides, or all on the plane, give Valid; only positive or zero distances
        /// give TooLow, meaning the box is above the plane; only negative or zero give TooHigh. For
        /// a box from z=0 to 10 and a +Z plane, z=5 is Valid, z=0 is TooLow and z=10 is TooHigh.
        /// </summary>
        public static PlaneSection IsSectionPlane(Plane plane, BoundingBox box)
        {
            bool plus = false, minus = false;
            foreach (Point3d p in box.GetCorners())
            {
                var d = plane.DistanceTo(p);
                if (d < 0){
                    minus = true;
                }
                else if (d > 0){
                    plus= true;
                }
            }
            if (minus == true){
                if (plus== true){
                    return PlaneSection.Valid;
                }
                else{
                    return PlaneSection.TooHigh;
                }
            }
            else if (plus== true){
                return PlaneSection.TooLow;
            }
            else{
                return PlaneSection.Valid;
            }

        }
    }


}
