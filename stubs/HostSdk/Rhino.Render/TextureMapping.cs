// Stand-in for the host SDK's texture mapping: a box mapping keeps the box it projects from, a custom mesh mapping its mesh.
using System;
using Rhino.Geometry;

namespace Rhino.Render
{
  public class TextureMapping
  {
    TextureMapping() { }

    public TextureMappingType MappingType { get; private set; }

    Plane m_plane;
    Interval m_dx, m_dy, m_dz;
    bool m_capped;
    Mesh m_mesh;

    public static TextureMapping CreateBoxMapping(Plane plane, Interval dx, Interval dy, Interval dz, bool capped) =>
      new TextureMapping { MappingType = TextureMappingType.BoxMapping, m_plane = plane, m_dx = dx, m_dy = dy, m_dz = dz, m_capped = capped };

    /// <summary>A mapping whose coordinates are those the mesh holds at its vertices.</summary>
    public static TextureMapping CreateCustomMeshMapping(Mesh mesh) =>
      mesh == null ? null : new TextureMapping { MappingType = TextureMappingType.CustomMeshMapping, m_mesh = mesh.DuplicateMesh() };

    /// <summary>The mesh of a custom mesh mapping; a mapping of another type has none.</summary>
    public bool TryGetMappingMesh(out Mesh mesh)
    {
      mesh = m_mesh?.DuplicateMesh();
      return mesh != null;
    }

    /// <summary>
    /// The texture coordinate of a point with its normal, both in the mapping's space. A box mapping projects the point
    /// onto the side of the box its normal faces most (of the four around the plane's z axis when not capped), each
    /// side across the whole 0 to 1 square, read from outside the box. A custom mesh mapping needs the kernel: false.
    /// </summary>
    internal bool Evaluate(Point3d point, Vector3d normal, out Point2d uv)
    {
      uv = default;
      if (MappingType != TextureMappingType.BoxMapping)
        return false;
      var local = point - m_plane.Origin;
      double r = m_dx.NormalizedParameterAt(local * m_plane.XAxis), s = m_dy.NormalizedParameterAt(local * m_plane.YAxis),
        t = m_dz.NormalizedParameterAt(local * m_plane.ZAxis);
      double nx = normal * m_plane.XAxis, ny = normal * m_plane.YAxis, nz = normal * m_plane.ZAxis;
      if (m_capped && Math.Abs(nz) >= Math.Abs(nx) && Math.Abs(nz) >= Math.Abs(ny))
        uv = new Point2d(r, nz >= 0 ? s : 1 - s);
      else if (Math.Abs(nx) >= Math.Abs(ny))
        uv = new Point2d(nx >= 0 ? s : 1 - s, t);
      else
        uv = new Point2d(ny >= 0 ? 1 - r : r, t);
      return true;
    }
  }
}
