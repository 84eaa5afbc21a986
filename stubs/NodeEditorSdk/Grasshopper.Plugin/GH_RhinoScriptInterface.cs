// Stand-in for the node editor's scripting interface, handed out by its host plug-in.
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;

namespace Grasshopper.Plugin
{
  public class GH_RhinoScriptInterface
  {
    public bool IsEditorLoaded() => Instances.DocumentEditor != null;

    public void DisableBanner() => Instances.AutoShowBanner = false;

    public void EnableBanner() => Instances.AutoShowBanner = true;

    public void LoadEditor() => Instances.LoadEditor();

    public void ShowEditor() => Instances.LoadEditor().Visible = true;

    public void HideEditor()
    {
      if (Instances.DocumentEditor != null)
        Instances.DocumentEditor.Visible = false;
    }

    /// <summary>Solves a document as a command; fails when a component of it raised an error.</summary>
    public Result RunAsCommand(GH_Document document, Command command, RhinoDoc doc, RunMode mode)
    {
      if (document == null)
        return Result.Failure;
      document.NewSolution(true, GH_SolutionMode.CommandLine);
      var errors = document.EnabledObjects().SelectMany(o => o.RuntimeMessages(GH_RuntimeMessageLevel.Error).Select(m => $"{o.NickName}: {m}")).ToList();
      foreach (var error in errors)
        RhinoApp.WriteLine(error);
      return errors.Count == 0 ? Result.Success : Result.Failure;
    }
  }
}
