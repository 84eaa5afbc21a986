// Stand-in for the host SDK's mesh vertex list.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class MeshVertexList : List<Point3f>
  {
    public int Add(double x, double y, double z)
    {
      base.Add(new Point3f((float)x, (float)y, (float)z));
      return Count - 1;
    }

    public int Add(Point3d point) => Add(point.X, point.Y, point.Z);

    /// <summary>Setting the count adds vertices at the origin or drops the last ones.</summary>
    public new int Count
    {
      get => base.Count;
      set
      {
        if (value < base.Count)
          RemoveRange(value, base.Count - value);
        while (base.Count < value)
          base.Add(new Point3f());
      }
    }

    public bool UseDoublePrecisionVertices { get; set; }

    public Point3d Point3dAt(int index) => this[index];

    internal Mesh Owner;

    /// <summary>Sets the vertex at index; an index one past the end appends.</summary>
    public bool SetVertex(int index, Point3d vertex)
    {
      var p = new Point3f((float)vertex.X, (float)vertex.Y, (float)vertex.Z);
      if (index == Count)
        Add(p);
      else
        this[index] = p;
      return true;
    }

    public Point3d[] ToPoint3dArray() => ConvertAll(v => new Point3d(v)).ToArray();

    /// <summary>The vertices that share an edge with the vertex at index.</summary>
    public int[] GetConnectedVertices(int index)
    {
      var rc = new List<int>();
      if (Owner != null)
        foreach (var edge in Owner.EdgeUse().Keys)
          if (edge.Item1 == index || edge.Item2 == index)
            rc.Add(edge.Item1 == index ? edge.Item2 : edge.Item1);
      rc.Sort();
      return rc.ToArray();
    }
  }
}
