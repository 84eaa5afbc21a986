// Stand-in for the node editor's SubD goo: wraps a SubD (none can be made here: SubD creation is kernel work).
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_SubD : GH_Goo<SubD>
  {
    public GH_SubD() { }

    public GH_SubD(SubD subd) : base(subd) { }

    public override bool IsValid => m_value != null;

    public override string TypeName => "SubD";

    public override string TypeDescription => "A subdivision surface";

    public override IGH_Goo Duplicate() => new GH_SubD(m_value);

    public override bool CastFrom(object source)
    {
      if (!(source is SubD subd))
        return false;
      m_value = subd;
      return true;
    }

    public override string ToString() => m_value == null ? "Null SubD" : "SubD";
  }
}
