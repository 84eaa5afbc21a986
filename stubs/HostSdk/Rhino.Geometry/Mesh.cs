// Stand-in for the host SDK's mesh: vertex, face, normal and colour lists.
using System.Collections.Generic;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public class Mesh : GeometryBase
  {
    public Mesh()
    {
      Vertices = new MeshVertexList { Owner = this };
      Faces = new MeshFaceList();
      Normals = new MeshVertexNormalList(this);
      VertexColors = new MeshVertexColorList();
    }

    public MeshVertexList Vertices { get; }

    public MeshFaceList Faces { get; }

    public MeshVertexNormalList Normals { get; }

    public MeshVertexColorList VertexColors { get; }

    public void Append(Mesh other)
    {
      var offset = Vertices.Count;
      foreach (var v in other.Vertices)
        Vertices.Add(v);
      foreach (var f in other.Faces)
        Faces.AddFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset);
      if (Normals.Count == offset && other.Normals.Count == other.Vertices.Count)
        Normals.AddRange(other.Normals);
      if (VertexColors.Count == offset && other.VertexColors.Count == other.Vertices.Count)
        VertexColors.AddRange(other.VertexColors);
    }

    /// <summary>Quad remeshing is kernel work: it answers null, as the host does when it fails.</summary>
    public Mesh QuadRemesh(QuadRemeshParameters parameters) => null;

    public Mesh QuadRemesh(QuadRemeshParameters parameters, System.Collections.Generic.IEnumerable<Curve> guideCurves) => null;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Mesh;

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < Vertices.Count; i++)
      {
        var p = xform * new Point3d(Vertices[i]);
        Vertices[i] = new Point3f((float)p.X, (float)p.Y, (float)p.Z);
      }
      if (Normals.Count > 0)
        Normals.ComputeNormals();
      return true;
    }

    /// <summary>The edges (vertex pairs, lower index first) with the number of faces that use each.</summary>
    internal Dictionary<(int, int), int> EdgeUse()
    {
      var use = new Dictionary<(int, int), int>();
      foreach (var f in Faces)
      {
        var corners = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
        for (int i = 0; i < corners.Length; i++)
        {
          int a = corners[i], b = corners[(i + 1) % corners.Length];
          var key = a < b ? (a, b) : (b, a);
          use.TryGetValue(key, out var n);
          use[key] = n + 1;
        }
      }
      return use;
    }

    /// <summary>For each vertex, whether it lies on a naked edge (an edge of one face only).</summary>
    public bool[] GetNakedEdgePointStatus()
    {
      var naked = new bool[Vertices.Count];
      foreach (var edge in EdgeUse())
        if (edge.Value == 1)
          naked[edge.Key.Item1] = naked[edge.Key.Item2] = true;
      return naked;
    }
  }
}
