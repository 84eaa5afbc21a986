// Stand-in for the node editor's Vector goo, with its casts: 3d vector.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Vector : GH_QuickCastValue<Vector3d>
  {
    public GH_Vector() { }

    public GH_Vector(Vector3d vector) : base(vector) { }

    public GH_Vector(GH_Vector other) : base(other) { }

    public GH_Vector DuplicateVector() => new GH_Vector(m_value);

    public override bool IsValid => Rhino.RhinoMath.IsValidDouble(m_value.X) && Rhino.RhinoMath.IsValidDouble(m_value.Y) && Rhino.RhinoMath.IsValidDouble(m_value.Z);

    public override string TypeName => "Vector";

    public override string TypeDescription => "A 3D vector";

    public override IGH_Goo Duplicate() => new GH_Vector(m_value);

    public override string ToString() => m_value.ToString();

    public override GH_QuickCastType QC_Type => GH_QuickCastType.vec;
    public override double QC_Num() => m_value.Length;
    public override int QC_Hash() => m_value.GetHashCode();
    public override double QC_Distance(IGH_QuickCast other) => (m_value - other.QC_Vec()).Length;
    public override int QC_CompareTo(IGH_QuickCast other)
    {
      var o = other.QC_Vec();
      int c = m_value.X.CompareTo(o.X);
      if (c == 0) c = m_value.Y.CompareTo(o.Y);
      return c != 0 ? c : m_value.Z.CompareTo(o.Z);
    }
    public override Point3d QC_Pt() => new Point3d(m_value.X, m_value.Y, m_value.Z);
    public override Vector3d QC_Vec() => m_value;
    public override Complex QC_Complex() => new Complex(m_value.X, m_value.Y);

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToVector3d(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(Point3d) || typeof(Q) == typeof(GH_Point))
      {
        var p = new Point3d(m_value.X, m_value.Y, m_value.Z);
        target = typeof(Q) == typeof(Point3d) ? (Q)(object)p : (Q)(object)new GH_Point(p);
        return true;
      }
      return base.CastTo(out target);
    }
  }
}
