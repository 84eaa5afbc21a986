/*
 * Builds a planar Voronoi diagram and returns one curve per cell. The points are flattened to the
 * supplied or best-fit plane, and duplicates are nullified. The cells are clipped either by the
 * box/plane intersection or, when that is unavailable, by a rectangle derived from the flattened
 * points' bounding box. Small inputs, or a menu-set override, use the brute-force solver; all
 * other inputs use the Delaunay-based solver. Each cell becomes a polyline, or a polycurve when a
 * radius is given, and is transformed with flatteningTransform. The brute-force override is
 * toggled from the context menu, shown as the component message, and stored with the document.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Geometry.Voronoi;
using Grasshopper.Kernel.Geometry.Delaunay;
using Grasshopper.Kernel.Geometry.ConvexHull;

namespace TriangulationComponents
{
  public class Component_PlanarVoronoi_OBSOLETE : GH_Component
  {
    public Component_PlanarVoronoi_OBSOLETE() : base("Voronoi", "Voronoi", "Planar voronoi diagram for a collection of points", "Mesh", "Triangulation")
    {
      // The override starts off, and UpdateMessage keeps the displayed message in step with it.
      m_brute_force = false;
      UpdateMessage();
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points for Voronoi diagram", GH_ParamAccess.list);
      pManager.AddNumberParameter("Radius", "R", "Optional cell radius", GH_ParamAccess.item);
      pManager.AddBoxParameter("Box", "B", "Optional containment box for diagram.", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "Pl", "Optional base plane. If no plane is provided, then the best-fit plane will be used.", GH_ParamAccess.item);
      pManager[1].Optional = true;
      pManager[2].Optional = true;
      pManager[3].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Cells", "C", "Cells of the voronoi diagram.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> points = new List<GH_Point>();
      if (DA.GetDataList(0, points))
      {

        // Error checking
        if (DA.Util_CountNullRefs(points) > 0)
        {
          points = DA.Util_RemoveNullRefs(points);
        }
        // A single point is enough, unlike the triangulation components, which need two or three.
        if (points.Count == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for voronoi diagram. You need at least one.");
          return;
        }
        // double.MaxValue marks that no radius was given; it stays unchanged when input 1 is empty
        // and later selects plain polyline cells.
        double r = double.MaxValue;
        DA.GetData(1, ref r);
        // Radii below the document tolerance, including zero and negative values, are raised to
        // the tolerance; for example, r = 0.001 with tolerance 0.01 becomes 0.01 and a warning is
        // added.
        if (r < DocumentTolerance())
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Radius too small.");
          r = DocumentTolerance();
        }
        var basePlane = Plane.Unset;
        DA.GetData(3, ref basePlane);

        // Project points to input references
        Transform projectionTransform = default(Transform);
        Transform flatteningTransform = default(Transform);
        Node2List flattenedPoints = null;
        if (!TwoDUtil.MapPointsToPlane(points, ref basePlane, ref projectionTransform, ref flatteningTransform, ref flattenedPoints))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
          return;
        }
        // NullifyDuplicates returns the number of duplicates found, which is reported as a warning
        // rather than treated as an error.
        int d = flattenedPoints.NullifyDuplicates();
        if (d > 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, d + " duplicate points were found. They will be ignored during the solution.");
        }

        // Create containment boundary
        GH_Box box = null;
        DA.GetData(2, ref box);
        Node2List boundary = null;
        if (box is object)
        {
          // BoxPlaneBoundary returns null when the plane cuts the box in fewer than three hull
          // points, and the bounding rectangle below is then used instead.
          boundary = BoxPlaneBoundary(box.Value, basePlane);
        }
        if (boundary is null)
        {
          double minx = 0.0, maxx = 0.0, miny = 0.0, maxy = 0.0;
          // The fallback boundary uses the corners (minx,miny), (maxx,miny), (maxx,maxy),
          // (minx,maxy), all in flattened plane coordinates.
          flattenedPoints.BoundingBox(2.0, false, ref minx, ref maxx, ref miny, ref maxy);
          boundary = new Node2List();
          boundary.Append(new Node2(minx, miny));
          boundary.Append(new Node2(maxx, miny));
          boundary.Append(new Node2(maxx, maxy));
          boundary.Append(new Node2(minx, maxy));
        }

        // Compute voronoi diagram
        List<Cell2> diagram;
        // Fewer than 20 points always use brute force, so 19 points take this branch, while 20
        // points use the Delaunay path unless the override is set.
        if (m_brute_force || flattenedPoints.Count < 20)
        {
          diagram = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_BruteForce(flattenedPoints, boundary.InternalList);
        }
        else
        {
          // The Delaunay connectivity is computed first and then passed to the Voronoi solver
          // together with the points and the boundary.
          Connectivity connectivity = Grasshopper.Kernel.Geometry.Delaunay.Solver.Solve_Connectivity(flattenedPoints, 0.001, true);
          diagram = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_Connectivity(flattenedPoints, connectivity, boundary.InternalList);
        }
        if (diagram is null)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Voronoi diagram could not be solved");
          return;
        }

        // Convert cells to curves
        var cells = new List<GH_Curve>();
        int i = 0;
        int loopTo = diagram.Count - 1;
        for (i = 0; i <= loopTo; i++)
        {
          // A null cell, or one with fewer than two corners, adds a null entry so that the cells
          // list keeps the same index order as diagram.
          if (diagram[i] is null || diagram[i].C.Count < 2)
          {
            cells.Add(null);
          }
          else if (r == double.MaxValue)
          {
            // With no radius, the cell is output as straight polyline segments.
            Polyline pl = diagram[i].ToPolyline();
            if (pl is null)
            {
              cells.Add(null);
            }
            else
            {
              PolylineCurve pc = new PolylineCurve(pl);
              cells.Add(new GH_Curve(pc));
            }
          }
          else
          {
            // With a radius, the cell is built as a polycurve using r; a null result also adds a
            // null entry.
            PolyCurve pc = diagram[i].ToPolyCurve(r);
            if (pc is null)
            {
              cells.Add(null);
            }
            else
            {
              cells.Add(new GH_Curve(pc));
            }
          }
        }
        int j = 0;
        int loopTo1 = cells.Count - 1;
        for (j = 0; j <= loopTo1; j++)
        {
          if (cells[j] is object)
          {
            // The cells are solved in flattened coordinates, so each non-null curve is moved with
            // flatteningTransform from MapPointsToPlane; null entries pass through unchanged.
            cells[j].Value.Transform(flatteningTransform);
          }
        }

        // Report results
        DA.SetDataList(0, cells);

      }
    }

    /// <summary>
    /// Intersects the twelve box edges with the plane and returns the hull of the hit points in
    /// plane coordinates, a polygon of up to six corners; null where it has fewer than three.
    /// </summary>
    public static Node2List BoxPlaneBoundary(Box box, Plane plane)
    {
      // The twelve edges are given in normalized box coordinates: four around the bottom face,
      // four vertical, and four around the top face.
      var edges = new List<Line>(12);
      edges.Add(new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(1.0, 0.0, 0.0)));
      edges.Add(new Line(box.PointAt(1.0, 0.0, 0.0), box.PointAt(1.0, 1.0, 0.0)));
      edges.Add(new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(0.0, 1.0, 0.0)));
      edges.Add(new Line(box.PointAt(0.0, 1.0, 0.0), box.PointAt(0.0, 0.0, 0.0)));
      edges.Add(new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(0.0, 0.0, 1.0)));
      edges.Add(new Line(box.PointAt(1.0, 0.0, 0.0), box.PointAt(1.0, 0.0, 1.0)));
      edges.Add(new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(1.0, 1.0, 1.0)));
      edges.Add(new Line(box.PointAt(0.0, 1.0, 0.0), box.PointAt(0.0, 1.0, 1.0)));
      edges.Add(new Line(box.PointAt(0.0, 0.0, 1.0), box.PointAt(1.0, 0.0, 1.0)));
      edges.Add(new Line(box.PointAt(1.0, 0.0, 1.0), box.PointAt(1.0, 1.0, 1.0)));
      edges.Add(new Line(box.PointAt(1.0, 1.0, 1.0), box.PointAt(0.0, 1.0, 1.0)));
      edges.Add(new Line(box.PointAt(0.0, 1.0, 1.0), box.PointAt(0.0, 0.0, 1.0)));
      var pts = new Node2List();
      pts.Capacity = 6;
      int i = 0;
      int loopTo = edges.Count - 1;
      for (i = 0; i <= loopTo; i++)
      {
        // Only hits with t in [0,1] lie on the edge segment; edges for which LinePlane returns
        // false add no point.
        if (Intersection.LinePlane(edges[i], plane, out double t) && t >= 0.0 && t <= 1.0)
        {
          var p = edges[i].PointAt(t);
          // Each hit is stored as its plane x,y parameters, which matches the flattened space used
          // by the solvers.
          plane.ClosestParameter(p, out double x, out double y);
          pts.Append(new Node2(x, y));
        }
      }
      var nodes = new List<int>();
      // The hull orders the hit points into a convex polygon; its boolean result is not checked,
      // so the count check below decides whether the result is used.
      Grasshopper.Kernel.Geometry.ConvexHull.Solver.Compute(pts, nodes);
      var hull = new Node2List();
      int j = 0;
      int loopTo1 = nodes.Count - 1;
      for (j = 0; j <= loopTo1; j++)
      {
        hull.Append(pts.get_Node(nodes[j]));
      }
      if (hull.Count < 3)
      {
        return null;
      }
      return hull;
    }

    /// <summary>
    /// When set, this flag forces the brute-force solver for every point count. It is toggled from
    /// the menu and saved under "BruteForceOverride".
    /// </summary>
    protected bool m_brute_force;

    /// <summary>
    /// Hidden exposure keeps this component off the toolbar.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    public override Guid ComponentGuid { get { return new Guid("{EE9261AB-75A4-478f-B483-A50B755B07FD}"); } }
    protected override System.Drawing.Bitmap Icon { get { return My.Resources.Resources.Voronoi_24x24; } }

    protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
      // The menu item's check mark mirrors the current flag.
      Menu_AppendItem(menu, "Brute Force", BruteForce_Clicked, true, m_brute_force);
    }
    private void BruteForce_Clicked(object sender, EventArgs e)
    {
      // After the flag is flipped, the message is updated and the solution is expired so that the
      // diagram is recomputed with the other solver.
      m_brute_force = !m_brute_force;
      UpdateMessage();
      ExpireSolution(true);
    }
    private void UpdateMessage()
    {
      if (m_brute_force)
      {
        Message = "Brute Force";
      }
      else
      {
        Message = null;
      }
    }
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The flag is written before the base data under the key that Read looks for.
      writer.SetBoolean("BruteForceOverride", m_brute_force);
      return base.Write(writer);
    }
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Resetting the flag first means documents without the key load with brute force off.
      m_brute_force = false;
      if (reader.ItemExists("BruteForceOverride"))
      {
        m_brute_force = reader.GetBoolean("BruteForceOverride");
      }
      UpdateMessage();
      return base.Read(reader);
    }
  }
}
