// The host's panel menu: "Panels" with an empty answer lists the panels the plug-ins registered (the open ones
// marked); with a caption it opens that panel for the active document, as the host's menu of panels does, in a dock bar
// (a window of the host's), and the panel loads as a shown control does, at the size its container gives it, and is told it is shown;
// so does a panel a plug-in's code opens.
using System;
using System.Linq;
using System.Reflection;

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

    /// <summary>
    /// Shows a panel made for the document (opened from this menu or by a plug-in's code): it is in a dock bar (a window of
    /// the host's) and loads, as a platform loads a control it shows (the controls it holds too), and is told it shows.
    /// </summary>
    internal static void Show(object panel, string caption, uint documentSerialNumber)
    {
      if (panel is Eto.Forms.Control control)
      {
        if (control.ParentWindow == null && control.Parent == null)
          new Eto.Forms.Form { Title = caption, Content = control };
        foreach (var step in new[] { "TriggerPreLoad", "TriggerLoad", "TriggerLoadComplete" })
        {
          typeof(Eto.Forms.Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
          // The host's panel container gives it its size (the panel draws nothing here), and tells it so.
          if (step == "TriggerLoad")
          {
            control.Width = 300;
            control.Height = 600;
            ((Eto.Forms.Control.ICallback)((Eto.ICallbackSource)control).Callback).OnSizeChanged(control, EventArgs.Empty);
          }
        }
      }
      // The host tells a panel that it shows it (for the document it was made for).
      (panel as IPanel)?.PanelShown(documentSerialNumber, ShowPanelReason.Show);
    }
  }
}
