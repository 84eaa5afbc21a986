// Stand-in for the node editor's conversion strictness: primary (same kind of value), secondary (another kind), or both.
namespace Grasshopper.Kernel
{
  public enum GH_Conversion
  {
    Primary = 1,
    Secondary = 2,
    Both = 3,
  }
}
