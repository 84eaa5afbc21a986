// Stand-in for the host SDK's WriteDecal: the decal of that checksum on each of a set of objects, to change.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class WriteDecal
  {
    readonly List<Decal> m_decals;

    internal WriteDecal(List<Decal> decals) { m_decals = decals; }

    void Set(Action<Decal> set) => m_decals.ForEach(set);

    public void SetMapping(Rhino.Render.DecalMapping mapping) => Set(d => d.Mapping = mapping);
    public void SetProjection(Rhino.Render.DecalProjection projection) => Set(d => d.Projection = projection);
    public void SetVertSweep(double arg0, double arg1) => Set(d => { d.m_vert0 = arg0; d.m_vert1 = arg1; });
    public void SetHorzSweep(double arg0, double arg1) => Set(d => { d.m_horz0 = arg0; d.m_horz1 = arg1; });
    public void SetUVBounds(double min_u, double min_v, double max_u, double max_v) => Set(d => { d.m_u0 = min_u; d.m_v0 = min_v; d.m_u1 = max_u; d.m_v1 = max_v; });
    public void SetMapToInside(bool value) => Set(d => d.MapToInside = value);
    public void SetHeight(double value) => Set(d => d.Height = value);
    public void SetRadius(double value) => Set(d => d.Radius = value);
    public void SetTransparency(double arg0) => Set(d => d.Transparency = arg0);
    public void SetOrigin(Rhino.Geometry.Point3d point) => Set(d => d.Origin = point);
    public int CRCAfterCommit() => m_decals.Count > 0 ? m_decals[0].CRC : 0;
    public void SetAssetInstanceId(Guid id) => Set(d => d.TextureInstanceId = id);
  }
}
