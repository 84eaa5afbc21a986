/*
 * Applies one transformation to one geometry item: both inputs are read, a copy of the geometry is
 * transformed, and that copy is sent to the single output. If either input yields no data, the
 * solve stops with nothing set.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace LinearXForms
{
    public class Component_ApplyTransform : GH_Component
    {
        public Component_ApplyTransform()
          : base("Transform", "Transform",
              "Transform an object.",
              "Transform", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "T", "Transformation", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Transformed geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geom = null;
            // Both inputs are required. Without either one, nothing is set on the output for this
            // iteration.
            if (!DA.GetData(0, ref geom)) return;

            GH_Transform transform = null;
            if (!DA.GetData(1, ref transform)) return;

            // The transformation is applied to a duplicate, so the incoming item is left
            // unchanged.
            var geo = geom.DuplicateGeometry();
            // The value returned by Transform replaces geo, and that returned value is what gets
            // output.
            geo = geo.Transform(transform.Value);

            DA.SetData(0, geo);
        }


        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
            // A fixed GUID identifies this component in saved definitions, so it must stay the
            // same.
            get { return new Guid("{610E689B-5ADC-47b3-AF8F-E3A32B7EA341}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.ApplyTransform_24x24; }
        }
    }
}
