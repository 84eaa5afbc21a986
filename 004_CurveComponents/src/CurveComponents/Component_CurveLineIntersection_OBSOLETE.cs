/*
 * Hidden older form of the curve–line intersection component, kept registered under its own GUID.
 * It intersects a curve with the input segment extended through the curve's exact bounding box.
 * Each event point is the average of the matching points on the curve and on the line, and
 * overlaps contribute their end point as a second entry. There is no count output, and invalid
 * input or a failed or empty intersection ends the solve without writing outputs or runtime
 * messages.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents
{
    public class Component_CurveLineIntersection_OBSOLETE : GH_Component
    {
        public Component_CurveLineIntersection_OBSOLETE()
          : base("Curve | Line [OBSOLETE]", "CLX", "Solve intersection events for a curve and a line.", "Intersect", "Mathematical")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to intersect", GH_ParamAccess.item);
            pManager.AddLineParameter("Line", "L", "Line to intersect with", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection events", GH_ParamAccess.list);
            pManager.AddNumberParameter("Params", "t", "Parameters on curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            Line ray = Line.Unset;

            if (!DA.GetData(0, ref crv))
                return;
            if (!DA.GetData(1, ref ray))
                return;

            // Invalid curves or lines return quietly, leaving the outputs empty.
            if (!crv.IsValid)
                return;
            if (!ray.IsValid)
                return;

            // true requests an exact bounding box.
            BoundingBox bbox = crv.GetBoundingBox(true);
            if (!bbox.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve bounding box could not be calculated");
                return;
            }

            // Uses the overload without an additional length, so the line is stretched only to the
            // box itself.
            if (!ray.ExtendThroughBox(bbox))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ray could not be cast");
                return;
            }

            double tol = GH_Component.DocumentTolerance();
            var events = Intersection.CurveCurve(crv, new LineCurve(ray), tol, 2.0 * tol);
            // Null and empty results both return without setting any outputs.
            if (events == null)
                return;
            if (events.Count == 0)
                return;

            var points = new List<Point3d>();
            var parameters = new List<double>();
            for (int i = 0; i < events.Count; i++)
            {
                Point3d pt_a = events[i].PointA;
                Point3d pt_b = events[i].PointB;
                // Point halfway between the event's location on the curve and on the line. These
                // can differ by up to the tolerance, so the average sits between them.
                Point3d pt = 0.5 * (pt_a + pt_b);
                points.Add(pt);
                parameters.Add(events[i].ParameterA);

                // Overlaps contribute their second end, averaged the same way, along with
                // OverlapA.T1 as its curve parameter.
                if (events[i].IsOverlap)
                {
                    pt_a = events[i].PointA2;
                    pt_b = events[i].PointB2;
                    pt = 0.5 * (pt_a + pt_b);
                    points.Add(pt);
                    parameters.Add(events[i].OverlapA.T1);
                }
            }
            DA.SetDataList(0, points);
            DA.SetDataList(1, parameters);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.CurveLineIntersection_24x24;

        public override Guid ComponentGuid => new Guid("{DDAEA1A9-D6BD-4a18-AC11-8A4993954A03}");
    }
}
