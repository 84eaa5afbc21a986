/*
 * Holds small Grasshopper components that read stored properties of a curve, an arc or a rectangle
 * and pass them to outputs. Only the two hidden polygon-centre components do more. They convert
 * the curve to a polyline and warn and stop when that fails. They then average the vertices,
 * skipping the repeated closing vertex of a closed polyline. The later one also outputs a
 * length-weighted average of the edge midpoints. Components marked Obsolete use hidden exposure
 * and keep their own GUIDs.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;
namespace AnalysisComponents
{
    public class Component_EndPoints : GH_Component
    {
        public Component_EndPoints() : base("End Points", "End", "Extract the end points of a curve.", "Curve", "Analysis") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Start", "S", "Curve start point", GH_ParamAccess.item);
            pManager.AddPointParameter("End", "E", "Curve end point", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) return;
            // PointAtStart and PointAtEnd give the same point for a closed curve, so both outputs
            // coincide there.
            DA.SetData(0, crv.PointAtStart);
            DA.SetData(1, crv.PointAtEnd);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("{11BBD48B-BB0A-4f1b-8167-FA297590390D}");

        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.CurveEnds_24x24;
    }

    /// <summary>
    /// Outputs only the centre and radius, a subset of what Component_DeconstructArc gives. It is
    /// hidden from the toolbar.
    /// </summary>
    [Obsolete]
    public class Component_ArcCenterPoint : GH_Component
    {
        public Component_ArcCenterPoint() : base("Center", "Cen", "Find the center point and radius of arcs and circles.", "Curve", "Analysis") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddArcParameter("Arc", "A", "Arc or Circle", GH_ParamAccess.item);
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Center", "C", "Center of arc or circle", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius of arc or circle", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The method returns before any SetData when GetData fails, so nothing is output for
            // missing input.
            var arc = Arc.Unset;
            if (!DA.GetData(0, ref arc)) { return; }
            DA.SetData(0, arc.Center);
            DA.SetData(1, arc.Radius);
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{AFFF17ED-5975-460b-9883-525AE0677088}");
        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.ArcCenter_24x24;
    }

    /// <summary>
    /// Exposes the arc's full definition: plane, radius and angle domain together describe the arc
    /// without sampling it.
    /// </summary>
    public class Component_DeconstructArc : GH_Component
    {
        public Component_DeconstructArc() : base("Deconstruct Arc", "DArc", "Retrieve the base plane, radius and angle domain of an arc.", "Curve", "Analysis") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddArcParameter("Arc", "A", "Arc or Circle to deconstruct", GH_ParamAccess.item);
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Base Plane", "B", "Base plane of arc or circle", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius of arc or circle", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Angle", "A", "Angle domain (in radians) of arc", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var arc = Arc.Unset;
            if (!DA.GetData(0, ref arc)) { return; }
            DA.SetData(0, arc.Plane);
            DA.SetData(1, arc.Radius);
            // AngleDomain is measured around the base plane, starting from its X axis, so it must
            // be read together with the Plane output.
            DA.SetData(2, arc.AngleDomain);
        }
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{23862862-049A-40BE-B558-2418AACBD916}");
        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.ArcCenter_24x24;
    }

    /// <summary>
    /// Outputs the rectangle's plane and its two side intervals exactly as stored, with no corner
    /// points computed.
    /// </summary>
    public class Component_DeconstructRectangle : GH_Component
    {
        public Component_DeconstructRectangle() : base("Deconstuct Rectangle", "DRec", "Retrieve the base plane and side intervals of a rectangle.", "Curve", "Analysis") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to deconstruct", GH_ParamAccess.item);
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Base Plane", "B", "Base plane of rectangle", GH_ParamAccess.item);
            pManager.AddIntervalParameter("X Interval", "X", "Size interval along base plane X axis", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Y Interval", "Y", "Size interval along base plane Y axis", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var rec = Rectangle3d.Unset;
            if (!DA.GetData(0, ref rec)) { return; }
            DA.SetData(0, rec.Plane);
            // X and Y are intervals, not lengths, because a rectangle need not start at the plane
            // origin. For example, X from 2 to 5 means a width of 3 that starts 2 units along the
            // plane's X axis.
            DA.SetData(1, rec.X);
            DA.SetData(2, rec.Y);
        }
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{E5C33A79-53D5-4F2B-9A97-D3D45C780EDC}");
        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.DecomposeRectangle_24x24;
    }

    /// <summary>
    /// Averages only the vertices; the component below adds an edge-weighted centre beside this
    /// value.
    /// </summary>
    [Obsolete]
    public class Component_PolygonCenterPoint_OBSOLETE : GH_Component
    {
        public Component_PolygonCenterPoint_OBSOLETE() : base("Polygon Center", "PCen", "Find the center point (average) for a polyline.", "Curve", "Analysis") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddCurveParameter("Polyline", "P", "Polyline to average.", GH_ParamAccess.item);
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) => pManager.AddPointParameter("Center", "C", "Average of polyline.", GH_ParamAccess.item);
        
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) { return; }
            Polyline pline;
            // TryGetPolyline fails unless the curve is made of straight segments, so curved input
            // gets a warning and no output.
            if (!crv.TryGetPolyline(out pline)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot convert input curve to polyline"); return; }
            var avg = Point3d.Origin;
            // Sums the vertices but stops before the last one of a closed polyline, because that
            // vertex repeats the first. For example, a closed square has 5 points: 4 are summed
            // and divided by 4 below.
            for (int i = 0; i < pline.Count; i++)
            {
                if (i == pline.Count - 1 && pline.IsClosed) break;
                avg += pline[i];
            }
            // The divisor matches the number of points summed above: Count - 1 when closed, Count
            // when open.
            if (pline.IsClosed) { avg = avg / (pline.Count - 1);
            } else {
                avg = avg / pline.Count; }
            DA.SetData(0, avg);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{7BD7B551-CA79-4f01-B95A-7E9AB876F24D}");
        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.PolygonCenter_24x24;
    }

    /// <summary>
    /// Outputs two centres. The vertex average is pulled toward clusters of closely spaced
    /// vertices, while the edge-weighted centre is not, so the two differ when vertices are
    /// unevenly spaced.
    /// </summary>
    [Obsolete]
    public class Component_PolygonCenterPoint_OBSOLETE_AS_WELL : GH_Component
    {
        public Component_PolygonCenterPoint_OBSOLETE_AS_WELL() : base("Polygon Center", "PCen", "Find the center point (average) for a polyline.", "Curve", "Analysis") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddCurveParameter("Polyline", "P", "Polyline to average.", GH_ParamAccess.item);

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Center(V)", "Cv", "Average of polyline vertices.", GH_ParamAccess.item);
            pManager.AddPointParameter("Center(E)", "Ce", "Average of polyline edges", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) { return; }

            Polyline pline;
            if (!crv.TryGetPolyline(out pline)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot convert input curve to polyline"); return; }

            // Two separate accumulators: avg collects vertex positions, and avg_per_length
            // collects length-weighted edge midpoints.
            var avg = Point3d.Origin;
            var avg_per_length = Point3d.Origin;
            double total_len = 0;
            for (int i = 0; i < pline.Count; i++)
            {
                if (i == pline.Count - 1 && pline.IsClosed) break;
                avg += pline[i];
            }
            // Each edge adds its midpoint weighted by its length. For a closed polyline the
            // closing edge is included, because its last vertex repeats the first. Example: points
            // (0,0,0), (2,0,0), (2,1,0) give 2*(1,0,0) + 1*(2,0.5,0) = (4,0.5,0).
            for (int i = 0; i < pline.Count - 1; i++)
            {
                var pt0 = pline[i];
                var pt1 = pline[i + 1];
                var len = pt0.DistanceTo(pline[i + 1]);
                total_len += len;
                avg_per_length += .5 * (pt0 + pt1) * len;
            }

            if (pline.IsClosed)
                avg /= pline.Count - 1;
            else
                avg /= pline.Count;

            // Dividing by the total length gives the centroid of the polyline treated as a uniform
            // wire; in the example above, (4,0.5,0)/3 is about (1.33,0.17,0).
            avg_per_length /= total_len;

            DA.SetData(0, avg);
            DA.SetData(1, avg_per_length);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{87E7F480-14DC-4478-B1E6-2B8B035D9EDC}");
        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.PolygonCenter_24x24;
    }
}
