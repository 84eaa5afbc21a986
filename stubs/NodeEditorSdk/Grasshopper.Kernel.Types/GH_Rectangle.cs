// Stand-in for the node editor's Rectangle goo, with its casts: rectangle.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Rectangle : GH_Goo<Rectangle3d>, IGH_GeometricGoo
  {
    public GH_Rectangle() { }

    public GH_Rectangle(Rectangle3d rectangle) : base(rectangle) { }

    public GH_Rectangle(GH_Rectangle other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Rectangle";

    public override string TypeDescription => "A rectangle";

    public BoundingBox Boundingbox
    {
      get
      {
        var box = BoundingBox.Empty;
        if (m_value.IsValid)
          for (int k = 0; k < 4; k++)
            box.Union(m_value.Corner(k));
        return box;
      }
    }

    public override IGH_Goo Duplicate() => new GH_Rectangle(m_value);

    public override string ToString() => m_value.ToString();

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToRectangle3d(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Rectangle(m_value);

    public IGH_GeometricGoo Transform(Transform xform)
    {
      var rectangle = m_value;
      return rectangle.Transform(xform) ? new GH_Rectangle(rectangle) : null;
    }

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    /// <summary>A morphed rectangle is no rectangle: refitting it is kernel work.</summary>
    public IGH_GeometricGoo Morph(SpaceMorph xmorph) => null;
  }
}
