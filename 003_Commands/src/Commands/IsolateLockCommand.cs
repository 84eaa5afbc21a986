/*
 * Locks everything except the picked objects, and a second command unlocks it again. Both commands
 * pass LockName to the scripted Lock and Unlock commands so the pair act on the same set. The flow
 * is count, pick, select the picks, invert, then lock the inverted selection, with redraw off
 * until the end.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands
{
  [CommandStyle(Style.ScriptRunner)]
  public class IsolateLockCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("IsolateLock");

    public static string LockName => "$$IsolateLock$$";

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
      // When the pick count equals this count of visible, unlocked objects, nothing would remain
      // to lock, so the command stops with Nothing.
      var countAllObj = doc.Objects.FindByFilter(settings).Length;
      var go = new Rhino.Input.Custom.GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select objects to isolate lock", 291));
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
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to isolate lock, all objects were selected.", 1266));
        return Result.Nothing;
      }
      for (var i = 0; i < go.ObjectCount; i++)
      {
        var rhinoObject = go.Object(i).Object();
        rhinoObject?.Select(true);
      }
      doc.Views.RedrawEnabled = false;
      // Inverting deselects the picks and selects every other object, which the next call locks.
      RhinoApp.RunScript("_-Invert", false);
      RhinoApp.RunScript("_-Lock " + LockName, false);
      
      // Restores the selection of the picks only when they were chosen before the command started.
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
  public class SampleCsUnisolateLock : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("UnisolateLock");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoApp.RunScript("_-Unlock " + IsolateLockCommand.LockName, false);
      return Result.Success;
    }
  }
}
