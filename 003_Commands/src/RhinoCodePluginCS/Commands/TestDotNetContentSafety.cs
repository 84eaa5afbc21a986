/*
 * Hidden command that renames the default material's render material and then its top-level
 * parent, and prints the parent's name afterwards.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.UI;

namespace RhinoCodePluginCS.Commands
{
  [CommandStyle(Style.Hidden)]
  public class TestDotNetContentSafety : Rhino.Commands.Command
  {
    public override string EnglishName => "TestDotNetContentSafety";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var mat = Material.DefaultMaterial.RenderMaterial;
      mat.Name = "Named";
      var top_level_content = mat.TopLevelParent;
      top_level_content.Name = "Renamed";
      // Forcing a collection and waiting for finalizers, then letting Rhino run 100 wait cycles,
      // means the name is read only after that cleanup has run.
      System.GC.Collect();
      System.GC.WaitForPendingFinalizers();
      for (int i=0; i<100; i++)
        RhinoApp.Wait();
      RhinoApp.WriteLine("Default content name =" + top_level_content.Name);
      return Result.Success;
    }
  }
}
