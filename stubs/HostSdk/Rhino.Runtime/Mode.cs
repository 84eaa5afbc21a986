// Stand-in for the host SDK's kind of build (a commercial release or a work-in-progress build).
namespace Rhino.Runtime
{
  public enum Mode
  {
    Commercial,
    WIP,
  }
}
