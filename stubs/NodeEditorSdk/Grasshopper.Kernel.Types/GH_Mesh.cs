// Stand-in for the node editor's Mesh goo, with its casts: mesh.
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Mesh : GH_Goo<Mesh>, IGH_GeometricGoo
  {
    public GH_Mesh() { }

    public GH_Mesh(Mesh mesh) : base(mesh) { }

    public GH_Mesh(GH_Mesh other) : base(other) { }

    public override bool IsValid => m_value != null && m_value.Vertices.Count > 0 && m_value.Faces.Count > 0;

    public override string TypeName => "Mesh";

    public override string TypeDescription => "A polygon mesh";

    public BoundingBox Boundingbox
    {
      get
      {
        var box = BoundingBox.Empty;
        if (m_value != null)
          foreach (var v in m_value.Vertices)
            box.Union(new Point3d(v));
        return box;
      }
    }

    public override IGH_Goo Duplicate()
    {
      if (m_value == null)
        return new GH_Mesh();
      var copy = new Mesh();
      copy.Append(m_value);
      return new GH_Mesh(copy);
    }

    /// <summary>The counts, then the vertices and the faces (as vertex indices).</summary>
    public override string ToString() => m_value == null ? "Null Mesh" :
      $"Mesh ({m_value.Vertices.Count} vertices, {m_value.Faces.Count} faces) v {string.Join("; ", m_value.Vertices.Select(v => new Point3d(v)))}"
      + $" f {string.Join("; ", m_value.Faces.Select(f => f.IsQuad ? $"{f.A},{f.B},{f.C},{f.D}" : $"{f.A},{f.B},{f.C}"))}";

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToMesh(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Mesh(m_value?.DuplicateMesh());

    public IGH_GeometricGoo Transform(Transform xform) => m_value != null && m_value.Transform(xform) ? this : null;

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    public IGH_GeometricGoo Morph(SpaceMorph xmorph) => m_value != null && xmorph.Morph(m_value) ? this : null;
  }
}
