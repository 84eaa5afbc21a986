// Stand-in for the node editor's 2-D Voronoi solver: NetTopologySuite builds the diagram, each cell is clipped to the outline.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;

namespace Grasshopper.Kernel.Geometry.Voronoi
{
  public static class Solver
  {
    /// <summary>
    /// One cell per node, clipped to the outline; null for null nodes and for later copies of a
    /// node. Null when the outline is not a polygon.
    /// </summary>
    public static List<Cell2> Solve_BruteForce(Node2List nodes, IEnumerable<Node2> outline)
    {
      var boundary = Outline(outline);
      if (boundary == null || nodes == null)
        return null;
      var index = new Dictionary<Coordinate, int>();
      var sites = new List<Coordinate>();
      for (int i = 0; i < nodes.Count; i++)
      {
        if (nodes[i] == null)
          continue;
        var c = new Coordinate(nodes[i].x, nodes[i].y);
        if (!index.ContainsKey(c))
        {
          index.Add(c, i);
          sites.Add(c);
        }
      }

      var shapes = new NetTopologySuite.Geometries.Geometry[nodes.Count];
      if (sites.Count == 1)
      {
        shapes[index[sites[0]]] = boundary;
      }
      else if (sites.Count > 1)
      {
        var builder = new VoronoiDiagramBuilder();
        builder.SetSites(sites);
        var frame = new Envelope(boundary.EnvelopeInternal);
        foreach (var c in sites)
          frame.ExpandToInclude(c);
        frame.ExpandBy(frame.Width + frame.Height);
        builder.ClipEnvelope = frame;
        var diagram = builder.GetDiagram(new GeometryFactory());
        for (int i = 0; i < diagram.NumGeometries; i++)
        {
          var cell = diagram.GetGeometryN(i);
          shapes[index[(Coordinate)cell.UserData]] = cell.Intersection(boundary);
        }
      }

      var cells = new List<Cell2>(nodes.Count);
      for (int i = 0; i < nodes.Count; i++)
        cells.Add(shapes[i] == null ? null : new Cell2(nodes[i], Corners(shapes[i])));
      return cells;
    }

    /// <summary>
    /// One cell per node: the outline cut by the bisector of the node and each of its Delaunay
    /// neighbours. Null for null nodes; null when the outline is not a polygon.
    /// </summary>
    public static List<Cell2> Solve_Connectivity(Node2List nodes, Delaunay.Connectivity connectivity, IEnumerable<Node2> outline)
    {
      var boundary = outline == null ? null : outline.Where(n => n != null).ToList();
      if (nodes == null || connectivity == null || boundary == null || boundary.Count < 3)
        return null;
      var cells = new List<Cell2>(nodes.Count);
      for (int i = 0; i < nodes.Count; i++)
      {
        Node2 n = nodes[i];
        if (n == null)
        {
          cells.Add(null);
          continue;
        }
        var cell = new Cell2(n, boundary);
        foreach (int j in connectivity.GetConnections(i))
        {
          Node2 m = nodes[j];
          double mx = 0.5 * (n.x + m.x), my = 0.5 * (n.y + m.y);
          // The bisector runs through the midpoint, square to the line between both sites.
          cell.Slice(new Line2(mx, my, mx - (m.y - n.y), my + (m.x - n.x)));
        }
        cells.Add(cell);
      }
      return cells;
    }

    private static Polygon Outline(IEnumerable<Node2> outline)
    {
      var ring = outline == null ? new List<Coordinate>() : outline.Where(n => n != null).Select(n => new Coordinate(n.x, n.y)).ToList();
      if (ring.Count < 3)
        return null;
      ring.Add(ring[0]);
      var polygon = new GeometryFactory().CreatePolygon(ring.ToArray());
      return polygon.IsValid ? polygon : null;
    }

    /// <summary>The corners of a clipped cell, counter-clockwise; none when the cell clipped away.</summary>
    private static List<Node2> Corners(NetTopologySuite.Geometries.Geometry shape)
    {
      var corners = new List<Node2>();
      var polygon = shape as Polygon;
      if (polygon == null || polygon.IsEmpty)
        return corners;
      var ring = polygon.Shell.Coordinates.ToList();
      ring.RemoveAt(ring.Count - 1);
      if (!NetTopologySuite.Algorithm.Orientation.IsCCW(polygon.Shell.CoordinateSequence))
        ring.Reverse();
      foreach (var c in ring)
        corners.Add(new Node2(c.X, c.Y));
      return corners;
    }
  }
}
