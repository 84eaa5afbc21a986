// Stand-in for the node editor's Number parameter: holds number values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Number : GH_PersistentParam<GH_Number>
  {
    public Param_Number() : base("Number", "Num", "Contains a collection of number values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-00000000000a");
  
    /// <summary>Whether an angle parameter's values are degrees (turned on from the editor's menu); off here.</summary>
    public bool UseDegrees { get; set; }

    /// <summary>Whether the number is an angle (its menu then offers degrees).</summary>
    public bool AngleParameter { get; set; }
  }
}
