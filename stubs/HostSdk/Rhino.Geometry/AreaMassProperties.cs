// Stand-in for the host SDK's area properties: the area of a mesh is the sum of its triangles.
namespace Rhino.Geometry
{
  public class AreaMassProperties
  {
    public double Area { get; private set; }

    /// <summary>The area (the moments asked for are not computed here).</summary>
    public static AreaMassProperties Compute(Mesh mesh, bool area, bool firstMoments, bool secondMoments, bool productMoments) => Compute(mesh);

    public static AreaMassProperties Compute(Mesh mesh)
    {
      if (mesh == null)
        return null;
      double area = 0;
      foreach (var f in mesh.Faces)
      {
        Point3d a = mesh.Vertices[f.A], b = mesh.Vertices[f.B], c = mesh.Vertices[f.C], d = mesh.Vertices[f.D];
        area += Vector3d.CrossProduct(b - a, c - a).Length / 2;
        if (f.IsQuad)
          area += Vector3d.CrossProduct(c - a, d - a).Length / 2;
      }
      return new AreaMassProperties { Area = area };
    }
  }
}
