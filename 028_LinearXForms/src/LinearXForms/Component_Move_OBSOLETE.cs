/*
 * Translates a single piece of geometry by a vector and outputs the moved copy. The input is
 * duplicated before the transform is applied, so the incoming object is not changed. A zero vector
 * skips the copy and passes the input straight through, and an invalid vector ends the solve with
 * no output. The hidden exposure keeps the component out of the ribbon.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace LinearXForms
{
    public class Component_Move_OBSOLETE : GH_Component
    {
        public Component_Move_OBSOLETE()
          : base("Move", "Move", "Translate (move) an object along a vector.", "Transform", "Euclidean")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddVectorParameter("Translation", "T", "Translation vector", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Translated geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo goo = null;
            // The vector starts as Unset, which fails the IsValid check if it is never replaced by
            // a real value.
            var translation = Vector3d.Unset;

            // Get input data
            if (!DA.GetData(0, ref goo)) { return; }
            if (!DA.GetData(1, ref translation)) { return; }
            if (!translation.IsValid) { return; }
            // A zero translation returns the very same goo instance; no duplicate is made.
            if (translation.IsZero)
            {
                DA.SetData(0, goo);
                return;
            }

            // Transform returns the transformed goo, which may be a different object, so its
            // return value is kept instead of relying on the duplicate changing in place.
            var goo_dup = goo.DuplicateGeometry();
            goo_dup = goo_dup.Transform(Rhino.Geometry.Transform.Translation(translation));

            DA.SetData(0, goo_dup);
        }

        public override Guid ComponentGuid
        {
            // The GUID ties saved definitions to this component and must not change.
            get { return new Guid("{B40F28A2-BA30-4ac2-AFE5-A6ECE7F985FC}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return XformComponents.Properties.Resources.Move_24x24;
            }
        }
    }
}
