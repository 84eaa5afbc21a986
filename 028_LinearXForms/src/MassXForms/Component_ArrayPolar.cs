/*
 * Spreads copies of one geometry item around the Z axis of a plane, outputting each copy and the
 * rotation that produced it. BeforeSolveInstance records whether the sweep-angle input is in
 * degrees. SolveInstance then converts the angle to radians and divides it evenly among the
 * elements. Element i is rotated about the plane origin by i/N of the sweep, so the first element
 * stays in place. Geometry is optional; without it the geometry list holds nulls while the
 * transforms are still output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino;
using Rhino.Geometry;

namespace MassXForms
{
    public class Component_ArrayPolar : GH_Component
    {
        public Component_ArrayPolar()
          : base("Polar Array", "ArrPolar",
              "Create a polar array of geometry.",
              "Transform", "Array")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Polar array plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("Count", "N", "Number of elements in array.", GH_ParamAccess.item, 10);
            // The default of a full turn places N evenly spaced copies around a circle.
            pManager.AddAngleParameter("Angle", "A", "Sweep angle in radians (counter-clockwise, starting from plane x-axis)", GH_ParamAccess.item, RhinoMath.TwoPI);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Arrayed geometry", GH_ParamAccess.list);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.list);
        }

        /// <summary>
        /// Set from the angle input (index 3) before each solution. True means swept_angle arrives
        /// in degrees.
        /// </summary>
        bool m_degrees;
        protected override void BeforeSolveInstance()
        {
            m_degrees = ((Params.Input[3] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geom = null;
            DA.GetData(0, ref geom);

            Plane polarPlane = Plane.Unset;
            if (!DA.GetData(1, ref polarPlane)) return;
            // An unset or invalid plane ends the solve without output.
            if (!polarPlane.IsValid) return;

            int element_count = 0;
            if (!DA.GetData(2, ref element_count)) return;

            double swept_angle = 0;
            if (!DA.GetData(3, ref swept_angle)) return;

            // Example: an input of 180 with degrees on becomes π radians.
            if(m_degrees)
                swept_angle = RhinoMath.ToRadians(swept_angle);

            List<GH_Transform> transforms = new List<GH_Transform>(element_count);
            List<IGH_GeometricGoo> geometry = new List<IGH_GeometricGoo>(element_count);

            for (int i = 0; i < element_count; i++)
            {
                // The casts to double avoid integer division, which would make every angle zero.
                // Example: N = 4 with a full-turn sweep gives 0, π/2, π and 3π/2, so the last copy
                // stops one step short and does not duplicate the first. With a sweep of π and N =
                // 4, the angles are 0, π/4, π/2 and 3π/4.
                double angle = (double)i / (double)element_count;
                angle *= swept_angle;

                // The rotation axis is the plane normal passing through the plane origin.
                ITransform rotation = new Rotation(polarPlane.Origin, polarPlane.ZAxis, angle);

                transforms.Add(new GH_Transform(rotation));

                // With no geometry, a null is added so that geometry and transforms stay
                // index-aligned.
                if (geom != null)
                {
                    var geo = geom.DuplicateGeometry();
                    geo = geo.Transform(rotation.ToMatrix());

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
            get { return new Guid("{FCA5AD7E-ECAC-401D-A357-EDDA0A251CBC}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.PolarArray_24x24; }
        }
    }
}
