// Stand-in for the node editor's Boolean goo, with its casts: boolean value (true or false).

namespace Grasshopper.Kernel.Types
{
  public class GH_Boolean : GH_Goo<bool>
  {
    public GH_Boolean() { }

    public GH_Boolean(bool value) : base(value) { }

    public GH_Boolean(GH_Boolean other) : base(other) { }

    public override bool IsValid => true;

    public override string TypeName => "Boolean";

    public override string TypeDescription => "A boolean value (True or False)";

    public override IGH_Goo Duplicate() => new GH_Boolean(m_value);

    public override string ToString() => m_value ? "True" : "False";

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToBoolean(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }
  }
}
