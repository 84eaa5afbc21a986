/*
 * Renders each named view of the document to a PNG file in a folder the user chooses. The folder
 * comes from a dialog when the command runs interactively, or from a typed string otherwise. Each
 * named view is then restored, rendered, saved and its render window closed, all through scripted
 * commands. EscapeKeyEventHandler lives for the whole RunCommand call, so an Escape press during
 * the loop is latched and stops later views.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.UI;
using System.IO;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  /// <summary>
  /// Latches Escape: the event sets the flag and nothing clears it, so one press stays visible
  /// until the handler is disposed.
  /// </summary>
  class EscapeKeyEventHandler : System.IDisposable
  {
    public EscapeKeyEventHandler()
    {
      RhinoApp.EscapeKeyPressed += RhinoApp_EscapeKeyPressed;
    }

    public bool EscapeKeyPressed
    {
      get
      {
        RhinoApp.Wait(); //this ensures that the Escape key state has been refreshed.
        return m_escape_key_pressed;
      }
    }

    private void RhinoApp_EscapeKeyPressed(object sender, System.EventArgs e)
    {
      m_escape_key_pressed = true;
    }

    public void Dispose()
    {
      RhinoApp.EscapeKeyPressed -= RhinoApp_EscapeKeyPressed;
    }

    bool m_escape_key_pressed;
  }

  /// <summary>
  /// ScriptRunner style is what lets RunScript run other commands from inside this command.
  /// </summary>
  [CommandStyle(Style.ScriptRunner)]
  public class BatchRenderNamedViews : Command
  {
    public override string EnglishName => "BatchRenderNamedViews";

    public override string LocalName => LOC.COMMANDNAME(nameof(BatchRenderNamedViews));

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      using var key_event_handler = new EscapeKeyEventHandler();

      // Get output folder
      string folder_name = null;
      {
        if (mode == RunMode.Interactive)
        {
          //Use a file dialog in interactive mode
          var path_dialog = new SelectFolderDialog();
          path_dialog.Title = Rhino.UI.Localization.LocalizeString("Target folder to render named views to", 2232);
          if (path_dialog.ShowDialog(RhinoEtoApp.MainWindow) == DialogResult.Ok)
            folder_name = path_dialog.Directory;
        }
        else
        {
          var go = new GetString();
          go.SetCommandPrompt(Rhino.UI.Localization.LocalizeCommandOptionName("Folder", 2233));
          go.Get();
          if (go.CommandResult() != Result.Success)
            return go.CommandResult();

          folder_name = go.StringResult();
        }
      }
      // A cancelled dialog or an empty folder string ends the command as a success with nothing
      // rendered.
      if (string.IsNullOrWhiteSpace(folder_name))
        return Result.Success;

      //Render all the named views
      foreach (var view_info in doc.NamedViews)
      {
        // Once Escape is latched, the loop keeps iterating but skips every remaining view.
        if (key_event_handler.EscapeKeyPressed)
          continue;

        // For example, view "Top" with folder "D:\out" gives "D:\out\Top.png".
        var image_file = Path.Combine(folder_name, view_info.Name + ".png");

        RhinoApp.RunScript($"-_NamedView _Restore \"{view_info.Name}\" _Enter", false);
        RhinoApp.RunScript($"_Render", false);
        RhinoApp.RunScript($"-_SaveRenderWindowAs \"{image_file}\" _Enter", false);
        RhinoApp.RunScript($"_CloseRenderWindow ", false);
      }

      return Result.Success;
    }
  }
}
