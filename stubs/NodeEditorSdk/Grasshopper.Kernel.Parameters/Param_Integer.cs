// Stand-in for the node editor's Integer parameter: holds integer values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Integer : GH_PersistentParam<GH_Integer>
  {
    public Param_Integer() : base("Integer", "Int", "Contains a collection of integer values", "Params", "Primitive") { }

    readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>> m_namedValues = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>>();

    /// <summary>A name a user picks the value by (shown in the parameter's menu).</summary>
    public void AddNamedValue(string name, int value) => m_namedValues.Add(new System.Collections.Generic.KeyValuePair<string, int>(name, value));

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-00000000000b");
  }
}
