// Stand-in for the node editor SDK's animator helpers: interpolation functions for GH_Animator<T>.
namespace Grasshopper.GUI
{
  public static class GH_Animator
  {
    public static decimal InterpolateDecimal(decimal a, decimal b, double t) => a + (b - a) * (decimal)t;
  }
}
