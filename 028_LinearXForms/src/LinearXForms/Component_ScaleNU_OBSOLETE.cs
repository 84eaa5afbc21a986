using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Hidden, superseded non-uniform scale, kept under its GUID so saved documents still load it.
    /// </summary>
    public class Component_ScaleNU_OBSOLETE : GH_Component
    {
        public Component_ScaleNU_OBSOLETE() :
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
                "X", "X",
                "Scaling factor in {x} direction",
                GH_ParamAccess.item, 1.0);

            pManager.AddNumberParameter(
                "Y", "Y",
                "Scaling factor in {y} direction",
                GH_ParamAccess.item, 1.0);

            pManager.AddNumberParameter(
                "Z", "Z",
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
            Plane P = Plane.Unset;
            double x = double.NaN;
            double y = double.NaN;
            double z = double.NaN;

            // All five inputs are read before any validation. A failed read on any of them,
            // including the geometry, ends the solve with no output.
            if (!DA.GetData(0, ref geo)) { return; }
            if (!DA.GetData(1, ref P)) { return; }
            if (!DA.GetData(2, ref x)) { return; }
            if (!DA.GetData(3, ref y)) { return; }
            if (!DA.GetData(4, ref z)) { return; }

            if (!P.IsValid) { return; }
            if (!RhinoMath.IsValidDouble(x)) { return; }
            if (!RhinoMath.IsValidDouble(y)) { return; }
            if (!RhinoMath.IsValidDouble(z)) { return; }

            IGH_GeometricGoo geo1 = geo.DuplicateGeometry();
            // Factors apply along P's axes about P.Origin. Example: x = 2 moves P.Origin + P.XAxis
            // to P.Origin + 2 * P.XAxis. Defaults of 1.0 give the identity. Zero factors are not
            // rejected and flatten along that axis.
            Transform matrix = Transform.Scale(P, x, y, z);
            geo1 = geo1.Transform(matrix);
                
            DA.SetData(0, geo1);
        }

        public override GH_Exposure Exposure
        {
        get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
        get { return new Guid("{7753FB03-C1F1-4dbe-8557-F01E23AA3B20}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.ScaleNU_24x24; }
        }
    }
}
