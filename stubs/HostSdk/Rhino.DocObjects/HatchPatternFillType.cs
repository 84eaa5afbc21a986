// Stand-in for the host SDK's hatch pattern kinds.
namespace Rhino.DocObjects
{
  public enum HatchPatternFillType
  {
    Solid,
    Lines,
    Gradient,
  }
}
