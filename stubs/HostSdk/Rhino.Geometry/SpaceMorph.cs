// Stand-in for the host SDK's space morph: a deformation of space given point by point (MorphPoint). Points,
// planes (origin and axis tips) and mesh vertices are morphed here; curves, surfaces and breps need the kernel to
// refit them, so morphing them answers false as the host does when it fails.
namespace Rhino.Geometry
{
  public abstract class SpaceMorph
  {
    public double Tolerance { get; set; }

    public bool QuickPreview { get; set; }

    public bool PreserveStructure { get; set; }

    public abstract Point3d MorphPoint(Point3d point);

    public bool Morph(GeometryBase geometry)
    {
      switch (geometry)
      {
        case Point point:
          var location = MorphPoint(point.Location);
          if (!location.IsValid)
            return false;
          point.Location = location;
          return true;
        case Mesh mesh:
          var vertices = new Point3d[mesh.Vertices.Count];
          for (int i = 0; i < vertices.Length; i++)
          {
            vertices[i] = MorphPoint(mesh.Vertices[i]);
            if (!vertices[i].IsValid)
              return false;
          }
          for (int i = 0; i < vertices.Length; i++)
            mesh.Vertices.SetVertex(i, vertices[i]);
          if (mesh.Normals.Count > 0)
            mesh.Normals.ComputeNormals();
          return true;
      }
      return false;
    }

    /// <summary>Morphs the origin and the tips of the X and Y axes; the plane through them.</summary>
    public bool Morph(ref Plane plane)
    {
      var origin = MorphPoint(plane.Origin);
      var x = MorphPoint(plane.Origin + plane.XAxis);
      var y = MorphPoint(plane.Origin + plane.YAxis);
      if (!origin.IsValid || !x.IsValid || !y.IsValid)
        return false;
      var morphed = new Plane(origin, x - origin, y - origin);
      if (!morphed.IsValid || double.IsNaN(morphed.ZAxis.X))
        return false;
      plane = morphed;
      return true;
    }
  }
}
