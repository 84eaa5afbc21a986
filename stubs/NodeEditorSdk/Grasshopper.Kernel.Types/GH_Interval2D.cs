// Stand-in for the node editor SDK's two-dimensional domain goo.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Interval2D : GH_Goo<UVInterval>
  {
    public GH_Interval2D() { }
    public GH_Interval2D(UVInterval value) : base(value) { }

    public override bool IsValid => m_value.U.IsValid && m_value.V.IsValid;
    public override string TypeName => "Domain²";
    public override string TypeDescription => "A two-dimensional domain";
    public override IGH_Goo Duplicate() => new GH_Interval2D(m_value);
    public override string ToString() => $"{new GH_Interval(m_value.U)} × {new GH_Interval(m_value.V)}";

    public override bool CastFrom(object source)
    {
      if (source is IGH_Goo goo && !(source is GH_Interval2D))
        source = goo.ScriptVariable();
      if (source is GH_Interval2D d) { m_value = d.Value; return true; }
      if (source is UVInterval uv) { m_value = uv; return true; }
      Interval i;
      if (GH_Convert.TryInterval(source, out i)) { m_value = new UVInterval(i, i); return true; }
      return false;
    }
  }
}
