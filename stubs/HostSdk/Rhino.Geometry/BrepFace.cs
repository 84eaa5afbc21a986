// Stand-in for the host SDK's brep face: a surface of a brep; the stand-in's breps have none (topology is kernel work).
namespace Rhino.Geometry
{
  public class BrepFace : Surface
  {
    internal BrepFace() { }

    public override bool Transform(Transform xform) => false;

    /// <summary>Copying the underlying surface is kernel work: null, as a failed call.</summary>
    public Surface DuplicateSurface() => null;

    /// <summary>Converting a face to NURBS is kernel work: null, as a failed call.</summary>
    public NurbsSurface ToNurbsSurface() => null;

    /// <summary>Planarity of a face is the kernel's evaluation: false, as a failed call.</summary>
    public bool IsPlanar() => false;

    /// <summary>The face's parameter domain in a direction (0 u, 1 v); the kernel's, none here.</summary>
    public Interval Domain(int direction) => Interval.Unset;

    /// <summary>Evaluation is kernel work: false, as a failed call.</summary>
    public bool Evaluate(double u, double v, int numberDerivatives, out Point3d point, out Vector3d[] derivatives)
    {
      point = Point3d.Unset;
      derivatives = null;
      return false;
    }
  }
}
