// Stand-in for the node editor's Domain goo, with its casts: numeric interval.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Interval : GH_QuickCastValue<Interval>
  {
    public GH_Interval() { }

    public GH_Interval(Interval interval) : base(interval) { }

    public GH_Interval(GH_Interval other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Domain";

    public override string TypeDescription => "A numeric interval";

    public override IGH_Goo Duplicate() => new GH_Interval(m_value);

    public override string ToString() => FormattableString.Invariant($"{m_value.T0} To {m_value.T1}");

    public override GH_QuickCastType QC_Type => GH_QuickCastType.interval;
    public override double QC_Num() => m_value.Mid;
    public override int QC_Hash() => m_value.GetHashCode();
    public override int QC_CompareTo(IGH_QuickCast other)
    {
      var o = other.QC_Interval();
      int c = m_value.T0.CompareTo(o.T0);
      return c != 0 ? c : m_value.T1.CompareTo(o.T1);
    }
    public override Interval QC_Interval() => m_value;
    public override Complex QC_Complex() => new Complex(m_value.T0, m_value.T1);
    public override Point3d QC_Pt() => new Point3d(m_value.T0, m_value.T1, 0);
    public override Vector3d QC_Vec() => new Vector3d(m_value.T0, m_value.T1, 0);

    public override bool CastFrom(object source)
    {
      var value = m_value;
      if (!GH_Convert.ToInterval(source, ref value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }
  }
}
