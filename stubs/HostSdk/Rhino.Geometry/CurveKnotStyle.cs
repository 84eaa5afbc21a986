// Stand-in for the host SDK's knot spacing styles of interpolated curves.
namespace Rhino.Geometry
{
  public enum CurveKnotStyle
  {
    Uniform = 0,
    Chord = 1,
    ChordSquareRoot = 2,
    UniformPeriodic = 3,
    ChordPeriodic = 4,
    ChordSquareRootPeriodic = 5,
  }
}
