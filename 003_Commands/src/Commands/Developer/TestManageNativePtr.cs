/*
 * Forces a full garbage collection and waits for queued finalizers to run. It then prints a notice
 * and returns Success.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.TestCommand)]
  public class TestManageNativePtr : Command
  {
    public override string EnglishName => "TestManageNativePtr";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Result rc = Result.Success;

      GC.Collect();
      GC.WaitForPendingFinalizers();
      RhinoApp.WriteLine("Under construction.");
      return rc;
    }
  }
}
