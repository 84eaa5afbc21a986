// Stand-in for the host SDK's linear dimension: the distance between its two extension points along its direction
// (aligned: the line between them).
namespace Rhino.Geometry
{
  public class LinearDimension : Dimension
  {
    Point2d m_ext1, m_ext2, m_line;
    Vector3d m_direction;
    AnnotationType m_type;

    public override AnnotationType AnnotationType => m_type;

    public LinearDimension() { }

    /// <summary>A rotated dimension along the plane's X axis between the extension points, its line through the point (plane coordinates).</summary>
    public LinearDimension(Plane dimensionPlane, Point2d extensionLine1End, Point2d extensionLine2End, Point2d pointOnDimensionLine)
    {
      Plane = dimensionPlane;
      m_ext1 = extensionLine1End;
      m_ext2 = extensionLine2End;
      m_line = pointOnDimensionLine;
      m_type = AnnotationType.Rotated;
      m_direction = dimensionPlane.XAxis;
    }

    /// <summary>Whether it measures along the line between its extension points (else along its direction).</summary>
    public bool Aligned
    {
      get => m_type == AnnotationType.Aligned;
      set
      {
        m_type = value ? AnnotationType.Aligned : AnnotationType.Rotated;
        m_direction = value ? ExtensionLine2End - ExtensionLine1End : Plane.XAxis;
      }
    }

    public static LinearDimension Create(AnnotationType dimtype, DocObjects.DimensionStyle dimStyle, Plane plane, Vector3d horizontal, Point3d defpoint1, Point3d defpoint2, Point3d dimlinepoint, double rotationInPlane)
    {
      var dim = new LinearDimension { Plane = plane, m_type = dimtype == AnnotationType.Aligned ? AnnotationType.Aligned : AnnotationType.Rotated };
      dim.SetStyle(dimStyle);
      dim.m_ext1 = dim.InPlane(defpoint1);
      dim.m_ext2 = dim.InPlane(defpoint2);
      dim.m_line = dim.InPlane(dimlinepoint);
      dim.m_direction = dimtype == AnnotationType.Aligned ? defpoint2 - defpoint1 : Geometry.Transform.Rotation(rotationInPlane, plane.ZAxis, Point3d.Origin) * horizontal;
      return dim;
    }

    public Point3d ExtensionLine1End => InWorld(m_ext1);

    public Point3d ExtensionLine2End => InWorld(m_ext2);

    public override double NumericValue
    {
      get
      {
        var direction = m_direction;
        if (!direction.Unitize())
          return (ExtensionLine2End - ExtensionLine1End).Length;
        return System.Math.Abs((ExtensionLine2End - ExtensionLine1End) * direction);
      }
    }
  }
}
