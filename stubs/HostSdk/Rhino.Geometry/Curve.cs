// Stand-in for the host SDK's curve base: what closed forms can answer; kernel work answers as a failed call.
namespace Rhino.Geometry
{
  public abstract class Curve : GeometryBase
  {
    public abstract Point3d PointAtStart { get; }

    public abstract Point3d PointAtEnd { get; }

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Curve;

    /// <summary>The turning sense of a closed planar curve; Undefined where the stand-in can't tell.</summary>
    public virtual CurveOrientation ClosedCurveOrientation() => CurveOrientation.Undefined;

    /// <summary>Reverses the curve's direction; false where the stand-in can't.</summary>
    public virtual bool Reverse() => false;

    /// <summary>Answered by the curve kinds that have a closed form.</summary>
    public virtual bool IsLinear(double tolerance) => false;
  }
}
