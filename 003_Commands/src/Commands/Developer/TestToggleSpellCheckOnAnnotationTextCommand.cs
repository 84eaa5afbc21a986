/*
 * Flips a persistent SpellCheck flag kept in this command's settings and prints the new state. The
 * printed message says the change applies on the next restart.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.TestCommand)]
  public class TestToggleSpellCheckOnAnnotationTextCommand : Command
  {
    public override string EnglishName
    {
      get { return "TestToggleSpellCheckOnAnnotationText"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {

      var settings = PlugIn.CommandSettings("TestToggleSpellCheckOnAnnotationText");
      // An unset key reads as false, so the first run turns spell checking on, and each later run
      // reverses the stored value.
      bool modifySpellCheckSettings = settings.GetBool("SpellCheck", false);
      modifySpellCheckSettings = !modifySpellCheckSettings;
      settings.SetBool("SpellCheck", modifySpellCheckSettings);
      var str = modifySpellCheckSettings ? "on" : "off";
      RhinoApp.WriteLine($"Annotation text spell checking will turned {str} the next time Rhino is restarted.");
      return Result.Success;
    }
  }
}
