// Stand-in for the node editor's list of 2-D solver nodes; entries may be null (ignored nodes).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
  public class Node2List : IEnumerable<Node2>
  {
    private readonly List<Node2> m_nodes;

    public Node2List() { m_nodes = new List<Node2>(); }

    public Node2List(IEnumerable<Node2> nodes) { m_nodes = new List<Node2>(nodes); }

    public List<Node2> InternalList => m_nodes;

    public int Count => m_nodes.Count;

    public int Capacity
    {
      get { return m_nodes.Capacity; }
      set { m_nodes.Capacity = Math.Max(value, m_nodes.Count); }
    }

    public Node2 this[int index]
    {
      get { return m_nodes[index]; }
      set { m_nodes[index] = value; }
    }

    /// <summary>The node at index (the indexer under its accessor name).</summary>
    public Node2 get_Node(int index) => m_nodes[index];

    public void Append(Node2 node) => m_nodes.Add(node);

    /// <summary>Sets every node that lies on an earlier node to null; returns how many were set.</summary>
    public int NullifyDuplicates()
    {
      int count = 0;
      for (int i = 0; i < m_nodes.Count; i++)
      {
        if (m_nodes[i] == null)
          continue;
        for (int j = 0; j < i; j++)
        {
          if (m_nodes[j] != null && m_nodes[j].x == m_nodes[i].x && m_nodes[j].y == m_nodes[i].y)
          {
            m_nodes[i] = null;
            count++;
            break;
          }
        }
      }
      return count;
    }

    /// <summary>
    /// The bounding rectangle of the non-null nodes grown by margin on every side (and made square
    /// about its centre when square is set); false when there are no nodes.
    /// </summary>
    public bool BoundingBox(double margin, bool square, ref double x0, ref double x1, ref double y0, ref double y1)
    {
      bool any = false;
      foreach (Node2 n in m_nodes)
      {
        if (n == null)
          continue;
        if (!any)
        {
          x0 = x1 = n.x;
          y0 = y1 = n.y;
          any = true;
        }
        x0 = Math.Min(x0, n.x); x1 = Math.Max(x1, n.x);
        y0 = Math.Min(y0, n.y); y1 = Math.Max(y1, n.y);
      }
      if (!any)
        return false;
      if (square)
      {
        double half = 0.5 * Math.Max(x1 - x0, y1 - y0);
        double cx = 0.5 * (x0 + x1), cy = 0.5 * (y0 + y1);
        x0 = cx - half; x1 = cx + half;
        y0 = cy - half; y1 = cy + half;
      }
      x0 -= margin; x1 += margin;
      y0 -= margin; y1 += margin;
      return true;
    }

    /// <summary>A quadtree over the non-null nodes, leaves holding at most group nodes; null when there are none.</summary>
    public Node2Tree CreateTree(double margin, bool square, int group)
    {
      double x0 = 0, x1 = 0, y0 = 0, y1 = 0;
      if (!BoundingBox(margin, square, ref x0, ref x1, ref y0, ref y1))
        return null;
      var indices = new List<int>();
      for (int i = 0; i < m_nodes.Count; i++)
        if (m_nodes[i] != null)
          indices.Add(i);
      return new Node2Tree(this, new Node2Leaf(x0, x1, y0, y1), indices, Math.Max(1, group));
    }

    public IEnumerator<Node2> GetEnumerator() => m_nodes.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
