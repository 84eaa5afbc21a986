// Stand-in for the node editor's older variable-parameter event: which side and index a parameter is asked for.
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
