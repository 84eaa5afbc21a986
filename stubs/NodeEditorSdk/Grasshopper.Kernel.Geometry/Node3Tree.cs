// Stand-in for the node editor's oc-tree over a node list: leaves split in eight while they hold more than the group size.
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
  public class Node3Tree
  {
    private readonly Node3List m_nodes;
    private readonly Node3Leaf m_root;

    internal Node3Tree(Node3List nodes, Node3Leaf root, List<int> indices, int group)
    {
      m_nodes = nodes;
      m_root = root;
      Fill(root, indices, group, 0);
    }

    private void Fill(Node3Leaf leaf, List<int> indices, int group, int depth)
    {
      if (indices.Count == 0)
        return;
      // Nodes that lie on each other can't be parted: past a depth of 32 a leaf keeps them all.
      if (indices.Count <= group || depth >= 32)
      {
        leaf.Nodes = indices;
        return;
      }
      double xm = leaf.x_mid, ym = leaf.y_mid, zm = leaf.z_mid;
      leaf.Children = new Node3Leaf[8];
      var parts = new List<int>[8];
      for (int k = 0; k < 8; k++)
      {
        bool right = (k & 1) != 0, back = (k & 2) != 0, top = (k & 4) != 0;
        leaf.Children[k] = new Node3Leaf(right ? xm : leaf.x_min, right ? leaf.x_max : xm,
                                         back ? ym : leaf.y_min, back ? leaf.y_max : ym,
                                         top ? zm : leaf.z_min, top ? leaf.z_max : zm);
        parts[k] = new List<int>();
      }
      foreach (int i in indices)
      {
        Node3 n = m_nodes[i];
        parts[(n.x >= xm ? 1 : 0) | (n.y >= ym ? 2 : 0) | (n.z >= zm ? 4 : 0)].Add(i);
      }
      for (int k = 0; k < 8; k++)
        Fill(leaf.Children[k], parts[k], group, depth + 1);
    }

    /// <summary>Runs the action on every leaf, depth first; empty leaves too unless skipEmpty is set.</summary>
    public void PerformAction(Node3Leaf.ILeafAction action, bool skipEmpty)
    {
      Visit(m_root, action, skipEmpty);
    }

    private void Visit(Node3Leaf leaf, Node3Leaf.ILeafAction action, bool skipEmpty)
    {
      if (leaf.Children == null)
      {
        if (!skipEmpty || leaf.Nodes != null)
          action.LeafAction(leaf);
        return;
      }
      foreach (Node3Leaf child in leaf.Children)
        Visit(child, action, skipEmpty);
    }

    /// <summary>Fills the search with the nearest nodes, visiting only leaves that can still hold closer ones.</summary>
    public void SolveProximity(Node3Proximity search)
    {
      if (search.Node == null)
        return;
      Search(m_root, search);
    }

    private void Search(Node3Leaf leaf, Node3Proximity search)
    {
      Node3 n = search.Node;
      double d = Math.Sqrt(leaf.DistanceSquared(n.x, n.y, n.z));
      if (d > search.MaxRadius || d > search.Limit)
        return;
      if (leaf.Children == null)
      {
        if (leaf.Nodes != null)
          foreach (int i in leaf.Nodes)
            search.Offer(i, Math.Sqrt(n.DistanceSquared(m_nodes[i])));
        return;
      }
      var order = new List<Node3Leaf>(leaf.Children);
      order.Sort((a, b) => a.DistanceSquared(n.x, n.y, n.z).CompareTo(b.DistanceSquared(n.x, n.y, n.z)));
      foreach (Node3Leaf child in order)
        Search(child, search);
    }
  }
}
