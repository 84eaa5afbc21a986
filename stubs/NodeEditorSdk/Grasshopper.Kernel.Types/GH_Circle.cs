// Stand-in for the node editor's Circle goo, with its casts: a circle (from an arc curve that closes).
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Circle : GH_Goo<Circle>
  {
    public GH_Circle() { m_value = Circle.Unset; }

    public GH_Circle(Circle circle) : base(circle) { }

    public GH_Circle(GH_Circle other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Circle";

    public override string TypeDescription => "A circle";

    public override IGH_Goo Duplicate() => new GH_Circle(m_value);

    public override string ToString() => FormattableString.Invariant($"Circle (C:{m_value.Center} R:{m_value.Radius})");

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToCircle(source, out var value, GH_Conversion.Both))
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
