using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Hidden, superseded projection component. It stays registered under its fixed GUID so
    /// documents that already contain it still open.
    /// </summary>
    public class Component_Project_OBSOLETE2 : GH_Component
    {
        public Component_Project_OBSOLETE2() :
            base(
                "Project", "Project",
                "Project an object onto a plane.",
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
                "Projection plane",
                GH_ParamAccess.item
                );

            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Geometry", "G",
                "Projected geometry",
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
            if (!P.IsValid) { return; }

            // The transform is emitted before the geometry check, so it is produced even when the
            // optional geometry input is empty.
            var matrix = new Projection(P);
            DA.SetData(1, matrix);

            if (geo == null) { return; }

            // Works on a copy so the upstream item is left unchanged.
            IGH_GeometricGoo geo1 = geo.DuplicateGeometry();
            geo1 = geo1.Transform(matrix.ToMatrix());
            DA.SetData(0, geo1);
        }

        public override GH_Exposure Exposure
        {
        get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
        get { return new Guid("{9025F4CA-159F-4c54-958B-0AAD379DAE77}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Project_24x24; }
        }
    }
}
