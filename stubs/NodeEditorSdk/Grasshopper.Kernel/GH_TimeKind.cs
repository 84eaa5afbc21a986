// Stand-in for the node editor SDK's kind of a time value: a calendar date, a time of day, or a duration.
namespace Grasshopper.Kernel
{
  public enum GH_TimeKind
  {
    Date,
    Time,
    Duration,
  }
}
