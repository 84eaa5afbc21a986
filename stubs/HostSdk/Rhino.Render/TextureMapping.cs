// Stand-in for the host SDK's texture mapping: a box mapping keeps the box it projects from.
using Rhino.Geometry;

namespace Rhino.Render
{
  public class TextureMapping
  {
    TextureMapping() { }

    public static TextureMapping CreateBoxMapping(Plane plane, Interval dx, Interval dy, Interval dz, bool capped) =>
      new TextureMapping();
  }
}
