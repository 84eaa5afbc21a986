// Stand-in for the node editor's geometric goo interface: a goo that holds geometry, knows its bounding box and
// transforms a copy of itself.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public interface IGH_GeometricGoo : IGH_Goo
  {
    BoundingBox Boundingbox { get; }

    /// <summary>A copy whose geometry can be changed without touching this one.</summary>
    IGH_GeometricGoo DuplicateGeometry();

    /// <summary>The geometry moved by the transform; null where the geometry cannot take it.</summary>
    IGH_GeometricGoo Transform(Transform xform);

    BoundingBox GetBoundingBox(Transform xform);

    /// <summary>The geometry deformed by the morph; null where the geometry cannot take it.</summary>
    IGH_GeometricGoo Morph(SpaceMorph xmorph);
  }
}
