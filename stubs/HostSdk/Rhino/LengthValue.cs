// Stand-in for the host SDK's length value: a length in millimetres.
namespace Rhino
{
  public class LengthValue
  {
    internal LengthValue(double millimeters) { Length = millimeters; }

    internal double Length { get; }

    public override string ToString() => Length.ToString(System.Globalization.CultureInfo.InvariantCulture);
  }
}
