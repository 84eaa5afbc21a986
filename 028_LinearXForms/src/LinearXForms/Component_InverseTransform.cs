/*
 * Turns one transformation into its inverse by calling GetInverse on the incoming GH_Transform and
 * outputting the returned object. It has one input and one output and keeps no state between
 * solves. Its result therefore depends only on that single input item.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace LinearXForms
{
    public class Component_InverseTransform : GH_Component
    {
        public Component_InverseTransform()
          : base("Inverse Transform", "Inverse",
              "Invert a transformation.",
              "Transform", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transform", "T", "Transformation to inverse", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Transform", "T", "Inversed transformation", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Transform GH_transform = null;
            // A missing transform ends the solve with nothing set on the output.
            if (!DA.GetData(0, ref GH_transform)) return;

            // The inverse comes back as a GH_Transform, which is sent on directly without further
            // checks.
            GH_Transform inversed = GH_transform.GetInverse();

            DA.SetData(0, inversed);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
            // The GUID ties saved definitions to this component and must not change.
            get { return new Guid("{51F61166-7202-45aa-9126-3D83055B269E}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.InverseTransform_24x24; }
        }
    }
}
