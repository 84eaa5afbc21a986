// Stand-in for the node editor's quadtree over a node list: leaves split in four while they hold more than the group size.
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
  public class Node2Tree
  {
    private readonly Node2List m_nodes;
    private readonly Node2Leaf m_root;

    internal Node2Tree(Node2List nodes, Node2Leaf root, List<int> indices, int group)
    {
      m_nodes = nodes;
      m_root = root;
      Fill(root, indices, group, 0);
    }

    private void Fill(Node2Leaf leaf, List<int> indices, int group, int depth)
    {
      if (indices.Count == 0)
        return;
      // Nodes that lie on each other can't be parted: past a depth of 32 a leaf keeps them all.
      if (indices.Count <= group || depth >= 32)
      {
        leaf.Nodes = indices;
        return;
      }
      double xm = leaf.x_mid, ym = leaf.y_mid;
      leaf.Children = new[]
      {
        new Node2Leaf(leaf.x_min, xm, leaf.y_min, ym),
        new Node2Leaf(xm, leaf.x_max, leaf.y_min, ym),
        new Node2Leaf(xm, leaf.x_max, ym, leaf.y_max),
        new Node2Leaf(leaf.x_min, xm, ym, leaf.y_max),
      };
      var parts = new[] { new List<int>(), new List<int>(), new List<int>(), new List<int>() };
      foreach (int i in indices)
      {
        Node2 n = m_nodes[i];
        bool right = n.x >= xm, top = n.y >= ym;
        parts[top ? (right ? 2 : 3) : (right ? 1 : 0)].Add(i);
      }
      for (int k = 0; k < 4; k++)
        Fill(leaf.Children[k], parts[k], group, depth + 1);
    }

    /// <summary>Runs the action on every leaf, depth first; empty leaves too unless skipEmpty is set.</summary>
    public void PerformAction(Node2Leaf.ILeafAction action, bool skipEmpty)
    {
      Visit(m_root, action, skipEmpty);
    }

    private void Visit(Node2Leaf leaf, Node2Leaf.ILeafAction action, bool skipEmpty)
    {
      if (leaf.Children == null)
      {
        if (!skipEmpty || leaf.Nodes != null)
          action.LeafAction(leaf);
        return;
      }
      foreach (Node2Leaf child in leaf.Children)
        Visit(child, action, skipEmpty);
    }

    /// <summary>Fills the search with the nearest nodes, visiting only leaves that can still hold closer ones.</summary>
    public void SolveProximity(Node2Proximity search)
    {
      if (search.Node == null)
        return;
      Search(m_root, search);
    }

    private void Search(Node2Leaf leaf, Node2Proximity search)
    {
      double d = Math.Sqrt(leaf.DistanceSquared(search.Node.x, search.Node.y));
      if (d > search.MaxRadius || d > search.Limit)
        return;
      if (leaf.Children == null)
      {
        if (leaf.Nodes != null)
          foreach (int i in leaf.Nodes)
            search.Offer(i, Math.Sqrt(search.Node.DistanceSquared(m_nodes[i])));
        return;
      }
      var order = new List<Node2Leaf>(leaf.Children);
      order.Sort((a, b) => a.DistanceSquared(search.Node.x, search.Node.y).CompareTo(b.DistanceSquared(search.Node.x, search.Node.y)));
      foreach (Node2Leaf child in order)
        Search(child, search);
    }
  }
}
