/*
 * Registers a hidden command, TestFindDuplicateMacros, that opens the duplicate-macro form modally
 * with a null owner and returns the Result that form reports.
 */
#pragma warning disable 1591

using Rhino;
using Rhino.Commands;
using Toolbars.Commands.FindDuplicateMacros;

namespace Toolbars.Commands
{
  [CommandStyle(Style.Hidden)]
  public class CommandFindDuplicateMacros : Command
  {
    public override string EnglishName
    {
      get { return "TestFindDuplicateMacros"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return FindDuplicateMacrosForm.DoModal(null);
    }
  }
}
