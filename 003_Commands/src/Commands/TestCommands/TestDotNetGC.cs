/*
 * Forces a full garbage collection, then blocks until queued finalizers have run, printing
 * progress around each step; the Transparent style lets it run from inside another command.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden | Style.Transparent)]
  public class TestDotNetGC : Command
  {
    public override string EnglishName => "TestDotNetGC";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoApp.WriteLine("Running .NET Garbage Collect ...");
      GC.Collect();
      RhinoApp.WriteLine("Waiting for pending finalizers ...");
      GC.WaitForPendingFinalizers();
      RhinoApp.WriteLine("... finished.");
      return Result.Success;
    }
  }
}
