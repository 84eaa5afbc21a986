// Stand-in for the node editor SDK's culture goo: a CultureInfo, cast from a culture name or LCID.
using System;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
  public class GH_Culture : GH_Goo<CultureInfo>
  {
    public GH_Culture() { m_value = CultureInfo.InvariantCulture; }
    public GH_Culture(CultureInfo value) : base(value) { }

    public override bool IsValid => m_value != null;
    public override string TypeName => "Culture";
    public override string TypeDescription => "A language and region culture";
    public override IGH_Goo Duplicate() => new GH_Culture(m_value);
    public override string ToString() => m_value == null ? "Null" : (m_value.Name.Length == 0 ? "Invariant" : m_value.Name);

    public override bool CastFrom(object source)
    {
      if (source is IGH_Goo goo)
        source = goo.ScriptVariable();
      try
      {
        switch (source)
        {
          case CultureInfo c: m_value = c; return true;
          case int lcid: m_value = new CultureInfo(lcid); return true;
          case string s:
            m_value = string.Equals(s.Trim(), "invariant", StringComparison.OrdinalIgnoreCase) ? CultureInfo.InvariantCulture : new CultureInfo(s.Trim());
            return true;
        }
      }
      catch (CultureNotFoundException) { }
      return false;
    }
  }
}
