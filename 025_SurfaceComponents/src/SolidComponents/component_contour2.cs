/*
 * Contours a Brep, surface or mesh at planes parallel to a base plane and puts each section's
 * curves in its own branch. The planes are placed either at explicit offsets or at running sums of
 * distances. Sectioning is delegated to Component_Contour1.Contour, and branch paths are built the
 * same way as in that component: drop the first input path element, append the iteration, then
 * append the section index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;
using SurfaceComponents.My.Resources;


namespace SurfaceComponents.SolidComponents
{
    public class Component_Contour2 : GH_Component
    {
        public Component_Contour2()
          : base("Contour (ex)", "Contour", "Create a set of Brep or Mesh contours", "Intersect", "Mathematical")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get {return Resources.Contour2_24x24;}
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
            get { return new Guid("{246CDA78-5E88-4087-BA09-AE082BBC4AF8}"); }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Shape", "S", "Brep or Mesh to contour", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Base plane for contours", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Offsets", "O", "Contour offsets from base plane (if omitted, you must specify distances instead)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Distances", "D", "Distances between contours (if omitted, you must specify offset instead)", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Contours", "C", "Resulting contours (grouped by section)", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo shape = null;
            var plane = Plane.Unset;
            var offsets = new List<double>();
            var distances = new List<double>();
            if (!DA.GetData(0, ref shape)) return;
            if (!DA.GetData(1, ref plane)) return;
            DA.GetDataList(2, offsets);
            DA.GetDataList(3, distances);
            // A plane read from the input can still be invalid, in which case nothing is output.
            if (!plane.IsValid) { return; }

            // We must have either distances or offsets
            if (offsets.Count == 0 & distances.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "You either have to specify Distances or Offsets");
                return;
            }
            var tree = new GH_Structure<GH_Curve>();
            var target = DA.ParameterTargetPath(0);
            target = target.AppendElement(DA.Iteration);
            target = target.CullFirstElement();
            // Offsets take precedence; distances are read only when no offsets are given.
            if (offsets.Count > 0)
            {
                for (int i = 0, loopTo = unchecked(offsets.Count) - 1; i <= loopTo; i += 1)
                {
                    var p = plane;
                    // Each offset moves the base origin along the plane normal and keeps the
                    // orientation. Offsets need not be sorted, and branch i holds the section at
                    // offsets[i].
                    p.Origin = plane.Origin + (offsets[i] * plane.Normal);
                    var curves = Component_Contour1.Contour(shape, p);
                    // Empty sections are appended as empty lists rather than skipped as in the
                    // stepped contour.
                    if (curves == null) { curves = new List<GH_Curve>(); }
                    tree.AppendRange(curves, target.AppendElement(i));
                }
            }
            else
            {
                double disp = 0d;

            
                // Distances
                for (int i = 0, loopTo2 = unchecked(distances.Count) - 1; i <= loopTo2; i += 1)
                {
                    // Distances accumulate, so the first plane sits one distance from the base
                    // plane, not on it. For example, distances 1, 2 and 3 give planes at 1, 3 and
                    // 6.
                    disp += distances[i];
                    var p = plane;
                    p.Origin = plane.Origin + (disp * plane.Normal);
                    var curves = Component_Contour1.Contour(shape, p);
                    if (curves == null) { curves = new List<GH_Curve>(); }
                    tree.AppendRange(curves, target.AppendElement(i));
                }
            }

            // Output
            DA.SetDataTree(0, tree);
        }
    }
}
