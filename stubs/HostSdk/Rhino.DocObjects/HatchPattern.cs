// Stand-in for the host SDK's hatch pattern.
namespace Rhino.DocObjects
{
  public class HatchPattern
  {
    public HatchPatternFillType FillType { get; set; }
  }
}
