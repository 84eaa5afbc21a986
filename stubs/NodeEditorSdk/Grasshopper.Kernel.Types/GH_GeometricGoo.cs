// Stand-in for the node editor's geometric goo base: a goo of geometry that transforms, morphs and bounds itself;
// its copy is a copy of its geometry.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
  {
    public abstract BoundingBox Boundingbox { get; }

    public abstract IGH_GeometricGoo DuplicateGeometry();

    public override IGH_Goo Duplicate() => DuplicateGeometry();

    public abstract IGH_GeometricGoo Transform(Transform xform);

    public abstract BoundingBox GetBoundingBox(Transform xform);

    public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);

    public abstract bool IsGeometryLoaded { get; }

    public abstract bool LoadGeometry();

    public abstract IGH_GooProxy EmitProxy();
  }
}
