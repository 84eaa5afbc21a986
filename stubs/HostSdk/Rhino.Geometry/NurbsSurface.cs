// Stand-in for the host SDK's NURBS surface: only the closed forms the stand-in makes (a sphere's exact
// rational form) are known; control-point work is kernel work and fails.
namespace Rhino.Geometry
{
  public class NurbsSurface : Surface
  {
    internal NurbsSurface(Sphere sphere) { Sphere = sphere; }

    /// <summary>The sphere this surface is the exact form of.</summary>
    internal Sphere? Sphere { get; }

    public bool TryGetSphere(out Sphere sphere)
    {
      sphere = Sphere ?? default;
      return Sphere.HasValue;
    }

    public override bool Transform(Transform xform) => false;
  }
}
