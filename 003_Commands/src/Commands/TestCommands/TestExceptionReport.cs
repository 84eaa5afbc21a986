/*
 * Toggles a handler on HostUtils.OnExceptionReport that shows each reported exception's message in
 * a message box. The flag starts false, so the first run subscribes and the next one unsubscribes.
 * The flag is flipped only after the handler changes, so the printed message matches the new
 * state.
 */
using System;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestExceptionReport : Command
  {
    private bool _enabled;
    public override string EnglishName => "TestExceptionReport";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (_enabled)
        HostUtils.OnExceptionReport -= Report;
      else
        HostUtils.OnExceptionReport += Report;
      _enabled = !_enabled;

      RhinoApp.WriteLine(_enabled
                           ? "Exception report enabled"
                           : "Exception report disabled");
      return Result.Success;
    }

    private void Report(object sender, Exception e)
    {
      MessageBox.Show(e.Message, "Exception");
    }
  }
}
