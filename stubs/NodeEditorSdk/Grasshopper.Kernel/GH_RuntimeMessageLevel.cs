// Stand-in for the node editor's runtime message levels.
namespace Grasshopper.Kernel
{
  public enum GH_RuntimeMessageLevel
  {
    Blank = 0,
    Remark = 1,
    Warning = 10,
    Error = 20,
  }
}
