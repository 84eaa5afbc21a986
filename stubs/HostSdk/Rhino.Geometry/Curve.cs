// Stand-in for the host SDK's curve base: what closed forms can answer; kernel work answers as a failed call.
namespace Rhino.Geometry
{
  public abstract class Curve : GeometryBase
  {
    public abstract Point3d PointAtStart { get; }

    public abstract Point3d PointAtEnd { get; }

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Curve;

    /// <summary>Answered by the curve kinds that have a closed form.</summary>
    public virtual bool IsLinear(double tolerance) => false;
  }
}
