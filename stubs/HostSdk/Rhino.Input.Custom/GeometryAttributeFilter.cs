// Stand-in for the host SDK's attribute filter of object prompts (only the kinds callers name).
using System;

namespace Rhino.Input.Custom
{
  [Flags]
  public enum GeometryAttributeFilter : uint
  {
    ClosedCurve = 0x02,
    OpenCurve = 0x01
  }
}
