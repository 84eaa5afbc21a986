/*
 * Provides a component that reads a curve as a polyline and outputs three kinds of center: the
 * plain average of its distinct vertices, the length-weighted average of its segment midpoints,
 * and the area centroid of a closed, planar outline. AreaCenter may transform the polyline it
 * receives in place, so it is called last, after the other two centers have been read from the
 * untransformed vertices. Any center that comes back invalid, such as the Unset point from a
 * refused area centroid, leaves its output empty.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_PolygonCenterPoint : GH_Component
  {
    public Component_PolygonCenterPoint()
      : base("Polygon Center", "PCen", "Find the center point (average) for a polyline.", "Curve", "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "P", "Polyline to average.", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Center(V)", "Cv", "Average of polyline vertices.", GH_ParamAccess.item);
      pManager.AddPointParameter("Center(E)", "Ce", "Average of polyline edges", GH_ParamAccess.item);
      pManager.AddPointParameter("Center(A)", "Ca", "Area centroid of polyline shape", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve)) return;
      Polyline polyline;
      // Only curves that are exactly polylines pass; anything else stops with an error and no
      // outputs.
      if (!curve.TryGetPolyline(out polyline))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot convert input curve to polyline");
        return;
      }

      Point3d vertex = VertexCenter(polyline);
      Point3d edge = EdgeCenter(polyline);
      Point3d area = AreaCenter(polyline);

      if (vertex.IsValid) DA.SetData(0, vertex);
      if (edge.IsValid) DA.SetData(1, edge);
      if (area.IsValid) DA.SetData(2, area);
    }

    /// <summary>
    /// A closed polyline repeats its first vertex at the end, so that last vertex is skipped and
    /// the sum is divided by count − 1; a closed square stored as five points therefore averages
    /// its four corners.
    /// </summary>
    private Point3d VertexCenter(Polyline polygon)
    {
      Point3d center = Point3d.Origin;
      bool close = polygon.IsClosed;
      int count = polygon.Count;
      for (int i = 0; i < count; i++)
      {
        if (i == count - 1 & close) break;
        center += polygon[i];
      }
      if (close)
        center /= (double)(count - 1);
      else
        center /= (double)(count);

      return center;
    }

    /// <summary>
    /// Each segment's midpoint is weighted by the segment's length, giving the centroid of the
    /// polyline as a wire. For (0,0,0), (2,0,0), (2,1,0), the moments (2,0,0) and (2,0.5,0) sum to
    /// (4,0.5,0), and dividing by the total length 3 gives about (1.333, 0.167, 0).
    /// </summary>
    private Point3d EdgeCenter(Polyline polygon)
    {
      Point3d moment = Point3d.Origin;
      double length = 0.0;
      bool close = polygon.IsClosed;
      int count = polygon.Count;
      for (int i = 0; i < count - 1; i++)
      {
        Point3d a = polygon[i];
        Point3d b = polygon[i + 1];
        double d = a.DistanceTo(b);
        length += d;
        moment += (0.5 * (a + b)) * d;
      }
      moment /= length;

      return moment;
    }

    /// <summary>
    /// Open polylines return Unset with a blank-level message. Otherwise the outline is moved into
    /// world XY when needed, the shoelace sums give its signed area and centroid there, and the
    /// centroid is mapped back to the polyline's own plane.
    /// </summary>
    private Point3d AreaCenter(Polyline polygon)
    {
      if (!polygon.IsClosed)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Area centroids of non-closed polygons cannot be calculated");
        return Point3d.Unset;
      }

      // Find out if polyline is planar
      int count = polygon.Count;
      bool planar = true;
      // The polygon counts as already lying in world XY when every vertex from index 1 on has |Z|
      // of at most 1e-6; index 0 is skipped, and in a closed polyline the last vertex coincides
      // with it.
      for (int i = 1; i < count; i++)
      {
        double zeps = Math.Abs(polygon[i].Z);
        if (zeps > 1e-6)
        {
          planar = false;
          break;
        }
      }

      Transform x = Transform.Identity;
      Transform i_x = Transform.Identity;

      if (!planar)
      {
        // Fit plane to polyline and rotate to world XY
        Plane fitplane;
        double deviation;
        if (Plane.FitPlaneToPoints(polygon, out fitplane, out deviation) == PlaneFitResult.Failure)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Area centroids of non-planar polygons cannot be calculated");
          return Point3d.Unset;
        }
        // A fit deviation above ten times the document tolerance counts as non-planar, so the
        // centroid is refused rather than computed from a flattened outline.
        if (deviation > 10.0 * DocumentTolerance())
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Area centroids of non-planar polygons cannot be calculated");
          return Point3d.Unset;
        }

        x = Transform.PlaneToPlane(fitplane, Plane.WorldXY);
        i_x = Transform.PlaneToPlane(Plane.WorldXY, fitplane);
        // This moves the Polyline object passed in by SolveInstance; i_x is kept so the centroid
        // can be mapped back to the original plane.
        polygon.Transform(x);
      }

      // Area of polyline
      double area = 0.0;
      for (int i = 0; i < count - 1; i++)
      {
        double x1 = polygon[i].X;
        double y1 = polygon[i].Y;
        double x2 = polygon[i + 1].X;
        double y2 = polygon[i + 1].Y;
        // This is the shoelace sum over consecutive vertex pairs; because the last vertex repeats
        // the first, the closing edge is included. Counter-clockwise outlines give a positive area
        // and clockwise ones a negative area.
        area = area + (x1 * y2 - x2 * y1);
      }
      area *= 0.5;

      // Centroid
      double cx = 0.0;
      double cy = 0.0;

      for (int i = 0; i < count - 1; i++)
      {
        double x1 = polygon[i].X;
        double y1 = polygon[i].Y;
        double x2 = polygon[i + 1].X;
        double y2 = polygon[i + 1].Y;
        cx = cx + (x1 + x2) * (x1 * y2 - x2 * y1);
        cy = cy + (y1 + y2) * (x1 * y2 - x2 * y1);
      }
      // The sign of the area cancels against the sign of the sums, so orientation does not change
      // the result. For the unit square (0,0),(1,0),(1,1),(0,1),(0,0), the area is 1, the cx and
      // cy sums are both 3, and the centroid is (0.5, 0.5).
      cx = (1 / (6 * area)) * cx;
      cy = (1 / (6 * area)) * cy;
      Point3d centroid = new Point3d(cx, cy, 0.0);

      // Centroids computed in world XY are returned to the fitted plane; planar input was never
      // moved, so it is left as is.
      if (!planar) centroid.Transform(i_x);

      return centroid;
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{59E94548-CEFD-4774-B3DE-48142FC783FB}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return CurveComponents.Properties.Resources.PolygonCenter_24x24; }
    }

  }
}
