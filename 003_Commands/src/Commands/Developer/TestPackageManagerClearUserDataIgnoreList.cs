/*
 * Empties the UnknownUserDataBlockList string list in the plug-in's PackageManager command
 * settings.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestPackageManagerClearUserDataIgnoreList : Command
  {
    public override string EnglishName => "TestPackageManagerClearUserDataIgnoreList";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var settings = CommandsPlugIn.Instance.CommandSettings("PackageManager");
      var key = "UnknownUserDataBlockList";
      // Writing a zero-length array keeps the key present but leaves it with no entries.
      settings.SetStringList(key, new string[0]);
      return Result.Success;
    }
  }
}
