// Stand-in for the host SDK's hatch pattern: its name, fill kind and its index in a document's table (-1 outside
// one); the host's default patterns, named as the SDK names them, solid or of lines (their line definitions are
// not kept: nothing here draws pattern lines). Patterns are read from hatch pattern files (.pat: "*NAME,description"
// then their line definitions).
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhino.DocObjects
{
  public class HatchPattern
  {
    public Guid Id { get; internal set; } = Guid.NewGuid();

    public bool IsValid => !string.IsNullOrEmpty(Name);

    public bool IsDeleted { get; internal set; }

    /// <summary>Patterns are the document's own here (no linked files).</summary>
    public bool IsReference => false;

    /// <summary>The host's own patterns; none is here (the defaults are copied into documents).</summary>
    public bool IsSystemComponent => false;

    public bool NameIsLocked => IsSystemComponent;

    /// <summary>The pattern's lines in a preview of that size; no line definitions are kept here, so none.</summary>
    public Geometry.Line[] CreatePreviewGeometry(int width, int height, double angle) => new Geometry.Line[0];

    /// <summary>The patterns a hatch pattern file (.pat) defines; null when it defines none (a .3dm is not read here).</summary>
    public static HatchPattern[] ReadFromFile(string filename, bool quiet)
    {
      var patterns = new List<HatchPattern>();
      if (File.Exists(filename) && !Path.GetExtension(filename).Equals(".3dm", StringComparison.OrdinalIgnoreCase))
        foreach (var raw in File.ReadAllLines(filename))
        {
          var line = raw.Trim();
          if (line.StartsWith("*") && line.Length > 1)
          {
            var name = line.Substring(1).Split(',')[0].Trim();
            patterns.Add(new HatchPattern { Name = name, FillType = name.Equals("Solid", StringComparison.OrdinalIgnoreCase) ? HatchPatternFillType.Solid : HatchPatternFillType.Lines });
          }
        }
      return patterns.Count > 0 ? patterns.ToArray() : null;
    }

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
