// Stand-in for the node editor's Arc goo, with its casts: an arc (from a circle or an arc curve).
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Arc : GH_Goo<Arc>
  {
    public GH_Arc() { m_value = Arc.Unset; }

    public GH_Arc(Arc arc) : base(arc) { }

    public GH_Arc(GH_Arc other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Arc";

    public override string TypeDescription => "A arc";

    public override IGH_Goo Duplicate() => new GH_Arc(m_value);

    public override string ToString() => FormattableString.Invariant($"Arc (C:{m_value.Center} R:{m_value.Radius} A:{m_value.Angle})");

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToArc(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if ((typeof(Q) == typeof(Curve) || typeof(Q) == typeof(GH_Curve)) && m_value.IsValid)
      {
        var curve = new ArcCurve(m_value);
        target = typeof(Q) == typeof(GH_Curve) ? (Q)(object)new GH_Curve(curve) : (Q)(object)curve;
        return true;
      }
      return base.CastTo(out target);
    }
  }
}
