/*
 * Takes a list of center points and a starting radius and builds a chain of spheres, each one
 * touching the one before it, which are handed to the Circles output. SolveInstance drops null
 * points, requires at least two, makes the radius positive and rejects zero before calling
 * BaseSpheres. When a check fails, an error is raised and no spheres are computed.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Runtime;

using CurveComponents.Properties;

namespace CurveComponents
{
    /// <summary>Curve component for a polycurve of swinging arcs.</summary>
    public class Component_SwingArc : GH_Component
    {
        public Component_SwingArc()
          : base("Swing Arc", "Swing", "Create a polycurve consisting of arcs defined by center points.", "Curve", "Spline")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Centers", "C", "Center points for swing arc segments", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "P", "Optional plane for swing arc solution. If omitted, the best fit plane is used.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius for first swing segment", GH_ParamAccess.item);

            // The plane input may be left unconnected.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve A", "A", "First resulting swing arc curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve B", "B", "Second resulting swing arc curve", GH_ParamAccess.item);
            pManager.AddCircleParameter("Circles", "C", "Tangent circles that define the swing curves", GH_ParamAccess.list);

            pManager.HideParameter(2);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_Point> points = new List<GH_Point>();
            if (!DA.GetDataList(0, points)) { return; }

            List<Sphere> circles = null;

            // Null entries are removed first, so the count check below counts only usable points.
            points = DA.Util_RemoveNullRefs(points);
            if (!DA.Util_EnsureNonNullCount(points, 2))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for a Swing curve, you need at least 2");
            }
            else
            {
                double r0 = double.NaN;
                if (!DA.GetData(2, ref r0)) { return; }

                // Get rid of degeneracy
                r0 = Math.Abs(r0);
                if (r0 < 1e-16)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Radius cannot be zero");
                }
                else
                {
                    GH_Plane plane = null;
                    // The optional plane is read without checking the return value, so a missing
                    // plane leaves it null.
                    DA.GetData(1, ref plane);

                    circles = BaseSpheres(points, r0);
                }
            }

            // Output index 2 receives the list of spheres.
            DA.SetDataList(2, circles);
        }

        /// <summary>
        /// Each sphere after the first is centered on the next point, with a radius equal to that
        /// point's distance to the closest point on the previous sphere, so consecutive spheres
        /// touch. Example: a first center at (0,0,0) with r0=1 and a next center at (3,0,0) give
        /// the closest point (1,0,0) and a radius of 2. The list must hold at least one point.
        /// </summary>
        List<Sphere> BaseSpheres(List<GH_Point> c, double r0)
        {
            List<Sphere> rc = new List<Sphere>(c.Count);
            Sphere spherePrev = new Sphere(c[0].Value, r0);
            rc.Add(spherePrev);
            for (int i = 1; i < c.Count; i++)
            {
                Point3d cpt = spherePrev.ClosestPoint(c[i].Value);
                spherePrev = new Sphere(c[i].Value, c[i].Value.DistanceTo(cpt));
                rc.Add(spherePrev);
            }
            return rc;
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3EDC4FBD-24C6-43de-AAA8-5BDF0704373D}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }
    }
}
