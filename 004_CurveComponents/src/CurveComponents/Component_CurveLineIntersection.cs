/*
 * Intersects one curve with the line passing through an input segment, and outputs the
 * intersection points, their curve parameters and how many there are. SolveInstance stretches the
 * segment across the curve's bounding box and asks RhinoCommon for curve–curve events against that
 * stretched line. A "LimitFirst" value, stored in the component's value table, selects between a
 * single-result mode and an all-events mode. The right-click menu toggles that value, switches the
 * Points and Params outputs between item and list access, and re-solves. ValuesChanged shows the
 * mode as the component's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry.Intersect;
using Rhino.Geometry;
using System.Windows.Forms;
using Rhino.Collections;

namespace CurveComponents
{
    public class Component_CurveLineIntersection : GH_Component
    {
        /// <summary>
        /// Copy of the "LimitFirst" value, read once per solution so that every iteration of one
        /// solve uses the same mode even if the value changes partway through.
        /// </summary>
        private bool _limit_cache = false;

        public Component_CurveLineIntersection()
          : base("Curve | Line", "CLX", "Solve intersection events for a curve and a line.", "Intersect", "Mathematical")
        {

       }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("{0E3173B6-91C6-4845-A748-E45D4FDBC262}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.CurveLineIntersection_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to intersect", GH_ParamAccess.item);
            pManager.AddLineParameter("Line", "L", "Line to intersect with", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection events", GH_ParamAccess.list);
            pManager.AddNumberParameter("Params", "t", "Parameters on curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "N", "Number of intersection events", GH_ParamAccess.item);
            // Syncs the message label with the stored LimitFirst value when the outputs are
            // registered.
            ValuesChanged();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Only the first iteration reads the setting; later iterations reuse the cached copy.
            if (DA.Iteration == 0)
                _limit_cache = GetValue("LimitFirst", false);

            Curve crv = null;
            Line ray = Line.Unset;

            if (!DA.GetData(0, ref crv))
                return;
            if (!DA.GetData(1, ref ray))
                return;

            if (!ray.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid ray");
                return;
            }

            // false asks for a fast box rather than an exact one, which may be larger than the
            // curve; it only needs to enclose the curve.
            BoundingBox bbox = crv.GetBoundingBox(false);
            if (!bbox.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve bounding box could not be calculated");
                return;
            }

            // Lengthens the segment so it spans the bounding box plus 1.0 beyond each side. The
            // result is that crossings outside the original endpoints are still found, so the
            // input acts as an unbounded line.
            if (!ray.ExtendThroughBox(bbox, 1.0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ray could not be cast");
                return;
            }

            double tol = GH_Component.DocumentTolerance();
            // The overlap tolerance is twice the document tolerance. With a tolerance of 0.01,
            // segments within 0.02 of the line can be reported as overlaps instead of separate
            // points.
            var events = Intersection.CurveCurve(crv, new LineCurve(ray), tol, 2.0 * tol);
            if (events == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Intersection could not be solved");
                return;
            }

            // In this mode the outputs have item access, so single values are written; with no
            // events the count is 0 and the other outputs get null.
            if (_limit_cache)
            {
                if (events.Count == 0)
                {
                    DA.SetData(0, null);
                    DA.SetData(1, null);
                    DA.SetData(2, 0);
                    return;
                }

                DA.SetData(0, events[0].PointA);
                DA.SetData(1, events[0].ParameterA);
                DA.SetData(2, 1);
            }
            else
            {
                var pts = new List<Point3d>(events.Count);
                var ts = new List<double>(events.Count);
                int n = 0;
                for (int i = 0; i < events.Count; i++)
                {
                    // Runs only for the last event, and only when there are at least two. The last
                    // event is skipped when AreParametersOnSeam reports true for the first and
                    // last parameters.
                    if (i > 0 && i == events.Count - 1)
                    {
                        if (Component_CurvePlaneIntersection.AreParametersOnSeam(crv, events[0].ParameterA, events[i].ParameterA))
                            continue;
                    }

                    pts.Add(events[i].PointA);
                    ts.Add(events[i].ParameterA);
                    n++;

                    // An overlap adds its end point and end parameter as a second entry. One
                    // crossing plus one overlap therefore gives N = 3.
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

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var menu_item = GH_DocumentObject.Menu_AppendItem(menu, "Limit To First", Menu_LimitFirstClicked, true, GetValue("LimitFirst", false));
            menu_item.ToolTipText = "When checked, only the first intersection is considered";
        }

        private void Menu_LimitFirstClicked(object sender, EventArgs e)
        {
            // Records undo before changing the value so the toggle can be reverted.
            RecordUndoEvent("Limit First");
            if (GetValue("LimitFirst", false))
            {
                SetValue("LimitFirst", false);
                // Output access is changed together with the setting so the single-value writes in
                // limit mode match item access.
                Params.Output[0].Access = GH_ParamAccess.list;
                Params.Output[1].Access = GH_ParamAccess.list;
            }
            else
            {
                SetValue("LimitFirst", true);
                Params.Output[0].Access = GH_ParamAccess.item;
                Params.Output[1].Access = GH_ParamAccess.item;
            }
            // Forces a new solution so the outputs reflect the new mode straight away.
            ExpireSolution(true);
        }

        protected override void ValuesChanged()
        {
            bool limit = GetValue("LimitFirst", false);
            if (limit)
                Message = "Limit First";
            else
                Message = null;
        }
    }
}
