// Stand-in for the node editor SDK's legacy variable-parameter event arguments.
using System;

namespace Grasshopper.Kernel
{
  public class GH_VarParamEventArgs : EventArgs
  {
    public GH_VarParamEventArgs(GH_VarParamSide side, int index)
    {
      Side = side;
      Index = index;
    }

    public GH_VarParamSide Side { get; }
    public int Index { get; }
  }
}
