// Stand-in for the host SDK's knot vector of a NURBS surface direction: the stand-in makes no control-point
// surfaces (kernel work), so it holds no knots.
namespace Rhino.Geometry.Collections
{
  public class NurbsSurfaceKnotList
  {
    internal NurbsSurfaceKnotList() { }

    public int Count => 0;

    public double this[int index] { get => throw new System.ArgumentOutOfRangeException(nameof(index)); set => throw new System.ArgumentOutOfRangeException(nameof(index)); }
  }
}
