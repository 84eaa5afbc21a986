// Stand-in for the host SDK's kinds of the angle two faces make along an edge.
namespace Rhino.Geometry
{
  public enum Concavity
  {
    None = -1,
    Flat = 0,
    Concave = 1,
    Convex = 2,
  }
}
