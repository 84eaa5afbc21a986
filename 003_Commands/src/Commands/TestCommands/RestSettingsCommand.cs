/*
 * Prompts for All or WindowPositions and marks Rhino's own settings for reset at the next start.
 * Both choices flag window positions for reset through a native callback. All also sets the
 * non-public ResettingDontWrite property on Rhino's settings object by reflection. The settings
 * object is fetched first, so if it is missing the command fails before any prompt. The restart
 * notice goes to the command line and, in interactive runs, also to a message box.
 */
using System;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class RestSettingsCommand : Command
  {
    public override string EnglishName => "TestResetSettings";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Guid rhinoId = RhinoApp.CurrentRhinoId;
      var settings = PlugIn.GetPluginSettings(rhinoId, false);
      if (settings == null)
      {
        RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Could not access Rhino settings", 3));
        return Result.Failure;
      }

      var go = new Rhino.Input.Custom.GetOption();
      var reset_all_id = go.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("All", 6));
      go.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("WindowPositions", 7));
      go.AcceptNothing(false);
      go.Get();
      // Escape or any other non-success result from the prompt is returned as is, with nothing
      // changed.
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      var option_index = go.OptionIndex();
      if (option_index == reset_all_id)
      {
        // Both public and non-public binding flags are given so the property is found either way,
        // and if it is absent the command fails before window positions are flagged.
        var prop_info = settings.GetType().GetProperty("ResettingDontWrite", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (prop_info == null)
        {
          RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Could not access Rhino settings reset property", 4));
          return Result.Failure;
        }
        prop_info.SetValue(settings, true);
      }

      // Runs for either option, so WindowPositions does only this step.
      UnsafeNativeMethods.CRhCommandsCallbacks_SetResetWindowPositions(true);

      var msg = Rhino.UI.Localization.LocalizeString("You must restart Rhino for this change to take effect", 5);
      RhinoApp.WriteLine(msg);
      if (mode == RunMode.Interactive)
        Eto.Forms.MessageBox.Show(msg, LocalName);
      return Result.Success;
    }
  }
}
