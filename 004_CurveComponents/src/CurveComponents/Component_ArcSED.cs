/*
 * Builds an arc from a start point, an end point and a start tangent, hands the geometry to
 * Component_PolyArc.ARC_SED, and publishes the arc, its plane and its radius. SolveInstance reads
 * all three inputs and stops silently if any is missing or invalid, and only then solves. If the
 * solver returns an invalid arc, a warning is raised and a straight line with an infinite radius
 * is sent instead, so downstream components still receive output of the expected kinds.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Runtime;
using CurveComponents.Properties;

namespace CurveComponents
{
    /// <summary>Curve component for better arc-editing.</summary>
    public class Component_ArcSED : GH_Component
    {
        public Component_ArcSED()
          : base("Arc SED", "Arc", "Create an arc defined by start point, end point and a tangent vector.", "Curve", "Primitive")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Start", "S", "Start point of arc", GH_ParamAccess.item);
            pManager.AddPointParameter("End", "E", "End point of arc", GH_ParamAccess.item);
            pManager.AddVectorParameter("Direction", "D", "Direction (tangent) at start", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Arc", "A", "Resulting arc", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Arc plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Arc radius", GH_ParamAccess.item);

            // Index 1 is the Plane output; hiding it keeps the plane out of the viewport preview
            // while the arc stays visible.
            pManager.HideParameter(1);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d p0 = Point3d.Unset;
            Point3d p1 = Point3d.Unset;
            Vector3d direction = Vector3d.Unset;
            if (!DA.GetData(0, ref p0)) { return; }
            if (!DA.GetData(1, ref p1)) { return; }
            if (!DA.GetData(2, ref direction)) { return; }

            if (!p0.IsValid)
                return;
            if (!p1.IsValid)
                return;
            if (!direction.IsValid)
                return;

            Arc rc = Component_PolyArc.ARC_SED(p0, p1, direction);
            if (rc.IsValid)
            {
                DA.SetData(0, new GH_Arc(rc));
                DA.SetData(1, rc.Plane);
                DA.SetData(2, rc.Radius);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input did not result in a proper arc");
                // Fallback plane: the x-axis follows the chord from start to end. If the two
                // points coincide the chord is near zero, so world X is used and the plane can
                // still be built.
                Vector3d xaxis = (p1 - p0);
                if (xaxis.IsTiny(1e-16))
                    xaxis = Vector3d.XAxis;
                Vector3d yaxis = xaxis;
                // PerpendicularTo replaces yaxis with a vector at right angles to xaxis, giving
                // the second axis the Plane constructor needs.
                yaxis.PerpendicularTo(xaxis);

                DA.SetData(0, new GH_Line(new Line(p0, p1)));
                DA.SetData(1, new Plane(p0, xaxis, yaxis));
                // A straight segment is treated as an arc of unbounded radius, hence positive
                // infinity rather than zero.
                DA.SetData(2, double.PositiveInfinity);
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{9D2583DD-6CF5-497c-8C40-C9A290598396}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ArcSED_24x24; }
        }
    }
}
