// Stand-in for the node editor SDK's path goo: a data tree branch path.
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel.Types
{
  public class GH_StructurePath : GH_Goo<GH_Path>
  {
    public GH_StructurePath() { m_value = new GH_Path(); }
    public GH_StructurePath(GH_Path value) : base(value) { }

    public override bool IsValid => m_value != null && m_value.Valid;
    public override string TypeName => "Path";
    public override string TypeDescription => "A data tree branch path";
    public override IGH_Goo Duplicate() => new GH_StructurePath(new GH_Path(m_value));
    public override string ToString() => m_value == null ? "null" : m_value.ToString();

    public override bool CastFrom(object source)
    {
      if (source is IGH_Goo goo && !(source is GH_StructurePath))
        source = goo.ScriptVariable();
      switch (source)
      {
        case GH_StructurePath p: m_value = new GH_Path(p.Value); return true;
        case GH_Path p: m_value = new GH_Path(p); return true;
        case int i: m_value = new GH_Path(i); return true;
        case string s:
          GH_Path path = new GH_Path();
          if (!path.FromString(s)) return false;
          m_value = path;
          return true;
      }
      return false;
    }
  }
}
