/*
 * Lets the user set the shared AnnotationViewModel.RtfFontApplyMode from a command-line option
 * list that starts at its current value.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI.ViewModels;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.TestCommand)]
  public class AnnotationTextFontApplyOptionsCommand : Command
  {
    public override string EnglishName => "TestRtfApplyModes";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetOption go = new GetOption();
      go.SetCommandPrompt("Rtf Font Apply Mode");
      var currentIndex = go.AddOptionEnumList("RtfFontApplyMode", AnnotationViewModel.RtfFontApplyMode);

      while (true)
      {
        GetResult get_rc = go.Get();
        // Any result other than an option click, such as Enter or Escape, ends the loop, and the
        // command still returns Success.
        if (get_rc != GetResult.Option)
          break;

        var opt = go.Option();

        if (null != opt)
        {
          // The list index is cast directly to the enum, so this relies on the enum's values
          // running 0, 1, 2 in list order.
          AnnotationViewModel.RtfFontApplyMode = (RtfFontApplyModes)opt.CurrentListOptionIndex;
        }
      }
      return Result.Success;
    }

  }
}
