/*
 * Builds 20 rows of the same alphabet-and-digits text in bold Arial and turns each row into one
 * extrusion per character. The extrusions are added to the document, and any character whose
 * extrusion is null is reported by row and index.
 */
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestExtrudeTextEntity : Rhino.Commands.Command
  {
    public override string EnglishName => "TestExtrudeTextEntity";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      for (int i = 0; i < 20; i++)
      {
        int scaling = 1;
        // The font is looked up again on every row. FirstOrDefault yields null when no bold Arial
        // is installed.
        var font = Font.InstalledFonts()
          .FirstOrDefault(o => o.EnglishFamilyName == "Arial" && o.Bold);

        Plane plane = Plane.WorldXY;
        // With scaling at 1, row i sits at Y = 2i, so row 3 is at Y = 6. Text height is 1, which
        // leaves a gap between rows.
        plane.OriginY = 2 * i * scaling;
        TextEntity text = new TextEntity()
        {
          PlainText = "ABCDEFGHIJKLMNOPQRSTUVWXYZ-0123456789",
          Plane = plane,
        };

        DimensionStyle dimStyle = new DimensionStyle()
        {
          Font = font,
          TextHorizontalAlignment = TextHorizontalAlignment.Left,
          TextVerticalAlignment = TextVerticalAlignment.Middle,
          TextHeight = scaling,
        };

        var extrusions = text.CreateExtrusions(dimStyle, 2, 1, 0);
        for (int j = 0; j < extrusions.Length; j++)
        {
          var extrusion = extrusions[j];
          if (null == extrusion)
          {
            // j is the position in the returned array, and it is reported as the character number.
            RhinoApp.WriteLine("Row {0}, Character {1} is null", i, j);
          }
          else
          {
            doc.Objects.AddExtrusion(extrusion);
          }
        }
        // Redrawing after each row lets the rows appear one at a time.
        doc.Views.Redraw();
      }

      return Result.Success;
    }
  }
}
