// Stand-in for the host SDK's Decal: a texture placed on an object, read. Its checksum is that of its values, so a
// decal changed has another.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class Decal
  {
    public Rhino.Render.DecalMapping Mapping { get; set; }
    public int CRC => string.Join("|", TextureInstanceId, Mapping, Projection, m_vert0, m_vert1, m_horz0, m_horz1, m_u0, m_v0, m_u1, m_v1, Height, Radius, MapToInside, Transparency, Origin).GetHashCode();
    public Guid TextureInstanceId { get; set; }

    public Rhino.Render.DecalProjection Projection { get; set; }

    public void VertSweep(out double sta, out double end) { sta = m_vert0; end = m_vert1; }
    internal double m_vert0, m_vert1, m_horz0, m_horz1, m_u0, m_v0, m_u1 = 1, m_v1 = 1;

    /// <summary>Whether the decal is hidden on its object.</summary>
    internal bool m_hidden;

    public void HorzSweep(out double sta, out double end) { sta = m_horz0; end = m_horz1; }

    public double Height { get; set; }

    public double Radius { get; set; }

    public bool MapToInside { get; set; }

    public void GetUVBounds(out double min_u, out double min_v, out double max_u, out double max_v) { min_u = m_u0; min_v = m_v0; max_u = m_u1; max_v = m_v1; }

    public double Transparency { get; set; }

    public Rhino.Geometry.Point3d Origin { get; set; }

    public IntPtr ConstPointer() => IntPtr.Zero;

    internal Decal Copy() => (Decal)MemberwiseClone();
  }
}
