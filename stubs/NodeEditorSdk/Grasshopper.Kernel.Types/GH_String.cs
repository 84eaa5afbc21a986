// Stand-in for the node editor's Text goo, with its casts: piece of text.

namespace Grasshopper.Kernel.Types
{
  public class GH_String : GH_Goo<string>
  {
    public GH_String() { }

    public GH_String(string text) : base(text) { }

    public GH_String(GH_String other) : base(other) { }

    public override bool IsValid => m_value != null;

    public override string TypeName => "Text";

    public override string TypeDescription => "A piece of text";

    public override IGH_Goo Duplicate() => new GH_String(m_value);

    public override string ToString() => m_value ?? "<null>";

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToString(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(double) && GH_Convert.ToDouble(m_value, out var d, GH_Conversion.Both)) { target = (Q)(object)d; return true; }
      if (typeof(Q) == typeof(int) && GH_Convert.ToInt32(m_value, out var i, GH_Conversion.Both)) { target = (Q)(object)i; return true; }
      if (typeof(Q) == typeof(bool) && GH_Convert.ToBoolean(m_value, out var b, GH_Conversion.Both)) { target = (Q)(object)b; return true; }
      return base.CastTo(out target);
    }
  }
}
