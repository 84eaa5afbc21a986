// Stand-in for the node editor's Colour goo, with its casts: colour (alpha, red, green, blue).
using System;
using System.Drawing;

namespace Grasshopper.Kernel.Types
{
  public class GH_Colour : GH_Goo<Color>
  {
    public GH_Colour() { }

    public GH_Colour(Color colour) : base(colour) { }

    public GH_Colour(GH_Colour other) : base(other) { }

    public override bool IsValid => true;

    public override string TypeName => "Colour";

    public override string TypeDescription => "A colour (alpha, red, green, blue)";

    public override IGH_Goo Duplicate() => new GH_Colour(m_value);

    public override string ToString() => FormattableString.Invariant($"{m_value.R},{m_value.G},{m_value.B}{(m_value.A == 255 ? "" : "," + m_value.A)}");

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToColor(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }
  }
}
