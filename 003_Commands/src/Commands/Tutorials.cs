/*
 * Opens the Tutorials panel and always reports success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands
{
  public class Tutorials : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Tutorials");
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Panels.OpenPanel(Rhino.UI.DialogPanels.TutorialsPanel.Id);
      return Result.Success;
    }
  }
}
