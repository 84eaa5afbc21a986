// Stand-in for the node editor's Integer parameter: holds integer values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Integer : GH_PersistentParam<GH_Integer>
  {
    public Param_Integer() : base("Integer", "Int", "Contains a collection of integer values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-00000000000b");
  
    /// <summary>Named values the editor's menu offers for the parameter.</summary>
    public System.Collections.Generic.SortedList<string, int> NamedValues { get; } = new System.Collections.Generic.SortedList<string, int>();

    public void AddNamedValue(string name, int value) => NamedValues[name] = value;
  }
}
