// Stand-in for the node editor's oc-tree leaf: a box, the indices of the nodes in it, and its eight sub-leaves once split.
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
  public class Node3Leaf
  {
    public double x_min, x_max, y_min, y_max, z_min, z_max;

    /// <summary>Indices of the nodes in this leaf; null when it holds none.</summary>
    public List<int> Nodes;

    internal Node3Leaf[] Children;

    internal Node3Leaf(double x0, double x1, double y0, double y1, double z0, double z1)
    {
      x_min = x0; x_max = x1; y_min = y0; y_max = y1; z_min = z0; z_max = z1;
    }

    public double x_mid => 0.5 * (x_min + x_max);
    public double y_mid => 0.5 * (y_min + y_max);
    public double z_mid => 0.5 * (z_min + z_max);

    /// <summary>Squared distance from (x, y, z) to this leaf's box (0 inside).</summary>
    internal double DistanceSquared(double x, double y, double z)
    {
      double dx = x < x_min ? x_min - x : (x > x_max ? x - x_max : 0.0);
      double dy = y < y_min ? y_min - y : (y > y_max ? y - y_max : 0.0);
      double dz = z < z_min ? z_min - z : (z > z_max ? z - z_max : 0.0);
      return dx * dx + dy * dy + dz * dz;
    }

    public enum VorLeafRecursionResult
    {
      Continue
    }

    /// <summary>What a tree does to each of its leaves.</summary>
    public interface ILeafAction
    {
      VorLeafRecursionResult LeafAction(Node3Leaf Leaf);
    }
  }
}
