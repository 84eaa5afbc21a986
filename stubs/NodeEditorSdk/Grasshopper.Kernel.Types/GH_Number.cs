// Stand-in for the node editor's Number goo, with its casts: double precision floating point number.

namespace Grasshopper.Kernel.Types
{
  public class GH_Number : GH_Goo<double>
  {
    public GH_Number() { }

    public GH_Number(double number) : base(number) { }

    public GH_Number(GH_Number other) : base(other) { }

    public override bool IsValid => Rhino.RhinoMath.IsValidDouble(m_value);

    public override string TypeName => "Number";

    public override string TypeDescription => "A double precision floating point number";

    public override IGH_Goo Duplicate() => new GH_Number(m_value);

    public override string ToString() => m_value.ToString(System.Globalization.CultureInfo.InvariantCulture);

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToDouble(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(int) || typeof(Q) == typeof(GH_Integer))
      {
        var ok = GH_Convert.ToInt32(m_value, out var i, GH_Conversion.Both);
        target = ok ? (typeof(Q) == typeof(int) ? (Q)(object)i : (Q)(object)new GH_Integer(i)) : default;
        return ok;
      }
      if (typeof(Q) == typeof(GH_Boolean) && GH_Convert.ToBoolean(m_value, out var b, GH_Conversion.Both))
      {
        target = (Q)(object)new GH_Boolean(b);
        return true;
      }
      return base.CastTo(out target);
    }
  }
}
