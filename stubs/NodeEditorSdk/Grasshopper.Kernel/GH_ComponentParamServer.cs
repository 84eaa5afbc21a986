// Stand-in for the node editor's holder of a component's input and output parameters.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public class GH_ComponentParamServer
  {
    public List<IGH_Param> Input { get; } = new List<IGH_Param>();

    public List<IGH_Param> Output { get; } = new List<IGH_Param>();

    public int IndexOfInputParam(string name) => IndexOf(Input, name);

    public int IndexOfOutputParam(string name) => IndexOf(Output, name);

    /// <summary>The index of a parameter by its name or nickname (exact first, then ignoring case); -1 when none.</summary>
    static int IndexOf(List<IGH_Param> list, string name)
    {
      var index = list.FindIndex(p => p.Name == name || p.NickName == name);
      return index >= 0 ? index : list.FindIndex(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase) || string.Equals(p.NickName, name, System.StringComparison.OrdinalIgnoreCase));
    }
  }
}
