// Stand-in for the node editor's Box goo, with its casts: box, bounding box.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Box : GH_Goo<Box>, IGH_GeometricGoo
  {
    public GH_Box() { }

    public GH_Box(Box box) : base(box) { }

    public GH_Box(GH_Box other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Box";

    public override string TypeDescription => "A box";

    public BoundingBox Boundingbox
    {
      get
      {
        var box = BoundingBox.Empty;
        if (m_value.IsValid)
          for (int k = 0; k < 8; k++)
            box.Union(m_value.PointAt(k & 1, (k >> 1) & 1, (k >> 2) & 1));
        return box;
      }
    }

    public override IGH_Goo Duplicate() => new GH_Box(m_value);

    public override string ToString() => m_value.ToString();

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToBox(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Box(m_value);

    public IGH_GeometricGoo Transform(Transform xform)
    {
      var box = m_value;
      return box.Transform(xform) ? new GH_Box(box) : null;
    }

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    /// <summary>A morphed box is no box: refitting it is kernel work.</summary>
    public IGH_GeometricGoo Morph(SpaceMorph xmorph) => null;
  }
}
