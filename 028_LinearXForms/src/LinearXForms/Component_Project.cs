using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Orthogonal projection onto a plane. Unlike the hidden variant it takes generic input, so
    /// vectors can be projected as well as geometry.
    /// </summary>
    public class Component_Project : GH_Component
    {
        public Component_Project() :
            base(
                "Project", "Project",
                "Project an object onto a plane.",
                "Transform", "Affine")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Geometry", "G",
                "Geometry to project",
                GH_ParamAccess.item);

            pManager.AddPlaneParameter(
                "Plane", "P",
                "Projection plane",
                GH_ParamAccess.item, Plane.WorldXY);

            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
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
            IGH_Goo goo = null;
            DA.GetData(0, ref goo);

            Plane P = Plane.Unset;
            if (!DA.GetData(1, ref P)) { return; }
            if (!P.IsValid) { return; }
            
            var matrix = new Projection(P);
            // Set before the input is inspected so the transform is still output with no geometry
            // connected.
            DA.SetData(1, matrix);

            // Vectors are handled apart from geometry. Vector3d.Transform ignores the translation
            // part, so the vector loses only its component along the plane normal, wherever the
            // plane origin is.
            if (goo is GH_Vector)
            {
                GH_Vector g = goo as GH_Vector;
                g = g.DuplicateVector();
                Vector3d vec = g.Value;
                vec.Transform(matrix.ToMatrix());
                g.Value = vec;

                DA.SetData(0, g);
                return;
            }

            // Any other non-geometric input produces no geometry output.
            IGH_GeometricGoo geo = goo as IGH_GeometricGoo;
            if (geo == null) { return; }

            IGH_GeometricGoo geo1 = geo.DuplicateGeometry();
            geo1 = geo1.Transform(matrix.ToMatrix());
            DA.SetData(0, geo1);
        }

        public override GH_Exposure Exposure
        {
        get { return GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
        get { return new Guid("{23285717-156C-468f-A691-B242488C06A6}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Project_24x24; }
        }
    }
}
