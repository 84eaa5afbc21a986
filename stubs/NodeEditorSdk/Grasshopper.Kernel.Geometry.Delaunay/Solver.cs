// Stand-in for the node editor's Delaunay solver: NetTopologySuite triangulates, the results come back as node indices.
using System;
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;

namespace Grasshopper.Kernel.Geometry.Delaunay
{
  public static class Solver
  {
    /// <summary>The triangles of the non-null nodes (nodes closer than tolerance merge); null when the nodes can't be solved.</summary>
    public static List<Face> Solve_Faces(Node2List nodes, double tolerance)
    {
      Dictionary<Coordinate, int> index;
      var builder = Builder(nodes, tolerance, out index);
      if (builder == null)
        return null;
      var faces = new List<Face>();
      var triangles = builder.GetTriangles(new GeometryFactory());
      for (int i = 0; i < triangles.NumGeometries; i++)
      {
        var ring = ((Polygon)triangles.GetGeometryN(i)).ExteriorRing.Coordinates;
        int a = index[ring[0]], b = index[ring[1]], c = index[ring[2]];
        Node2 na = nodes[a], nb = nodes[b], nc = nodes[c];
        double area = (nb.x - na.x) * (nc.y - na.y) - (nc.x - na.x) * (nb.y - na.y);
        faces.Add(area >= 0 ? new Face(a, b, c) : new Face(a, c, b));
      }
      return faces;
    }

    /// <summary>
    /// The Delaunay edges of the non-null nodes as a neighbour list per node, in ascending index
    /// order, or counter-clockwise around each node when sort_radially is set.
    /// </summary>
    public static Connectivity Solve_Connectivity(Node2List nodes, double tolerance, bool sort_radially)
    {
      Dictionary<Coordinate, int> index;
      var builder = Builder(nodes, tolerance, out index);
      if (builder == null)
        return null;
      var rc = new Connectivity(nodes.Count);
      var edges = builder.GetEdges(new GeometryFactory());
      for (int i = 0; i < edges.NumGeometries; i++)
      {
        var line = edges.GetGeometryN(i).Coordinates;
        rc.Connect(index[line[0]], index[line[1]]);
      }
      for (int i = 0; i < rc.Count; i++)
      {
        Node2 n = nodes[i];
        if (sort_radially && n != null)
          rc.GetConnections(i).Sort((p, q) => Math.Atan2(nodes[p].y - n.y, nodes[p].x - n.x).CompareTo(Math.Atan2(nodes[q].y - n.y, nodes[q].x - n.x)));
        else
          rc.GetConnections(i).Sort();
      }
      return rc;
    }

    private static DelaunayTriangulationBuilder Builder(Node2List nodes, double tolerance, out Dictionary<Coordinate, int> index)
    {
      index = new Dictionary<Coordinate, int>();
      var sites = new List<Coordinate>();
      for (int i = 0; nodes != null && i < nodes.Count; i++)
      {
        if (nodes[i] == null)
          continue;
        var c = new Coordinate(nodes[i].x, nodes[i].y);
        if (index.ContainsKey(c))
          continue;
        index.Add(c, i);
        sites.Add(c);
      }
      if (sites.Count == 0)
        return null;
      var builder = new DelaunayTriangulationBuilder();
      builder.SetSites(sites);
      builder.Tolerance = Math.Max(tolerance, 0.0);
      return builder;
    }
  }
}
