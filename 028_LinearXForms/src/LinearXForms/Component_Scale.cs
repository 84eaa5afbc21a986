using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    public class Component_Scale : GH_Component, IGH_InitCodeAware
    {
        public Component_Scale() :
            base(
                "Scale", "Scale",
                "Scale an object uniformly in all directions.",
                "Transform", "Affine")
        { }

        /// <summary>
        /// Text typed when placing the component goes to input 2, the Factor.
        /// </summary>
        void IGH_InitCodeAware.SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(2, code);
        }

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

            // Geometry is optional so the component can output the transform alone.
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
            
            Point3d C = Point3d.Unset;
            if (!DA.GetData(1, ref C)) { return; }
            if (!C.IsValid) { return; }
            
            double F = double.NaN;
            if (!DA.GetData(2, ref F)) { return; }
            // Rejects NaN and unset values before any matrix is built.
            if (!RhinoMath.IsValidDouble(F)) { return; }

            // Zero is rejected because it collapses all geometry onto C. Negative factors are
            // allowed and mirror through C.
            if (F == 0)
            {
                this.AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Cannot scale with factor zero");
                return;
            }

            // The plane is world-aligned at C. Because the scale is uniform, only its origin
            // matters. With the default F = 0.5 and C at the origin, (4,0,0) becomes (2,0,0).
            Scale matrix = new Scale(new Plane(C, Vector3d.XAxis, Vector3d.YAxis), F);
            DA.SetData(1, matrix);

            // The transform is already output, so missing geometry ends the solve without losing
            // it.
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
        get { return new Guid("{4D2A06BD-4B0F-4c65-9EE0-4220E4C01703}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Scale_24x24; }
        }
    }
}
