// Stand-in for the node editor's Plane goo, with its casts: 3d plane.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Plane : GH_Goo<Plane>, IGH_GeometricGoo
  {
    public GH_Plane() { }

    public GH_Plane(Plane plane) : base(plane) { }

    public GH_Plane(GH_Plane other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Plane";

    public override string TypeDescription => "A 3D plane";

    /// <summary>A plane has no extent: the box of its origin.</summary>
    public BoundingBox Boundingbox => m_value.IsValid ? new BoundingBox(m_value.Origin, m_value.Origin) : BoundingBox.Empty;

    public override IGH_Goo Duplicate() => new GH_Plane(m_value);

    public override string ToString() => FormattableString.Invariant($"O({m_value.Origin}) X({m_value.XAxis}) Y({m_value.YAxis}) Z({m_value.ZAxis})");

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToPlane(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Plane(m_value);

    public IGH_GeometricGoo Transform(Transform xform)
    {
      var plane = m_value;
      return plane.Transform(xform) ? new GH_Plane(plane) : null;
    }

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    public IGH_GeometricGoo Morph(SpaceMorph xmorph)
    {
      var plane = m_value;
      return xmorph.Morph(ref plane) ? new GH_Plane(plane) : null;
    }
  }
}
