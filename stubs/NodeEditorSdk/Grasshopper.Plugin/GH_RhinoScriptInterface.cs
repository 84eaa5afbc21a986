// Stand-in for the node editor's scripting interface, handed out by its host plug-in.
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

namespace Grasshopper.Plugin
{
  public class GH_RhinoScriptInterface
  {
    public bool IsEditorLoaded() => Instances.DocumentEditor != null;

    public void DisableBanner() => Instances.AutoShowBanner = false;

    public void LoadEditor() => Instances.LoadEditor();

    public void ShowEditor() => Instances.LoadEditor().Visible = true;

    public void HideEditor()
    {
      if (Instances.DocumentEditor != null)
        Instances.DocumentEditor.Visible = false;
    }

    /// <summary>
    /// Plays a document as a command: each contextual parameter (top to bottom) asks for its values on the command
    /// line (a parameter given none cancels; its Undo past its first value steps back to the one before), the
    /// document is solved, then what the context printers hold is printed and what the context bakers hold is
    /// baked into the host document (each found by its IsContextPrinter/IsContextBaker method). Fails when a
    /// component raised an error.
    /// </summary>
    public Result RunAsCommand(GH_Document document, Command command, RhinoDoc doc, RunMode mode)
    {
      if (document == null)
        return Result.Failure;
      var contextuals = document.EnabledObjects().OfType<IGH_ContextualParameter>()
        .OrderBy(p => ((IGH_DocumentObject)p).Attributes?.Pivot.Y ?? 0).ToList();
      var context = new GH_ParameterContext(doc);
      for (int index = 0; index < contextuals.Count;)
      {
        context.SolveIndex = index;
        if (!contextuals[index].AutoAssignContextualData(context))
          return Result.Cancel;
        index = context.SolveIndex < index ? context.SolveIndex : index + 1;
      }
      document.NewSolution(true, GH_SolutionMode.CommandLine);
      var errors = document.EnabledObjects().SelectMany(o => o.RuntimeMessages(GH_RuntimeMessageLevel.Error).Select(m => $"{o.NickName}: {m}")).ToList();
      foreach (var error in errors)
        RhinoApp.WriteLine(error);
      foreach (var obj in document.EnabledObjects())
      {
        var type = obj.GetType();
        if (type.GetMethod("IsContextPrinter") != null)
          RhinoApp.Write((string)type.GetMethod("GetContextualMultilineString").Invoke(obj, null));
        if (type.GetMethod("IsContextBaker") != null)
          foreach (var goo in (IEnumerable<IGH_Goo>)type.GetMethod("GetContextualGeometry").Invoke(obj, null))
          {
            if (goo is IGH_BakeAwareData bakeAware)
              bakeAware.BakeGeometry(doc, null, out _);
            else if (GH_Convert.ToGeometryBase(goo) is GeometryBase geometry)
              doc.Objects.Add(geometry);
          }
      }
      return errors.Count == 0 ? Result.Success : Result.Failure;
    }
  }
}
