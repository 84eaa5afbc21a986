// Stand-in for the host SDK's clipping plane: its plane and the viewports it clips.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class ClippingPlaneSurface : PlaneSurface
  {
    readonly List<Guid> m_viewports = new List<Guid>();

    internal ClippingPlaneSurface(Plane plane) : base(plane, new Interval(-1, 1), new Interval(-1, 1)) { Plane = plane; }

    public Plane Plane { get; }

    public Guid[] ViewportIds() => m_viewports.ToArray();
  }
}
