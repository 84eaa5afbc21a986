// Stand-in for the host SDK's WriteDecal: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class WriteDecal
  {
    public void SetMapping(Rhino.Render.DecalMapping mapping) { }
    public void SetProjection(Rhino.Render.DecalProjection projection) { }
    public void SetVertSweep(double arg0, double arg1) { }
    public void SetHorzSweep(double arg0, double arg1) { }
    public void SetUVBounds(double min_u, double min_v, double max_u, double max_v) { }
    public void SetMapToInside(bool value) { }
    public void SetHeight(double value) { }
    public void SetRadius(double value) { }
    public void SetTransparency(double arg0) { }
    public void SetOrigin(Rhino.Geometry.Point3d point) { }
    public int CRCAfterCommit() => default;
    public void SetAssetInstanceId(Guid id) { }
  }
}
