/*
 * Flips the ValidationDebuggingEnabled plug-in setting, reading a missing value as false so the
 * first run enables it, and reports the new state before saving it.
 */
using Rhino;
using Rhino.Commands;

namespace Commands.Commands.TestCommands
{
   [CommandStyle(Style.Hidden)]
   public class TestValidationDebugging : Command
   {
      public override string EnglishName => "TestValidationDebugging";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         var enabled = !PlugIn.Settings.GetBool("ValidationDebuggingEnabled", false);
         if (enabled)
            RhinoApp.WriteLine("Validation debugging enabled");
         else
            RhinoApp.WriteLine("Validation debugging disabled");
         PlugIn.Settings.SetBool("ValidationDebuggingEnabled", enabled);
         return Result.Success;
      }
   }
}
