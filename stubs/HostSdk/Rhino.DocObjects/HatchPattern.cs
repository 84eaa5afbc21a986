// Stand-in for the host SDK's hatch pattern: its name, fill kind and its index in a document's table (-1 outside
// one); the host's default patterns, named as the SDK names them, solid or of lines (their line definitions are
// not kept: nothing here draws pattern lines).
namespace Rhino.DocObjects
{
  public class HatchPattern
  {
    public HatchPatternFillType FillType { get; set; }

    public string Name { get; set; }

    public int Index { get; internal set; } = -1;

    public static class Defaults
    {
      public static HatchPattern Solid => new HatchPattern { Name = "Solid", FillType = HatchPatternFillType.Solid };

      public static HatchPattern Hatch1 => Lines("Hatch1");

      public static HatchPattern Hatch2 => Lines("Hatch2");

      public static HatchPattern Hatch3 => Lines("Hatch3");

      public static HatchPattern Dash => Lines("Dash");

      public static HatchPattern Grid => Lines("Grid");

      public static HatchPattern Grid60 => Lines("Grid60");

      public static HatchPattern Plus => Lines("Plus");

      public static HatchPattern Squares => Lines("Squares");

      static HatchPattern Lines(string name) => new HatchPattern { Name = name, FillType = HatchPatternFillType.Lines };
    }
  }
}
