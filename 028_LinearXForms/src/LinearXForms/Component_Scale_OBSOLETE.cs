using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Hidden, superseded uniform scale. Geometry is required here and only geometry is written.
    /// The fixed GUID keeps saved documents loading it.
    /// </summary>
    public class Component_Scale_OBSOLETE : GH_Component
    {
        public Component_Scale_OBSOLETE() :
            base(
                "Scale", "Scale",
                "Scale an object uniformly in all directions.",
                "Transform", "Affine")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Geometry", "G",
                "Base geometry",
                GH_ParamAccess.item);

            pManager.AddPointParameter(
                "Center", "C",
                "Center of scaling",
                GH_ParamAccess.item, Point3d.Origin);

            pManager.AddNumberParameter(
                "Factor", "F",
                "Scaling factor",
                GH_ParamAccess.item, 0.5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Geometry", "G",
                "Scaled geometry",
                GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            Point3d C = Point3d.Unset;
            double F = double.NaN;

            if (!DA.GetData(0, ref geo)) { return; }
            if (!DA.GetData(1, ref C)) { return; }
            if (!DA.GetData(2, ref F)) { return; }

            if (!C.IsValid) { return; }
            if (!RhinoMath.IsValidDouble(F)) { return; }

            // A zero factor collapses everything onto C and gives a matrix with no inverse, so it
            // is reported as an error. Negative factors pass and flip geometry through C.
            if (F == 0)
            {
                this.AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Cannot scale with factor zero");
                return;
            }

            IGH_GeometricGoo geo1 = geo.DuplicateGeometry();
            // Example: with C at the origin and F = 0.5, a point at (4,0,0) moves to (2,0,0).
            Transform matrix = Transform.Scale(C, F);
            geo1 = geo1.Transform(matrix);
            
            DA.SetData(0, geo1);
        }

        public override GH_Exposure Exposure
        {
        get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
        get { return new Guid("{4F0DFAC8-6C61-40ef-AD41-AAD84533F382}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Scale_24x24; }
        }
    }
}
