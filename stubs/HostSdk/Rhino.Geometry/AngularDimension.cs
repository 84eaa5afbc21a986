// Stand-in for the host SDK's angular dimension: the angle at its centre between its two definition points, in degrees.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
  public class AngularDimension : Dimension
  {
    Point2d m_center, m_def1, m_def2, m_arc, m_text;

    public static AngularDimension Create(Guid dimStyleId, Plane plane, Point3d centerPoint, Point3d defPoint1, Point3d defPoint2, Point3d arcPoint, Point3d textPoint)
    {
      var dim = new AngularDimension { Plane = plane };
      dim.SetStyle(RhinoDoc.ActiveDoc?.DimStyles.Find(dimStyleId, true));
      dim.DimensionStyleId = dimStyleId;
      dim.m_center = dim.InPlane(centerPoint);
      dim.m_def1 = dim.InPlane(defPoint1);
      dim.m_def2 = dim.InPlane(defPoint2);
      dim.m_arc = dim.InPlane(arcPoint);
      dim.m_text = dim.InPlane(textPoint);
      return dim;
    }

    public override AnnotationType AnnotationType => AnnotationType.Angular;

    public Point3d CenterPoint => InWorld(m_center);

    public override double NumericValue => RhinoMath.ToDegrees(Vector3d.VectorAngle(InWorld(m_def1) - CenterPoint, InWorld(m_def2) - CenterPoint));

    internal override string DisplayText() => GetAngleDisplayText(null);

    public string GetAngleDisplayText(DocObjects.DimensionStyle style) =>
      NumericValue.ToString("F" + ((style ?? RhinoDoc.ActiveDoc?.DimStyles.Find(DimensionStyleId, true))?.AngleResolution ?? 0), CultureInfo.InvariantCulture) + "°";
  }
}
