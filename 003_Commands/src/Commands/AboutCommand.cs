/*
 * Registers two script-runner commands that each open the About dialog and always report success.
 * One passes false to Dialogs.ShowAboutDialog and the other passes true, so the flag alone
 * separates them.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.UI;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.ScriptRunner)]
  public class AboutCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("About"); }
    }

    /// <summary>
    /// Show the RhinoCommon About Dialog
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Dialogs.ShowAboutDialog( false );
      return Result.Success;
    }
  }

  /// <summary>
  /// Show Rhino About Dialog
  /// </summary>
  [Rhino.Commands.CommandStyle(Style.ScriptRunner)]
  public class AboutRhinoCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      // The command name goes through LOC.COMMANDNAME, which differs from the first command's name
      // only in the string passed.
      get { return LOC.COMMANDNAME("AboutRhino"); }
    }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Dialogs.ShowAboutDialog( true );
      return Result.Success;
    }
  }
}
