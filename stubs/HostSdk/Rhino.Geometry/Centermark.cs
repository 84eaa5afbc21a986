// Stand-in for the host SDK's center mark: the cross at a center, its measurement its radius.
namespace Rhino.Geometry
{
  public class Centermark : Dimension
  {
    double m_radius;

    public override AnnotationType AnnotationType => AnnotationType.CenterMark;

    public override double NumericValue => m_radius;

    public static Centermark Create(DocObjects.DimensionStyle dimStyle, Plane plane, Point3d centerPoint, double radius)
    {
      var mark = new Centermark { Plane = new Plane(centerPoint, plane.XAxis, plane.YAxis), m_radius = radius };
      mark.SetStyle(dimStyle);
      return mark;
    }
  }
}
