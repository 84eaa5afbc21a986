/*
 * Hidden command that asks Rhino to refresh its license and always returns success, whatever the
 * refresh does.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands
{
    [CommandStyle(Style.Hidden)]
    public class ValidateLicense : Command
    {
        public override string EnglishName => LOC.COMMANDNAME(nameof(ValidateLicense));

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RhinoApp.RefreshRhinoLicense();
            return Result.Success;
        }
    }
}
