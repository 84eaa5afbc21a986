// Stand-in for the host SDK's ordinate dimension: the offset of its point from its base point along the plane's x or y axis.
namespace Rhino.Geometry
{
  public class OrdinateDimension : Dimension
  {
    public enum MeasuredDirection
    {
      Unset = 0,
      Xaxis = 1,
      Yaxis = 2
    }

    Point2d m_base, m_def, m_leader;

    public MeasuredDirection Direction { get; private set; }

    public override AnnotationType AnnotationType => AnnotationType.Ordinate;

    public static OrdinateDimension Create(DocObjects.DimensionStyle dimStyle, Plane plane, MeasuredDirection direction, Point3d basepoint, Point3d defpoint, Point3d leaderpoint, double kinkoffset1, double kinkoffset2)
    {
      var dim = new OrdinateDimension { Plane = plane, Direction = direction };
      dim.SetStyle(dimStyle);
      dim.m_base = dim.InPlane(basepoint);
      dim.m_def = dim.InPlane(defpoint);
      dim.m_leader = dim.InPlane(leaderpoint);
      return dim;
    }

    public override double NumericValue => System.Math.Abs(Direction == MeasuredDirection.Yaxis ? m_def.Y - m_base.Y : m_def.X - m_base.X);
  }
}
