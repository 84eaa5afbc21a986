using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime.Notifications;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestDelayedAdvancedSetting : Command
  {
    /// <summary>
    /// Read on every access, so it always reflects the stored "Test" value, defaulting to false.
    /// </summary>
    private bool Toggle => PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).AddChild("Test").GetBool("Toggle", false);

    public override string EnglishName => "TestDelayedAdvancedSetting";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // This make sure the setting gets added when the command is run the first time.
      // (A setting and its default value won't be added to settings if one of them is not used.)
      PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).AddChild("Test").GetBool("TestSettings", true);

      // This command never writes Toggle; it only reports its current value.
      RhinoApp.WriteLine($"{EnglishName}: The test toggle has been twiddled to {Toggle}");

      return Result.Success;
    }
  }
}
