/*
 * Tests whether a point lies inside, on or outside closed curves. Three components share the same
 * steps: fit a plane to the curve, falling back to World XY when no fit is found, then project the
 * point onto it. The projected point is then classified with the curve's containment test at
 * document tolerance. The obsolete component and Point In Curve report the result with different
 * integer codes, while Point in Curves walks a list and reports the first curve that contains or
 * touches the point.
 */
using CurveComponents.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace AnalysisComponents
{
    /// <summary>
    /// Hidden from the toolbar; its codes are 0 coincident, 1 inside and 2 outside, unlike
    /// Component_PointInRegion's 0 outside, 1 coincident and 2 inside.
    /// </summary>
    [Obsolete]
    public class Component_PointInRegion_OBSOLETE : GH_Component
    {
        public Component_PointInRegion_OBSOLETE()
          : base
          (
            "Containment",
            "Con",
            "Test a point for curve region containment.",
            "Curve",
            "Analysis"
          ) {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddPointParameter("Point", "P", "Point for region inclusion test", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Boundary region (closed curves only)", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddIntegerParameter("Relationship", "R", "Point/Region relationship (0 = coincident, 1 = inside, 2 = outside)", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P'", "Point projected on region plane.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            Point3d pt = Point3d.Unset;
            Curve crv = null;

            if (!DA.GetData(0, ref pt)) return;
            if (!DA.GetData(1, ref crv)) return;

            // Validate data
            if (!pt.IsValid) return; // Don't return false!

            // Establish plane
            var bbox = crv.GetBoundingBox(false);
            var plane = Plane.WorldXY;
            // The fitting tolerance equals the bounding-box diagonal, so the fit accepts a curve
            // whose deviation from a plane stays within its own overall size. When the fit fails
            // the out value is replaced, so containment is always tested against World XY at
            // worst.
            if (!crv.TryGetPlane(out plane, bbox.Min.DistanceTo(bbox.Max)))
                // Use World XY instead
                plane = Plane.WorldXY;

            // Project point to plane
            pt = plane.ClosestPoint(pt);

            // Output projected point
            DA.SetData(1, pt);

            // Relate projected point to planar curve
            var contains = crv.Contains(pt, plane, DocumentTolerance());

            // Any result other than the three handled values, such as Unset, raises an error and
            // leaves R unset, although P' has already been written.
            switch (contains) {
                case PointContainment.Inside:
                    DA.SetData(0, 1);
                    break;

                case PointContainment.Coincident:
                    DA.SetData(0, 0);
                    break;

                case PointContainment.Outside:
                    DA.SetData(0, 2);
                    break;

                default:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve Point relationship cannot be determined.");
                    break;
            }
        }

        public override GH_Exposure Exposure {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid {
            get { return new Guid("{C076845A-1A09-4a95-BDCB-CB31C0936C99}"); }
        }

        protected override System.Drawing.Bitmap Icon {
            get { return Resources.CurvePointRelation_24x24; }
        }
    }

    /// <summary>
    /// Follows the same solution steps as the obsolete component, but its output codes rise from
    /// outside to on to inside, and the projected point's preview is hidden.
    /// </summary>
    public class Component_PointInRegion : GH_Component
    {
        public Component_PointInRegion()
          : base
          (
            "Point In Curve",
            "InCurve",
            "Test a point for closed curve containment.",
            "Curve",
            "Analysis"
          ) {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddPointParameter("Point", "P", "Point for region inclusion test", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Boundary region (closed curves only)", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddIntegerParameter("Relationship", "R", "Point/Region relationship (0 = outside, 1 = coincident, 2 = inside)", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P'", "Point projected on region plane.", GH_ParamAccess.item);

            // Hides the preview of the projected point output.
            pManager.HideParameter(1);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            Point3d pt = Point3d.Unset;
            Curve crv = null;

            if (!DA.GetData<Point3d>(0, ref pt)) return;
            if (!DA.GetData<Curve>(1, ref crv)) return;

            // Validate data
            if (!pt.IsValid) return; // Don't return false!

            // Establish plane
            var bbox = crv.GetBoundingBox(false);
            var plane = Plane.WorldXY;
            // Same plane fit as the obsolete component: tolerance equal to the box diagonal, and
            // World XY when it fails.
            if (!crv.TryGetPlane(out plane, bbox.Min.DistanceTo(bbox.Max)))
                // Use World XY instead
                plane = Plane.WorldXY;

            // Project point to plane
            pt = plane.ClosestPoint(pt);

            // Output projected point
            DA.SetData(1, pt);

            // Relate projected point to planar curve
            var contains = crv.Contains(pt, plane, DocumentTolerance());

            // Codes run 0 outside, 1 coincident, 2 inside, matching the output description; Unset
            // adds an error, and any other value leaves R empty without a message.
            switch (contains) {
                case PointContainment.Inside:
                    DA.SetData(0, 2);
                    break;

                case PointContainment.Coincident:
                    DA.SetData(0, 1);
                    break;

                case PointContainment.Outside:
                    DA.SetData(0, 0);
                    break;

                case PointContainment.Unset:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve Point relationship cannot be determined.");
                    break;

                default:
                    break;
            }
        }

        public override GH_Exposure Exposure {
            get { return GH_Exposure.quinary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid {
            get { return new Guid("{A72B0BD3-C7A7-458e-875D-09AE1624638C}"); }
        }

        protected override System.Drawing.Bitmap Icon {
            get { return Resources.CurvePointRelation_24x24; }
        }
    }

    /// <summary>
    /// Checks curves in list order and stops at the first that holds the point, so a later
    /// overlapping region is never reported.
    /// </summary>
    public class Component_PointInRegions : GH_Component
    {
        public Component_PointInRegions()
          : base
          (
            "Point in Curves",
            "InCurves",
            "Test a point for multiple closed curve containment.",
            "Curve",
            "Analysis"
          ) {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddPointParameter("Point", "P", "Point for inclusion test", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curves", "C", "Boundary regions (closed curves only)", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddIntegerParameter("Relationship", "R", "Point/Region relationship (0 = outside, 1 = coincident, 2 = inside)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "I", "Index of first region that contains the point", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P'", "Point projected on region plane.", GH_ParamAccess.item);

            // Hides the projected point's preview, as in the single-curve component.
            pManager.HideParameter(2);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            Point3d pt = Point3d.Unset;
            List<Curve> crv = new List<Curve>();

            if (!DA.GetData<Point3d>(0, ref pt)) return;
            if (!DA.GetDataList<Curve>(1, crv)) return;

            // Validate data
            if (!pt.IsValid) return; // Don't return false!

            if (crv.Count == 0) {
                DA.SetData(0, 0);
                DA.SetData(1, -1);
                DA.SetData(2, pt);

                return;
            }

            for (int i = 0; i < crv.Count; i++) {
                if (crv[i] == null) continue;

                var bbox = crv[i].GetBoundingBox(false);
                var plane = Plane.WorldXY;
                // Each curve gets its own plane, so the point is projected afresh for every region
                // instead of once.
                if (!crv[i].TryGetPlane(out plane, bbox.Min.DistanceTo(bbox.Max)))
                    // Use World XY instead
                    plane = Plane.WorldXY;

                // Project point to plane
                var ptPlane = plane.ClosestPoint(pt);

                // Relate point to planar curve
                var contains = crv[i].Contains(ptPlane, plane, DocumentTolerance());

                switch (contains) {
                    case PointContainment.Inside:
                        DA.SetData(0, 2);
                        DA.SetData(1, i);
                        DA.SetData(2, ptPlane);
                        return;

                    case PointContainment.Coincident:
                        DA.SetData(0, 1);
                        DA.SetData(1, i);
                        DA.SetData(2, ptPlane);
                        return;
                }
            }
            // No curve held the point, so the result is outside, index -1 and the original point
            // instead of a projected one.
            DA.SetData(0, 0);
            DA.SetData(1, -1);
            DA.SetData(2, pt);
        }

        public override GH_Exposure Exposure {
            get { return GH_Exposure.quinary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid {
            get { return new Guid("{0B04E8B9-00D7-47a7-95C3-0D51E654FE88}"); }
        }

        protected override System.Drawing.Bitmap Icon {
            get { return Resources.CurvesPointRelation_24x24; }
        }
    }

}
