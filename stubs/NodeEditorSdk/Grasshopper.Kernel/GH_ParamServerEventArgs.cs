// Stand-in for the node editor SDK's parameter-server event arguments: which parameter changed, and how.
using System;

namespace Grasshopper.Kernel
{
  public class GH_ParamServerEventArgs : EventArgs
  {
    public GH_ParamServerEventArgs(GH_ParameterSide side, int index, IGH_Param parameter, GH_ObjectChangedEventArgs original)
    {
      ParameterSide = side;
      ParameterIndex = index;
      Parameter = parameter;
      OriginalArguments = original;
    }

    public GH_ParameterSide ParameterSide { get; }
    public int ParameterIndex { get; }
    public IGH_Param Parameter { get; }
    public GH_ObjectChangedEventArgs OriginalArguments { get; }
  }
}
