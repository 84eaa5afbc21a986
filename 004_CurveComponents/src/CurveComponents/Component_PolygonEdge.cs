/*
 * Builds a regular polygon in Grasshopper from one edge, given as two points, plus a third point
 * that sets the polygon's plane and which side of the edge the polygon lies on. SolveInstance
 * reads the four inputs and stops early on missing, invalid or degenerate input. It then finds the
 * centre from the half edge length and the side count, and produces the other corners by rotating
 * the start point about that centre. It outputs the closed polyline, the centre and both radii.
 */
using System;


using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
    public class Component_PolygonEdge : GH_Component
    {
        public Component_PolygonEdge() : base("Polygon Edge", "PolEdge",
            "Create a polygon from a single edge.",
            "Curve", "Primitive")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Edge Start", "E0", "Start point of polygon edge.", GH_ParamAccess.item);
            pManager.AddPointParameter("Edge End", "E1", "End point of polygon edge.", GH_ParamAccess.item);
            pManager.AddPointParameter("Plane Point", "P", "Point on polygon plane.", GH_ParamAccess.item);
            // Segments is the number of sides and corners, defaulting to a hexagon.
            pManager.AddIntegerParameter("Segments", "S", "Number of segments", GH_ParamAccess.item, 6);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polygon", "P", "Polygon", GH_ParamAccess.item);
            pManager.AddPointParameter("Centre", "C", "Centre of polygon", GH_ParamAccess.item);
            pManager.AddNumberParameter("Corner Radius", "Rc", "Distance from centre to polygon corner.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Edge Radius", "Rc", "Distance from centre to edge mid-points.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            var start_point = Point3d.Unset;
            var edge_point = Point3d.Unset;
            var plane_point = Point3d.Unset;
            var C = 0;

            if (!access.GetData(0, ref start_point)) { return; }
            if (!access.GetData(1, ref edge_point)) { return; }
            if (!access.GetData(2, ref plane_point)) { return; }
            if (!access.GetData(3, ref C)) { return; }

            if (!start_point.IsValid) { return; }
            if (!edge_point.IsValid) { return; }
            if (!plane_point.IsValid) { return; }

            if (C < 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polygon must have at least 3 sides.");
                return;
            }

            var edge_vector = edge_point - start_point;
            // A zero-length edge would give no plane x axis and a polygon of zero size.
            if (edge_vector.IsTiny(1e-12))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Edge length cannot be zero.");
                return;
            }

            var plane_vector = plane_point - start_point;
            if (plane_vector.IsTiny(1e-12))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane point may not be co-linear with the edge.");
                return;
            }

            // IsParallelTo reports both parallel and antiparallel vectors, so a plane point on
            // either extension of the edge line, within 0.1 degrees, is rejected.
            if (plane_vector.IsParallelTo(edge_vector, Rhino.RhinoMath.ToRadians(0.1)) != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane point may not be co-linear with the edge.");
                return;
            }

            // Origin is the edge start and x runs along the edge, so the plane's y axis points to
            // the plane point's side of the edge and the centre is built on that side.
            var plane = new Plane(start_point, edge_vector, plane_point - start_point);

            if (!plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The three points do not define a valid plane.");
                return;
            }

            // This is half the central angle of one side, for example pi/6 for a hexagon.
            var interior_angle = Math.PI / C;
            var tangent = Math.Tan(interior_angle);
            var tangent_1 = edge_vector.Length / 2.0;
            // This is the apothem, half edge divided by tan(pi/C). For C = 6 and edge length 2 it
            // is 1 / tan(30°) ≈ 1.732, which puts the centre at plane coordinates (1, 1.732).
            var tangent_2 = tangent_1 / tangent;

            var middle = plane.PointAt(tangent_1, tangent_2);

            // The polyline holds C corners plus a repeat of the start point, which closes it.
            var polyline = new Polyline(C + 1);

            var point_0 = start_point;
            var point_1 = edge_point;

            polyline.Add(point_0);
            polyline.Add(point_1);

            // A rotation by one step of 2pi/C would map the start onto the edge end, which is
            // already added, so the loop begins at two steps. At i = C the angle is 2pi, which
            // returns to the start and closes the polygon.
            for (var i = 2; i <= C; i++)
            {
                var angle = (interior_angle * 2.0) * i;
                var xform = Transform.Rotation(angle, plane.ZAxis, middle);
                var xformed = point_0;
                xformed.Transform(xform);
                polyline.Add(xformed);
            }

            access.SetData(0, polyline);
            access.SetData(1, middle);
            // This is the distance from the centre to the edge start, a corner. For the hexagon
            // example it is sqrt(1 + 3) = 2.
            access.SetData(2, middle.DistanceTo(plane.Origin));
            access.SetData(3, tangent_2);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this id to find the component in saved files, so it has to stay the
            // same.
            get { return new Guid("{F4568CE6-AADE-4511-8F32-F27D8A6BF9E9}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Polygon_Edge_24x24;
            }
        }
    }
}
