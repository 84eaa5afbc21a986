// Stand-in for the node editor's Point goo, with its casts: 3d point.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Point : GH_QuickCastValue<Point3d>, IGH_GeometricGoo
  {
    public GH_Point() { }

    public GH_Point(Point3d point) : base(point) { }

    public GH_Point(GH_Point other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Point";

    public override string TypeDescription => "A 3D point";

    public BoundingBox Boundingbox => m_value.IsValid ? new BoundingBox(m_value, m_value) : BoundingBox.Empty;

    public override IGH_Goo Duplicate() => new GH_Point(m_value);

    public override string ToString() => m_value.ToString();

    public override GH_QuickCastType QC_Type => GH_QuickCastType.pt;
    public override double QC_Num() => ((Vector3d)m_value).Length;
    public override int QC_Hash() => m_value.GetHashCode();
    public override double QC_Distance(IGH_QuickCast other) => m_value.DistanceTo(other.QC_Pt());
    public override int QC_CompareTo(IGH_QuickCast other)
    {
      var o = other.QC_Pt();
      int c = m_value.X.CompareTo(o.X);
      if (c == 0) c = m_value.Y.CompareTo(o.Y);
      return c != 0 ? c : m_value.Z.CompareTo(o.Z);
    }
    public override Point3d QC_Pt() => m_value;
    public override Vector3d QC_Vec() => (Vector3d)m_value;
    public override Complex QC_Complex() => new Complex(m_value.X, m_value.Y);

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToPoint3d(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(Vector3d) || typeof(Q) == typeof(GH_Vector))
      {
        var v = (Vector3d)m_value;
        target = typeof(Q) == typeof(Vector3d) ? (Q)(object)v : (Q)(object)new GH_Vector(v);
        return true;
      }
      return base.CastTo(out target);
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Point(m_value);

    public IGH_GeometricGoo Transform(Transform xform) => new GH_Point(xform * m_value);

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    public IGH_GeometricGoo Morph(SpaceMorph xmorph)
    {
      var point = new Point(m_value);
      return xmorph.Morph(point) ? new GH_Point(point.Location) : null;
    }
  }
}
