// Stand-in for the node editor's Integer goo, with its casts: 32-bit signed integer.

namespace Grasshopper.Kernel.Types
{
  public class GH_Integer : GH_Goo<int>
  {
    public GH_Integer() { }

    public GH_Integer(int number) : base(number) { }

    public GH_Integer(GH_Integer other) : base(other) { }

    public override bool IsValid => true;

    public override string TypeName => "Integer";

    public override string TypeDescription => "A 32-bit signed integer";

    public override IGH_Goo Duplicate() => new GH_Integer(m_value);

    public override string ToString() => m_value.ToString(System.Globalization.CultureInfo.InvariantCulture);

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToInt32(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(double) || typeof(Q) == typeof(GH_Number))
      {
        target = typeof(Q) == typeof(double) ? (Q)(object)(double)m_value : (Q)(object)new GH_Number(m_value);
        return true;
      }
      return base.CastTo(out target);
    }
  }
}
