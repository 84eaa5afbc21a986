// Stand-in for the node editor's Colour goo, with its casts: colour (alpha, red, green, blue).
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Grasshopper.Kernel.Types
{
  public class GH_Colour : GH_QuickCastValue<Color>
  {
    public GH_Colour() { }

    public GH_Colour(Color colour) : base(colour) { }

    public GH_Colour(GH_Colour other) : base(other) { }

    public override bool IsValid => true;

    public override string TypeName => "Colour";

    public override string TypeDescription => "A colour (alpha, red, green, blue)";

    public override IGH_Goo Duplicate() => new GH_Colour(m_value);

    public override string ToString() => FormattableString.Invariant($"{m_value.R},{m_value.G},{m_value.B}{(m_value.A == 255 ? "" : "," + m_value.A)}");

    public override GH_QuickCastType QC_Type => GH_QuickCastType.col;
    public override double QC_Num() => m_value.GetBrightness();
    public override int QC_Hash() => m_value.ToArgb();
    public override int QC_CompareTo(IGH_QuickCast other) => m_value.ToArgb().CompareTo(other.QC_Col().ToArgb());
    public override double QC_Distance(IGH_QuickCast other)
    {
      var c = other.QC_Col();
      double a = m_value.A - c.A, r = m_value.R - c.R, g = m_value.G - c.G, b = m_value.B - c.B;
      return Math.Sqrt(a * a + r * r + g * g + b * b);
    }
    public override Color QC_Col() => m_value;
    public override Point3d QC_Pt() => new Point3d(m_value.R, m_value.G, m_value.B);
    public override Vector3d QC_Vec() => new Vector3d(m_value.R, m_value.G, m_value.B);

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToColor(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }
  }
}
