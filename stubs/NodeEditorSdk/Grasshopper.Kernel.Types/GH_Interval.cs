// Stand-in for the node editor's Domain goo, with its casts: numeric interval.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Interval : GH_Goo<Interval>
  {
    public GH_Interval() { }

    public GH_Interval(Interval interval) : base(interval) { }

    public GH_Interval(GH_Interval other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Domain";

    public override string TypeDescription => "A numeric interval";

    public override IGH_Goo Duplicate() => new GH_Interval(m_value);

    public override string ToString() => FormattableString.Invariant($"{m_value.T0} To {m_value.T1}");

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
