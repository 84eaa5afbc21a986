// Stand-in for the node editor's Curve goo, with its casts: curve.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Curve : GH_Goo<Curve>, IGH_GeometricGoo
  {
    public GH_Curve() { }

    public GH_Curve(Curve curve) : base(curve) { }

    public GH_Curve(GH_Curve other) : base(other) { }

    public override bool IsValid => m_value != null && m_value.IsValid;

    public override string TypeName => "Curve";

    public override string TypeDescription => "A curve";

    public override string ToString() => m_value == null ? "Null Curve" : m_value is PolylineCurve polyline ? "PolylineCurve " + string.Join(" ", polyline.ToPolyline()) : m_value is PolyCurve poly ? $"PolyCurve of {poly.SegmentCount} segments {poly.PointAtStart} to {poly.PointAtEnd}" : $"{m_value.GetType().Name} {m_value.PointAtStart} to {m_value.PointAtEnd}";

    /// <summary>The box of a line's or polyline's points; other curves' extent is the kernel's to find: empty.</summary>
    public BoundingBox Boundingbox
    {
      get
      {
        // Grasshopper returns a true bounding box for every curve type, but here arcs, NURBS and
        // poly curves give an empty box.
        var box = BoundingBox.Empty;
        if (m_value is LineCurve line)
        {
          box.Union(line.Line.From);
          box.Union(line.Line.To);
        }
        else if (m_value is PolylineCurve polyline)
          foreach (var p in polyline.ToPolyline())
            box.Union(p);
        return box;
      }
    }

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToCurve(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override IGH_Goo Duplicate() => new GH_Curve(m_value?.DuplicateCurve());

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Curve(m_value?.DuplicateCurve());

    public IGH_GeometricGoo Transform(Transform xform) => m_value != null && m_value.Transform(xform) ? this : null;

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    public IGH_GeometricGoo Morph(SpaceMorph xmorph) => m_value != null && xmorph.Morph(m_value) ? this : null;
  }
}
