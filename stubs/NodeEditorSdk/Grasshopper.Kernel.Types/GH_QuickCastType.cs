// Stand-in for the node editor SDK's quick-cast type tags (with the long aliases its callers also spell).
namespace Grasshopper.Kernel.Types
{
  public enum GH_QuickCastType
  {
    @bool = 0,
    @int = 1,
    num = 2,
    complex = 3,
    text = 4,
    col = 5,
    pt = 6,
    vec = 7,
    interval = 8,
    matrix = 9,
    boolean = @bool,
    integer = @int,
    number = num,
    vector = vec,
  }
}
