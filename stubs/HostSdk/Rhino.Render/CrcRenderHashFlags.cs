// Stand-in for the host SDK's CrcRenderHashFlags: what a render content's hash leaves out.
using System;

namespace Rhino.Render
{
  [Flags]
  public enum CrcRenderHashFlags : ulong
  {
    Normal = 0,
    ExcludeLinearWorkflow = 1,
    ExcludeLocalMapping = 2,
  }
}
