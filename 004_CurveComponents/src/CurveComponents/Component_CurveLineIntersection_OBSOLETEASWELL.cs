/*
 * Hidden earlier form of the curve–line intersection component, in which limiting to the first
 * intersection is a Boolean input (defaulting to false) rather than a menu setting. The curve's
 * fast bounding box is used to lengthen the input segment by 1.0 on each side of the box.
 * Curve–curve events are then computed against that line, with an overlap tolerance of twice the
 * document tolerance. Points and Params always keep list access, so the limited mode writes
 * one-element lists. All events are reported otherwise, with overlaps adding their end point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry.Intersect;
using Rhino.Geometry;

namespace CurveComponents
{
    public class Component_CurveLineIntersection_OBSOLETEASWELL : GH_Component
    {
        public Component_CurveLineIntersection_OBSOLETEASWELL()
          : base("Curve | Line", "CLX", "Solve intersection events for a curve and a line.", "Intersect", "Mathematical")
        {

       }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to intersect", GH_ParamAccess.item);
            pManager.AddLineParameter("Line", "L", "Line to intersect with", GH_ParamAccess.item);
            // The default value makes this input optional, so an unconnected F gives the
            // all-events mode.
            pManager.AddBooleanParameter("First", "F", "Limit to first intersection only", GH_ParamAccess.item, false);
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection events", GH_ParamAccess.list);
            pManager.AddNumberParameter("Params", "t", "Parameters on curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "N", "Number of intersection events", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            Line ray = Line.Unset;
            bool limit = false;

            if (!DA.GetData(0, ref crv))
                return;
            if (!DA.GetData(1, ref ray))
                return;
            // Returns without output if no value can be read for F.
            if (!DA.GetData(2, ref limit))
                return;

            if (!ray.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid ray");
                return;
            }

            BoundingBox bbox = crv.GetBoundingBox(false);
            if (!bbox.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve bounding box could not be calculated");
                return;
            }

            // Extending past the box by 1.0 means intersections outside the segment's original
            // endpoints are found as well.
            if (!ray.ExtendThroughBox(bbox, 1.0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ray could not be cast");
                return;
            }

            double tol = GH_Component.DocumentTolerance();
            var events = Intersection.CurveCurve(crv, new LineCurve(ray), tol, 2.0 * tol);
            // Null means the solver failed, which is distinct from an empty list when there are
            // simply no crossings.
            if (events == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Intersection could not be solved");
                return;
            }

            if (limit)
            {
                if (events.Count == 0)
                {
                    // With no events, both list outputs receive null and the count is zero.
                    DA.SetDataList(0, null);
                    DA.SetDataList(1, null);
                    DA.SetData(2, 0);
                    return;
                }

                // Wraps the first event in one-element arrays because these outputs have list
                // access.
                DA.SetDataList(0, new Point3d[] { events[0].PointA });
                DA.SetDataList(1, new double[] { events[0].ParameterA });
                DA.SetData(2, 1);
            }
            else
            {
                // Capacity is the event count; overlaps can push the lists past it, since each
                // overlap adds two entries.
                var pts = new List<Point3d>(events.Count);
                var ts = new List<double>(events.Count);
                int n = 0;
                for (int i = 0; i < events.Count; i++)
                {
                    pts.Add(events[i].PointA);
                    ts.Add(events[i].ParameterA);
                    n++;

                    // An overlap also reports where it ends on the curve: PointA2 and OverlapA.T1.
                    // For example, two events where one is an overlap give N = 3.
                    if (events[i].IsOverlap)
                    {
                        pts.Add(events[i].PointA2);
                        ts.Add(events[i].OverlapA.T1);
                        n++;
                    }
                }

                DA.SetDataList(0, pts);
                DA.SetDataList(1, ts);
                DA.SetData(2, n);
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid => new Guid("{9396BE03-8159-43bf-B3E7-2C86C8D04FC0}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.CurveLineIntersection_24x24;
    }
}
