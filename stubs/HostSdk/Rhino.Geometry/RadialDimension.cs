// Stand-in for the host SDK's radial dimension: the radius (or diameter) from its centre to its radius point.
namespace Rhino.Geometry
{
  public class RadialDimension : Dimension
  {
    Point2d m_center, m_radius, m_line;

    public bool IsDiameterDimension { get; private set; }

    public override AnnotationType AnnotationType => IsDiameterDimension ? AnnotationType.Diameter : AnnotationType.Radius;

    public static RadialDimension Create(DocObjects.DimensionStyle dimStyle, AnnotationType dimtype, Plane plane, Point3d centerPoint, Point3d radiusPoint, Point3d dimLinePoint)
    {
      var dim = new RadialDimension { Plane = plane, IsDiameterDimension = dimtype == AnnotationType.Diameter };
      dim.SetStyle(dimStyle);
      dim.m_center = dim.InPlane(centerPoint);
      dim.m_radius = dim.InPlane(radiusPoint);
      dim.m_line = dim.InPlane(dimLinePoint);
      return dim;
    }

    public Point3d CenterPoint => InWorld(m_center);

    public Point3d RadiusPoint => InWorld(m_radius);

    public override double NumericValue => CenterPoint.DistanceTo(RadiusPoint) * (IsDiameterDimension ? 2 : 1);
  }
}
