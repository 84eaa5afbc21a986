// Stand-in for the node editor SDK's math utilities.
namespace Grasshopper.Kernel
{
  public static class GH_MathUtil
  {
    /// <summary>Wraps an index into 0..count-1 (negative indices count from the end).</summary>
    public static int WrapInteger(int index, int count)
    {
      if (count <= 0) return 0;
      int r = index % count;
      return r < 0 ? r + count : r;
    }
  }
}
