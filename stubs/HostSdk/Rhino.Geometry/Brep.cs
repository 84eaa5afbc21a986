// Stand-in for the host SDK's boundary representation; its work is the kernel's, which answers as a failed call.
namespace Rhino.Geometry
{
  public class Brep : GeometryBase
  {
    Brep() { }

    public bool IsSolid => false;

    public Brep CapPlanarHoles(double tolerance) => null;

    public void Flip() { }

    public override bool Transform(Transform xform) => false;
  
    /// <summary>Surfaces through corner points are the kernel's work: answers as a failed call.</summary>
    public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, double tolerance) => null;

    public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance) => null;

    /// <summary>Trimmed planar surfaces from boundaries are the kernel's work: answers as a failed call.</summary>
    public static Brep[] CreatePlanarBreps(System.Collections.Generic.IEnumerable<Curve> inputLoops, double tolerance) => null;
  
    /// <summary>A brep of a surface is the kernel's work: answers as a failed call.</summary>
    public static Brep CreateFromSurface(Surface surface) => null;
  }
}
