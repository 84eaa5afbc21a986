/*
 * A hidden command that adds a dimension style under an unused name and makes it current. It
 * reports failure when Add returns a negative index.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;

namespace Commands.UI.AnnotationStyles
{
  [CommandStyle(Style.Hidden)]
  public class TestAddDimStyle : Command
  {
    public override string EnglishName => nameof(TestAddDimStyle);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var new_index = doc.DimStyles.Add(doc.DimStyles.GetUnusedStyleName());
      if (new_index < 0)
        return Result.Failure;
      doc.DimStyles.SetCurrent(new_index, false);
      return Result.Success;
    }
  }
}
