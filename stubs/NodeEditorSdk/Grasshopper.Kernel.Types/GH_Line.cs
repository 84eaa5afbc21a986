// Stand-in for the node editor's Line goo, with its casts: straight line segment.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Line : GH_Goo<Line>, IGH_GeometricGoo
  {
    public GH_Line() { }

    public GH_Line(Line line) : base(line) { }

    public GH_Line(GH_Line other) : base(other) { }

    public override bool IsValid => m_value.From.IsValid && m_value.To.IsValid;

    public override string TypeName => "Line";

    public override string TypeDescription => "A straight line segment";

    public BoundingBox Boundingbox
    {
      get
      {
        var box = BoundingBox.Empty;
        box.Union(m_value.From);
        box.Union(m_value.To);
        return box;
      }
    }

    public override IGH_Goo Duplicate() => new GH_Line(m_value);

    public override string ToString() => $"{m_value.From} to {m_value.To}";

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToLine(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(Curve) || typeof(Q) == typeof(LineCurve) || typeof(Q) == typeof(GH_Curve))
      {
        var curve = new LineCurve(m_value);
        target = typeof(Q) == typeof(GH_Curve) ? (Q)(object)new GH_Curve(curve) : (Q)(object)curve;
        return true;
      }
      return base.CastTo(out target);
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Line(m_value);

    public IGH_GeometricGoo Transform(Transform xform)
    {
      var line = m_value;
      return line.Transform(xform) ? new GH_Line(line) : null;
    }

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    /// <summary>A morphed line is no line: refitting it is kernel work.</summary>
    public IGH_GeometricGoo Morph(SpaceMorph xmorph) => null;
  }
}
