// Stand-in for the node editor's 2-D proximity search: the nearest other nodes of one node, within a radius band.
using System.Collections.Generic;

namespace Grasshopper.Kernel.Geometry
{
  public class Node2Proximity
  {
    private readonly List<double> m_distances = new List<double>();

    public Node2Proximity(Node2 node, int index, int maximum, double min_radius, double max_radius)
    {
      Node = node;
      Index = index;
      Maximum = maximum;
      MinRadius = min_radius;
      MaxRadius = max_radius;
      IndexList = new List<int>();
    }

    internal Node2 Node { get; }
    internal int Index { get; }
    internal int Maximum { get; }
    internal double MinRadius { get; }
    internal double MaxRadius { get; }

    /// <summary>Indices of the nodes found, nearest first.</summary>
    public List<int> IndexList { get; }

    public int CurrentCount => IndexList.Count;

    /// <summary>The distance beyond which nothing more can be taken.</summary>
    internal double Limit => Maximum > 0 && IndexList.Count >= Maximum ? m_distances[m_distances.Count - 1] : double.MaxValue;

    internal void Offer(int index, double distance)
    {
      if (index == Index || Maximum <= 0 || distance < MinRadius || distance > MaxRadius)
        return;
      int at = m_distances.Count;
      while (at > 0 && (m_distances[at - 1] > distance || (m_distances[at - 1] == distance && IndexList[at - 1] > index)))
        at--;
      if (at >= Maximum)
        return;
      m_distances.Insert(at, distance);
      IndexList.Insert(at, index);
      if (IndexList.Count > Maximum)
      {
        m_distances.RemoveAt(Maximum);
        IndexList.RemoveAt(Maximum);
      }
    }
  }
}
