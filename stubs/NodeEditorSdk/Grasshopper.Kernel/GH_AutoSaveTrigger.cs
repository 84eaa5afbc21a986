// Stand-in for the node editor SDK's reasons for an auto-save.
namespace Grasshopper.Kernel
{
  public enum GH_AutoSaveTrigger { unknown, object_generic, SolutionExpired }
}
