// Stand-in for the host SDK's ways a distance is written.
namespace Rhino.UI
{
  public enum DistanceDisplayMode
  {
    Decimal = 0,
    Feet = 1,
    FeetAndInches = 2,
    FeetInches = FeetAndInches,
    Fractional = 3
  }
}
