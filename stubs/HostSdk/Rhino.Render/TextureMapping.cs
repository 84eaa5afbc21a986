// Stand-in for the host SDK's texture mapping: a box mapping keeps the box it projects from.
using Rhino.Geometry;

namespace Rhino.Render
{
  public class TextureMapping
  {
    TextureMapping() { }

    public TextureMappingType MappingType { get; private set; }

    public static TextureMapping CreateBoxMapping(Plane plane, Interval dx, Interval dy, Interval dz, bool capped) =>
      new TextureMapping { MappingType = TextureMappingType.BoxMapping };

    /// <summary>The mesh of a custom mesh mapping; a mapping of another type has none.</summary>
    public bool TryGetMappingMesh(out Mesh mesh)
    {
      mesh = null;
      return false;
    }
  }
}
