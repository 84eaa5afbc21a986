/*
 * Makes a row of copies of one geometry item spaced by a direction vector, and outputs the copies
 * together with one translation per copy. Copy i is moved by i times the direction, so the first
 * element sits at the original position. Geometry is optional. When it is absent, the transform
 * list is still produced and the geometry list holds nulls at the matching indices.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace MassXForms
{
    public class Component_ArrayLinear : GH_Component
    {
        public Component_ArrayLinear()
          : base("Linear Array", "ArrLinear",
              "Create a linear array of geometry.",
              "Transform", "Array")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            // The vector's length is the spacing between neighbours: 10 units along X by default.
            pManager.AddVectorParameter("Direction", "D", "Linear array direction and interval", GH_ParamAccess.item, 10 * Vector3d.XAxis);
            pManager.AddIntegerParameter("Count", "N", "Number of elements in array.", GH_ParamAccess.item, 10);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Arrayed geometry", GH_ParamAccess.list);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geom = null;
            // The return value is ignored because geometry may be absent, in which case geom stays
            // null.
            DA.GetData(0, ref geom);

            Vector3d direction = Vector3d.Unset;
            if (!DA.GetData(1, ref direction)) return;
            // An unset or invalid direction ends the solve with nothing output.
            if (!direction.IsValid) return;

            int element_count = 0;
            if (!DA.GetData(2, ref element_count)) return;

            List<GH_Transform> transforms = new List<GH_Transform>(element_count);
            List<IGH_GeometricGoo> geometry = new List<IGH_GeometricGoo>(element_count);

            // Example: direction (10,0,0) and count 3 give offsets (0,0,0), (10,0,0) and (20,0,0).
            // A count of zero outputs two empty lists.
            for(int i = 0; i < element_count; i++)
            {
                ITransform translation = new Translation(direction * i);

                transforms.Add(new GH_Transform(translation));

                // With no geometry, a null is added instead. This keeps both output lists the same
                // length, so item i in each belongs together.
                if (geom != null)
                {
                    var geo = geom.DuplicateGeometry();
                    geo = geo.Transform(translation.ToMatrix());

                    geometry.Add(geo);
                }
                else
                    geometry.Add(null);
            }

            DA.SetDataList(0, geometry);
            DA.SetDataList(1, transforms);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies this component in saved definitions and must stay fixed.
            get { return new Guid("{E87DB220-A0A0-4D67-A405-F97FD14B2D7A}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.LinearArray_24x24; }
        }
    }
}
