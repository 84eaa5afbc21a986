// The host's panel menu: "Panels" with an empty answer lists the panels the plug-ins registered (the open ones
// marked); with a caption it opens that panel for the active document, as the host's menu of panels does.
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Host
{
  public class PanelsCommand : Command
  {
    public override string EnglishName => "Panels";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var answer = RhinoApp.ReadAnswer("Panel caption (Enter lists the panels)");
      if (answer == null || answer.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      var caption = answer.Trim().Trim('"');
      if (caption.Length == 0)
      {
        foreach (var (id, title) in Panels.Registered)
          RhinoApp.WriteLine($"  {title}{(Panels.IsPanelVisible(id) ? " (open)" : "")}");
        return Result.Success;
      }
      var panelId = Panels.RegisteredPanelId(caption);
      if (panelId == Guid.Empty)
      {
        RhinoApp.WriteLine($"No panel \"{caption}\".");
        return Result.Failure;
      }
      return Panels.OpenPanel(panelId) ? Result.Success : Result.Failure;
    }
  }
}
