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
  }
}
