/*
 * Writes every Eto typeface whose family name contains "Arial" to the command line, showing the
 * family, face name, bold flag and style. It also queries Rhino's installed fonts with the same
 * name filter.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.TestCommand)]
  public class FontTestAcCommand : Command
  {
    public override string EnglishName => "TestFontAc";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Wraps RhinoApp.WriteLine so each string goes to the command line.
      Action<string> writeLine = (s) =>RhinoApp.WriteLine(s);
      var etoTypeFaces = Eto.Drawing.Fonts.AvailableFontFamilies
        .Where(ff => ff.Name.Contains("Arial"))
        .SelectMany(ff => ff.Typefaces);

      writeLine("Eto:\r\n====");

      // This filter repeats the family filter above, so it keeps every typeface already selected.
      foreach (var face in etoTypeFaces.Where(ff => ff.Family.Name.Contains("Arial")))
      {
        writeLine($"family: *{face.Family.Name}*, typeface: *{face.Name}*, bold:{face.Bold}, weight: {face.FontStyle}");
      }

      var rhFonts = Font.InstalledFonts().Where(f => f.FamilyName.Contains("Arial"));

      writeLine("Rhino:\r\n======");


      return Result.Success;
    }
  }
}
