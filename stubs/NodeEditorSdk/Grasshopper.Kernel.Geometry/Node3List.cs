// Stand-in for the node editor's list of 3-D solver nodes; entries may be null (ignored nodes).
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
  public class Node3List
  {
    private readonly List<Node3> m_nodes = new List<Node3>();

    public int Count => m_nodes.Count;

    public Node3 this[int index]
    {
      get { return m_nodes[index]; }
      set { m_nodes[index] = value; }
    }

    public void Append(Node3 node) => m_nodes.Add(node);

    /// <summary>An oc-tree over the non-null nodes, leaves holding at most group nodes (cubes when square is set); null when there are none.</summary>
    public Node3Tree CreateTree(double margin, bool square, int group)
    {
      var indices = new List<int>();
      double x0 = 0, x1 = 0, y0 = 0, y1 = 0, z0 = 0, z1 = 0;
      for (int i = 0; i < m_nodes.Count; i++)
      {
        Node3 n = m_nodes[i];
        if (n == null)
          continue;
        if (indices.Count == 0)
        {
          x0 = x1 = n.x; y0 = y1 = n.y; z0 = z1 = n.z;
        }
        x0 = Math.Min(x0, n.x); x1 = Math.Max(x1, n.x);
        y0 = Math.Min(y0, n.y); y1 = Math.Max(y1, n.y);
        z0 = Math.Min(z0, n.z); z1 = Math.Max(z1, n.z);
        indices.Add(i);
      }
      if (indices.Count == 0)
        return null;
      if (square)
      {
        double half = 0.5 * Math.Max(x1 - x0, Math.Max(y1 - y0, z1 - z0));
        double cx = 0.5 * (x0 + x1), cy = 0.5 * (y0 + y1), cz = 0.5 * (z0 + z1);
        x0 = cx - half; x1 = cx + half; y0 = cy - half; y1 = cy + half; z0 = cz - half; z1 = cz + half;
      }
      var root = new Node3Leaf(x0 - margin, x1 + margin, y0 - margin, y1 + margin, z0 - margin, z1 + margin);
      return new Node3Tree(this, root, indices, Math.Max(1, group));
    }
  }
}
