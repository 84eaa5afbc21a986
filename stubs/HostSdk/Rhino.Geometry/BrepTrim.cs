// Stand-in for the host SDK's brep trim: breps are kernel work, so no trim is ever made here.
namespace Rhino.Geometry
{
  public class BrepTrim : Curve
  {
    internal BrepTrim() { }

    public override Point3d PointAtStart => Point3d.Unset;

    public override Point3d PointAtEnd => Point3d.Unset;

    public override bool Transform(Transform xform) => false;

    /// <summary>The face the trim belongs to.</summary>
    public BrepFace Face { get; internal set; }

    /// <summary>Whether the trim runs against its edge.</summary>
    public bool IsReversed() => false;

    /// <summary>The trim's parameter at a parameter of its edge is kernel work: none, as a failed call.</summary>
    public bool GetTrimParameter(double edgeParameter, out double trimParameter)
    {
      trimParameter = RhinoMath.UnsetValue;
      return false;
    }
  }
}
