/*
 * Switches on the CommonObject corruption check and prints what it does; nothing here turns the
 * check off again, so repeated runs only reprint the notice.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;

namespace Commands.Commands.TestCommands
{
   [CommandStyle(Style.Hidden)]
   public class TestCorruption : Command
   {
      public override string EnglishName => "TestCorruption";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        CommonObject.PerformCorruptionTesting = true;
        RhinoApp.WriteLine("Rhino will test breps and meshes managed by .NET corruption that will crash Rhino.");
        RhinoApp.WriteLine("If corruption is detected, a .NET CorruptGeometryException will be thrown.");
        return Result.Success;
      }
   }
}
