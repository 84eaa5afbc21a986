/*
 * Produces a ring of copies of one geometry item around a plane's Z axis, alternating plain
 * rotations with mirrored ones. The segment count sets the rotation step, which is 2π divided by
 * the count. Every odd-numbered copy is also reflected across a plane through the plane origin and
 * the rotated centre of the geometry. Each copy is output with the combined transform that made
 * it.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace MassXForms
{
    public class Component_Kaleidoscope : GH_Component
    {
        public Component_Kaleidoscope()
          : base("Kaleidoscope", "KScope",
              "Apply a kaleidoscope transformation to an object.",
              "Transform", "Array")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Kaleidoscope plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("Segments", "S", "Kaleidoscope segments.", GH_ParamAccess.item, 10);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Mirrored geometry", GH_ParamAccess.list);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geom = null;
            DA.GetData(0, ref geom);

            Plane kaleiPlane = Plane.Unset;
            if (!DA.GetData(1, ref kaleiPlane)) return;
            if (!kaleiPlane.IsValid) return;

            int segments = 0;
            if (!DA.GetData(2, ref segments)) return;

            // Zero or negative counts are rejected with an error message, whereas the other inputs
            // end the solve silently.
            if (segments <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Segment count must be larger than zero");
                return;
            }

            List<GH_Transform> transforms = new List<GH_Transform>(segments);
            List<IGH_GeometricGoo> geometry = new List<IGH_GeometricGoo>(segments);

            // When no geometry is given, a point 10 units along the plane's X axis is used, so the
            // transforms still come with visible output.
            if (geom == null)
                geom = new GH_Point(kaleiPlane.PointAt(10, 0, 0));

            // One segment needs no rotation or mirror. The identity is output, and the item itself
            // is passed through without being duplicated.
            if (segments == 1)
            {
                transforms.Add(new GH_Transform(new Grasshopper.Kernel.Types.Transforms.Identity()));
                geometry.Add(geom);

                DA.SetDataList(0, geometry);
                DA.SetDataList(1, transforms);
                return;
            }

            // Example: 6 segments give a step of π/3, so copies are rotated by 0, π/3, 2π/3 and so
            // on.
            double angle = (2 * Math.PI) / (double)segments;

            // The bounding box centre, projected onto the plane, sets which way each mirror plane
            // points.
            Point3d centroid = geom.Boundingbox.Center;
            centroid = kaleiPlane.ClosestPoint(centroid);

            for (int i = 0; i < segments; i++)
            {
                Transform rotation = Transform.Rotation((double)i * angle, kaleiPlane.ZAxis, kaleiPlane.Origin);
                Transform mirror = Transform.Identity;

                if (i % 2 == 1) // Mirror every second one...
                {
                    // The mirror plane contains the plane normal and the direction from the origin
                    // to the rotated centre. That centre lies on the mirror plane, so the
                    // reflection leaves it in place and flips the copy side to side about that
                    // ray.
                    Point3d rot_centroid = centroid;
                    rot_centroid.Transform(rotation);
                    Vector3d dir = rot_centroid - kaleiPlane.Origin;

                    mirror = Transform.Mirror(new Plane(kaleiPlane.Origin, dir, kaleiPlane.ZAxis));
                }

                // The rotation is applied first and the mirror second. For even i the mirror is
                // the identity, so the transform is just the rotation.
                var transform = mirror * rotation;

                transforms.Add(new GH_Transform(transform));

                var geo = geom.DuplicateGeometry();
                geo = geo.Transform(transform);
                geometry.Add(geo);
            }

            DA.SetDataList(0, geometry);
            DA.SetDataList(1, transforms);
        }

        public override GH_Exposure Exposure
        {
            // Obscure exposure keeps the component out of the toolbar unless obscure components
            // are shown.
            get { return GH_Exposure.obscure | GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{B90EAA92-6E38-4054-A915-AFCF486224B3}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.Kaleidoscope_24x24; }
        }
    }
}
