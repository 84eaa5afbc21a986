// Stand-in for the node editor's Delaunay connectivity: for every node, the indices of the nodes it shares an edge with.
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry.Delaunay
{
  public class Connectivity
  {
    private readonly List<List<int>> m_map;

    internal Connectivity(int count)
    {
      m_map = new List<List<int>>(count);
      for (int i = 0; i < count; i++)
        m_map.Add(new List<int>());
    }

    /// <summary>The number of nodes (one entry per node of the list solved).</summary>
    public int Count => m_map.Count;

    public List<int> GetConnections(int index) => m_map[index];

    internal void Connect(int a, int b)
    {
      if (a == b || m_map[a].Contains(b))
        return;
      m_map[a].Add(b);
      m_map[b].Add(a);
    }
  }
}
