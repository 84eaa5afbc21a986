// Stand-in for the node editor's Text goo, with its casts: piece of text.
using System;
using Rhino.Geometry;
using System.Drawing;

namespace Grasshopper.Kernel.Types
{
  public class GH_String : GH_QuickCastValue<string>
  {
    public GH_String() { }

    public GH_String(string text) : base(text) { }

    public GH_String(GH_String other) : base(other) { }

    public override bool IsValid => m_value != null;

    public override string TypeName => "Text";

    public override string TypeDescription => "A piece of text";

    public override IGH_Goo Duplicate() => new GH_String(m_value);

    public override string ToString() => m_value ?? "<null>";

    public override GH_QuickCastType QC_Type => GH_QuickCastType.text;
    public override string QC_Text() => m_value;
    public override int QC_Hash() => m_value == null ? 0 : m_value.GetHashCode();
    public override int QC_CompareTo(IGH_QuickCast other) => string.CompareOrdinal(m_value, other.QC_Text());
    public override double QC_Distance(IGH_QuickCast other) => GH_StringMatcher.LevenshteinDistance(m_value, other.QC_Text());
    public override double QC_Num()
    {
      double d = 0;
      if (GH_Convert.TryDouble(m_value, out d))
        return d;
      throw new InvalidCastException($"Text \"{m_value}\" could not be read as a number");
    }
    public override bool QC_Bool()
    {
      bool b = false;
      if (GH_Convert.TryBoolean(m_value, out b))
        return b;
      throw new InvalidCastException($"Text \"{m_value}\" could not be read as a boolean");
    }
    public override Color QC_Col()
    {
      Color c = Color.Empty;
      if (GH_Convert.TryColour(m_value, out c))
        return c;
      throw new InvalidCastException($"Text \"{m_value}\" could not be read as a colour");
    }
    public override Point3d QC_Pt()
    {
      Point3d p = Point3d.Unset;
      if (GH_Convert.TryPoint(m_value, out p))
        return p;
      return base.QC_Pt();
    }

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
