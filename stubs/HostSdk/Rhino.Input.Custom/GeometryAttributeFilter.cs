// Stand-in for the host SDK's object prompt filter by what the geometry is like (only the kinds callers name).
using System;

namespace Rhino.Input.Custom
{
  [Flags]
  public enum GeometryAttributeFilter : uint
  {
    ClosedCurve = 0x1,
    OpenCurve = 0x2,
    SubSurface = 0x4,
    TrimmingBoundaryEdge = 0x8,
  }
}
