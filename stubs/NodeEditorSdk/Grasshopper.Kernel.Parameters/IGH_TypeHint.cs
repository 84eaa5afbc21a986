// Stand-in for the node editor SDK's type hint: names a script input's type and casts values to it.
using System;

namespace Grasshopper.Kernel.Parameters
{
  public interface IGH_TypeHint
  {
    Guid HintID { get; }
    string TypeName { get; }
    bool Cast(object data, out object target);
  }
}
