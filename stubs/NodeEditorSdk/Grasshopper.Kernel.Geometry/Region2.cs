// Stand-in for the node editor's 2-D region: a closed outline of nodes that can tell which nodes it covers.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;

namespace Grasshopper.Kernel.Geometry
{
  public class Region2
  {
    private readonly Coordinate[] m_ring;

    public Region2(IEnumerable<Node2> outline)
    {
      var ring = outline.Where(n => n != null).Select(n => new Coordinate(n.x, n.y)).ToList();
      if (ring.Count > 0)
        ring.Add(ring[0]);
      m_ring = ring.ToArray();
    }

    /// <summary>True when the node lies inside the outline or on it.</summary>
    public bool Contains(Node2 node)
    {
      if (node == null || m_ring.Length < 4)
        return false;
      return PointLocation.LocateInRing(new Coordinate(node.x, node.y), m_ring) != Location.Exterior;
    }
  }
}
