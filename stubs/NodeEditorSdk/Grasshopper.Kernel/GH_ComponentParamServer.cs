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

    public bool RegisterOutputParam(IGH_Param new_param) => RegisterOutputParam(new_param, Output.Count);

    /// <summary>Inserts an output at index (at the end when index is past it).</summary>
    public bool RegisterOutputParam(IGH_Param new_param, int index)
    {
      if (new_param == null || Output.Contains(new_param))
        return false;
      Output.Insert(index < 0 || index > Output.Count ? Output.Count : index, new_param);
      return true;
    }

    public bool UnregisterOutputParameter(IGH_Param param) => Output.Remove(param);

    /// <summary>The index of a parameter by its name or nickname (exact first, then ignoring case); -1 when none.</summary>
    static int IndexOf(List<IGH_Param> list, string name)
    {
      var index = list.FindIndex(p => p.Name == name || p.NickName == name);
      return index >= 0 ? index : list.FindIndex(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase) || string.Equals(p.NickName, name, System.StringComparison.OrdinalIgnoreCase));
    }
  }
}
