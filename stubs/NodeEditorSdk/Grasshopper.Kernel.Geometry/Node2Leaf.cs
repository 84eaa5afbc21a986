// Stand-in for the node editor's quadtree leaf: a rectangle, the indices of the nodes in it, and its four sub-leaves once split.
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
  public class Node2Leaf
  {
    public double x_min, x_max, y_min, y_max;

    /// <summary>Indices of the nodes in this leaf; null when it holds none.</summary>
    public List<int> Nodes;

    internal Node2Leaf[] Children;

    internal Node2Leaf(double x0, double x1, double y0, double y1)
    {
      x_min = x0; x_max = x1; y_min = y0; y_max = y1;
    }

    internal double x_mid => 0.5 * (x_min + x_max);
    internal double y_mid => 0.5 * (y_min + y_max);

    /// <summary>Squared distance from (x, y) to this leaf's rectangle (0 inside).</summary>
    internal double DistanceSquared(double x, double y)
    {
      double dx = x < x_min ? x_min - x : (x > x_max ? x - x_max : 0.0);
      double dy = y < y_min ? y_min - y : (y > y_max ? y - y_max : 0.0);
      return dx * dx + dy * dy;
    }

    public enum VorLeafRecursionResult
    {
      Continue
    }

    /// <summary>What a tree does to each of its leaves.</summary>
    public interface ILeafAction
    {
      VorLeafRecursionResult LeafAction(Node2Leaf Leaf);
    }
  }
}
