// Stand-in for the host SDK's intersection event: where two objects meet, with the parameters on each.
using Rhino.Geometry;

namespace Rhino.Geometry.Intersect
{
  public class IntersectionEvent
  {
    public bool IsPoint => true;
    public bool IsOverlap => false;
    public Point3d PointA { get; internal set; }
    public Point3d PointB { get; internal set; }
    public double ParameterA { get; internal set; }
    public double ParameterB { get; internal set; }
    /// <summary>The ends of an event: a point event starts and ends at the same place.</summary>
    public Point3d PointA2 => PointA;
    public Point3d PointB2 => PointB;
    public Interval OverlapA => new Interval(ParameterA, ParameterA);
    public Interval OverlapB => new Interval(ParameterB, ParameterB);
  }
}
