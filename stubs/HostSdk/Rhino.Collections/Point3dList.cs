// Stand-in for the host SDK's point list: a plain list of points.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
  public class Point3dList : RhinoList<Point3d>
  {
    public Point3dList() { }

    public Point3dList(IEnumerable<Point3d> points) : base(points) { }

    public Point3d First => Count > 0 ? this[0] : Point3d.Unset;

    public Point3d Last => Count > 0 ? this[Count - 1] : Point3d.Unset;

    public Point3dList(int initialCapacity) : base(initialCapacity) { }

    public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));

    public void Transform(Transform xform)
    {
      for (int i = 0; i < Count; i++)
      {
        var p = this[i];
        p.Transform(xform);
        this[i] = p;
      }
    }

    /// <summary>The points' Z coordinates, to read and set by index.</summary>
    public CoordinateAccess Z => new CoordinateAccess(this);

    public class CoordinateAccess
    {
      readonly Point3dList m_list;

      internal CoordinateAccess(Point3dList list) { m_list = list; }

      public double this[int index]
      {
        get => m_list[index].Z;
        set { var p = m_list[index]; p.Z = value; m_list[index] = p; }
      }
    }

    public BoundingBox BoundingBox
    {
      get
      {
        var box = BoundingBox.Empty;
        foreach (var p in this)
          box.Union(p);
        return box;
      }
    }
  }
}
