/*
 * Hides everything except the picked objects, and a second command shows it again. Both commands
 * pass the same HideName to the scripted Hide and Show commands, which ties an unisolate to what
 * the isolate hid. Isolating selects the picks, inverts the selection and hides whatever is then
 * selected.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands
{
  [CommandStyle(Style.ScriptRunner)]
  public class IsolateCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Isolate");

    public static string HideName => "$$Isolate$$";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var settings = new Rhino.DocObjects.ObjectEnumeratorSettings
      {
        NormalObjects = true,
        LockedObjects = false,
        HiddenObjects = false,
        ActiveObjects = true,
        ReferenceObjects = true
      };
      // Counts visible, unlocked objects so that a pick covering all of them can be refused, since
      // the invert would leave nothing to hide.
      var countAllObj = doc.Objects.FindByFilter(settings).Length;
      var go = new Rhino.Input.Custom.GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select objects to isolate", 248));
      go.GroupSelect = true;
      go.SubObjectSelect = false;
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
      {
        return go.CommandResult();
      }

      var countSelectObj = go.ObjectCount;
      if (countSelectObj == countAllObj)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to isolate, all objects were selected.", 273));
        return Result.Nothing;
      }

      // The picks must be selected before the invert, so that it deselects them and selects only
      // the rest.
      for (var i = 0; i < go.ObjectCount; i++)
      {
        var rhinoObject = go.Object(i).Object();
        rhinoObject?.Select(true);
      }

      doc.Views.RedrawEnabled = false;
      // The selection filter is turned off around the invert so it selects every other object
      // whatever its type, and it is switched back on only if it had been on.
      var filtered = Rhino.ApplicationSettings.SelectionFilterSettings.Enabled;
      if (filtered)
      {
        Rhino.ApplicationSettings.SelectionFilterSettings.Enabled = false;
      }
      RhinoApp.RunScript("_-Invert", false);
      if (filtered)
      {
        Rhino.ApplicationSettings.SelectionFilterSettings.Enabled = true;
      }
      RhinoApp.RunScript("_-Hide " + HideName, false);

      // The invert deselected the picks; they are selected again only when the user had chosen
      // them before the command ran.
      if (go.ObjectsWerePreselected)
      {
        for (var i = 0; i < go.ObjectCount; i++)
        {
          var rhinoObject = go.Object(i).Object();
          rhinoObject?.Select(true);
        }
      }
      doc.Views.RedrawEnabled = true;
      return Result.Success;
    }
  }
  
  [CommandStyle(Style.ScriptRunner)]
  public class SampleCsUnisolate : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Unisolate");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoApp.RunScript("_-Show " + IsolateCommand.HideName, false);
      return Result.Success;
    }
  }
}
