using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace BlockEdit.Commands
{
  /// <summary>Picks a block instance and starts editing its definition in place.</summary>
  public class BlockEditCommand : Command
  {
    public override string EnglishName
    {
      get { return "BlockEdit"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var editor = Editor.Get(doc);
      return editor == null ? Result.Failure : editor.InPlaceEdit(mode);
    }

    public static void DoHelp()
    {
      RhinoHelp.Show("commands/blockedit.htm");
    }
  }
}
