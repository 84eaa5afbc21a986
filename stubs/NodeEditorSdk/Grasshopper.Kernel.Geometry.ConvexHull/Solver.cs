// Stand-in for the node editor's convex hull solver: NetTopologySuite finds the hull, it comes back as node indices.
using System.Collections.Generic;
using NetTopologySuite.Geometries;

namespace Grasshopper.Kernel.Geometry.ConvexHull
{
  public static class Solver
  {
    /// <summary>
    /// Fills hull with the indices of the nodes on the convex hull of the non-null nodes,
    /// counter-clockwise, each corner once; false when there are no nodes.
    /// </summary>
    public static bool Compute(Node2List nodes, List<int> hull)
    {
      var index = new Dictionary<Coordinate, int>();
      var sites = new List<Coordinate>();
      for (int i = 0; nodes != null && i < nodes.Count; i++)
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
      if (sites.Count == 0)
        return false;
      var shape = new NetTopologySuite.Algorithm.ConvexHull(sites.ToArray(), new GeometryFactory()).GetConvexHull();
      var corners = new List<Coordinate>(shape is Polygon polygon ? polygon.Shell.Coordinates : shape.Coordinates);
      if (shape is Polygon)
      {
        corners.RemoveAt(corners.Count - 1);
        if (!NetTopologySuite.Algorithm.Orientation.IsCCW(((Polygon)shape).Shell.CoordinateSequence))
          corners.Reverse();
      }
      hull.Clear();
      foreach (var c in corners)
        hull.Add(index[c]);
      return true;
    }
  }
}
