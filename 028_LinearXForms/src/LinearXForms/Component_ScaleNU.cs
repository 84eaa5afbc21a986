using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Non-uniform scale along the axes of a base plane. Unlike the uniform scale, zero factors are
    /// accepted and flatten geometry along that axis.
    /// </summary>
    public class Component_ScaleNU : GH_Component
    {
        public Component_ScaleNU() :
            base(
                "Scale NU", "Scale NU",
                "Scale an object with non-uniform factors.",
                "Transform", "Affine")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Geometry", "G",
                "Base geometry",
                GH_ParamAccess.item);

            pManager.AddPlaneParameter(
                "Plane", "P",
                "Base plane",
                GH_ParamAccess.item, Plane.WorldXY);

            pManager.AddNumberParameter(
                "Scale X", "X",
                "Scaling factor in {x} direction",
                GH_ParamAccess.item, 1.0);

            pManager.AddNumberParameter(
                "Scale Y", "Y",
                "Scaling factor in {y} direction",
                GH_ParamAccess.item, 1.0);

            pManager.AddNumberParameter(
                "Scale Z", "Z",
                "Scaling factor in {z} direction",
                GH_ParamAccess.item, 1.0);

            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Geometry", "G",
                "Scaled geometry",
                GH_ParamAccess.item);

            pManager.AddTransformParameter(
               "Transform", "X",
               "Transformation data",
               GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            DA.GetData(0, ref geo);

            Plane P = Plane.Unset;
            if (!DA.GetData(1, ref P)) { return; }
            
            double x = double.NaN;
            if (!DA.GetData(2, ref x)) { return; }

            double y = double.NaN;
            if (!DA.GetData(3, ref y)) { return; }

            double z = double.NaN;
            if (!DA.GetData(4, ref z)) { return; }

            // Validation follows all reads, so a failed read of any factor stops the solve before
            // the plane is checked.
            if (!P.IsValid) { return; }
            if (!RhinoMath.IsValidDouble(x)) { return; }
            if (!RhinoMath.IsValidDouble(y)) { return; }
            if (!RhinoMath.IsValidDouble(z)) { return; }

            // Example: with P = WorldXY, x = 2, y = 1 and z = 0, the point (1,1,1) maps to
            // (2,1,0). Defaults of 1.0 give the identity.
            var matrix = new Scale(P, x, y, z);
            // Output before the geometry check so the transform is available with no geometry
            // connected.
            DA.SetData(1, matrix);
            
            if (geo == null) { return; }
            IGH_GeometricGoo geo1 = geo.DuplicateGeometry();
            geo1 = geo1.Transform(matrix.ToMatrix());
            DA.SetData(0, geo1);
        }

        public override GH_Exposure Exposure
        {
        get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
        get { return new Guid("{290F418A-65EE-406a-A9D0-35699815B512}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.ScaleNU_24x24; }
        }
    }
}
