// Stand-in for the host SDK's leader: text at the end of a polyline whose points are kept in its plane's coordinates,
// so moving the plane moves the leader.
using System.Linq;

namespace Rhino.Geometry
{
  public class Leader : AnnotationBase
  {
    Point2d[] m_points = new Point2d[0];

    public static Leader Create(string text, Plane plane, DocObjects.DimensionStyle dimstyle, Point3d[] points)
    {
      var leader = new Leader { Plane = plane, PlainText = text, Points3D = points };
      if (dimstyle != null)
      {
        leader.DimensionStyleId = dimstyle.Id;
        leader.TextHeight = dimstyle.TextHeight;
        leader.Font = dimstyle.Font;
      }
      return leader;
    }

    public override AnnotationType AnnotationType => AnnotationType.Leader;

    public Point2d[] Points2D
    {
      get => (Point2d[])m_points.Clone();
      set => m_points = (Point2d[])(value ?? new Point2d[0]).Clone();
    }

    /// <summary>The points in the world: each plane point on the plane.</summary>
    public Point3d[] Points3D
    {
      get => m_points.Select(p => Plane.PointAt(p.X, p.Y)).ToArray();
      set => m_points = (value ?? new Point3d[0]).Select(p =>
      {
        Plane.ClosestParameter(p, out var s, out var t);
        return new Point2d(s, t);
      }).ToArray();
    }

    public override GeometryBase Duplicate()
    {
      var copy = (Leader)base.Duplicate();
      copy.m_points = (Point2d[])m_points.Clone();
      return copy;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      var box = base.GetBoundingBox(accurate);
      foreach (var p in Points3D)
        box.Union(p);
      return box;
    }
  }
}
