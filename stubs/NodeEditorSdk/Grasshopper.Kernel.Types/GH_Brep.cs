// Stand-in for the node editor's Brep goo, with its casts: brep.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Brep : GH_Goo<Brep>, IGH_GeometricGoo
  {
    public GH_Brep() { }

    public GH_Brep(Brep brep) : base(brep) { }

    public GH_Brep(GH_Brep other) : base(other) { }

    public override bool IsValid => m_value != null;

    public override string TypeName => "Brep";

    public override string TypeDescription => "A boundary representation";

    /// <summary>A brep's extent is the kernel's to find: empty.</summary>
    public BoundingBox Boundingbox => BoundingBox.Empty;

    public override IGH_Goo Duplicate() => new GH_Brep(m_value);

    public override string ToString() => m_value == null ? "Null Brep" : "Brep";

    public override bool CastFrom(object source)
    {
      // Only a Brep, bare or in goo, is taken; Grasshopper's own cast also converts boxes,
      // surfaces and extrusions, which fail here.
      if (!((source is IGH_Goo goo ? goo.ScriptVariable() : source) is Brep brep))
        return false;
      m_value = brep;
      return true;
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Brep((Brep)m_value?.Duplicate());

    public IGH_GeometricGoo Transform(Transform xform) => m_value != null && m_value.Transform(xform) ? this : null;

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    public IGH_GeometricGoo Morph(SpaceMorph xmorph) => m_value != null && xmorph.Morph(m_value) ? this : null;
  }
}
