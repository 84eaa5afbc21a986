/*
 * Hidden command that restores the user render content folder and reports the outcome together
 * with the folder path. It does nothing on Windows and returns Nothing there.
 */
using Rhino.Commands;
using Rhino.Geometry;
using Rhino;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden | Style.DoNotRepeat)]
  public class TestRestoreRenderContent : Command
  {
    public override string EnglishName => "TestRestoreRenderContent";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (HostUtils.RunningOnWindows)
        return Result.Nothing;

      // Whether the restore succeeds decides both the printed message and the command result.
      if (RenderContentManager.RestoreRenderContent())
      {
        RhinoApp.WriteLine(Localization.LocalizeString(string.Format("Content restored to {0}", RenderContentManager.UserRenderContentPath), 1810));
        return Result.Success;
      }
      else
      {
        RhinoApp.WriteLine(Localization.LocalizeString(string.Format("Error restoring to {0}", RenderContentManager.UserRenderContentPath), 1811));
        return Result.Failure;
      }
    }
  }
}
