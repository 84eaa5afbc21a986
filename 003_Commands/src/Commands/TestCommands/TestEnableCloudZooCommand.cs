/*
 * Hidden command that reads the plug-in settings stored under the current Rhino application id,
 * without creating them, and then reports success.
 */
namespace Commands.Commands.TestCommands
{
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
  public class TestEnableCloudZooCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "TestEnableCloudZoo";

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      var settings = Rhino.PlugIns.PlugIn.GetPluginSettings(Rhino.RhinoApp.CurrentRhinoId, createIfMissing: false);
      return Rhino.Commands.Result.Success;    
    }
  }
}
