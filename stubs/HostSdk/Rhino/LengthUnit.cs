// Stand-in for the host SDK's length unit: a unit system a length is measured in (a document's model units are one).
namespace Rhino
{
  public class LengthUnit
  {
    internal LengthUnit(UnitSystem system) { UnitSystem = system; }

    public UnitSystem UnitSystem { get; }

    public static LengthUnit Meters = new LengthUnit(UnitSystem.Meters);

    /// <summary>The length of one of this unit in the other unit (one millimetre in meters is 0.001).</summary>
    public double Size(LengthUnit unit) => RhinoMath.UnitScale(UnitSystem, unit.UnitSystem);

    public double Size(ref LengthUnit unit) => Size(unit);
  }
}
