// Stand-in for the host SDK's curve extension styles.
namespace Rhino.Geometry
{
  public enum CurveExtensionStyle
  {
    Line = 0,
    Arc = 1,
    Smooth = 2,
  }
}
