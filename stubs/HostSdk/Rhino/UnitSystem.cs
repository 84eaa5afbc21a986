// Stand-in for the host SDK's length units.
namespace Rhino
{
  public enum UnitSystem
  {
    None = 0,
    Millimeters = 2,
    Centimeters = 3,
    Meters = 4,
    Kilometers = 5,
    Inches = 8,
    Feet = 9,
    Miles = 10,
    PrinterPoints = 22,
  }
}
