// Stand-in for the node editor SDK's kind of a pair of time values (GH_Convert.GetTimeKind).
namespace Grasshopper.Kernel
{
  public enum GH_TimeKind
  {
    /// <summary>A calendar date with a time of day or a duration: no one scale holds both.</summary>
    Date,
    Time,
    Duration,
    /// <summary>Two calendar dates (with or without a time of day).</summary>
    Dates,
  }
}
