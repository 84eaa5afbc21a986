/*
 * Adds one point object where the user clicks, then redraws; the get's command result is returned,
 * so cancel or no input also ends the command.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.Developer
{
    [CommandStyle(Style.Hidden)]
    public class PointCommand : Command
    {
        public override string EnglishName
        {
            get { return "TestMPoint"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Location of point object", 92));

            var rc = gp.Get();
            if (rc == GetResult.Point)
            {
                doc.Objects.AddPoint(gp.Point());
                doc.Views.Redraw();
            }
            return gp.CommandResult();
        }
    }
  }
