// Written for this build: the part calls FindRepelPoint but no file of it declares one.
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace LinearXForms
{
  public partial class Component_MoveAwayFrom
  {
    /// <summary>The point of the emitter nearest to the given point (its bounding-box centre where no closest point is known).</summary>
    private static Point3d FindRepelPoint(IGH_GeometricGoo emitter, Point3d point)
    {
      switch (emitter)
      {
        case GH_Point p: return p.Value;
        case GH_Line l: return l.Value.ClosestPoint(point, true);
        case GH_Plane pl: return pl.Value.ClosestPoint(point);
        case GH_Curve c when c.Value != null && c.Value.ClosestPoint(point, out double t): return c.Value.PointAt(t);
      }
      return emitter.Boundingbox.Center;
    }
  }
}
