using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using RDK.Panels.MeshModifiers;

namespace RDK
{
  /// <summary>
  /// The mesh modifiers (displacement, thickening, edge softening, shut lining, curve piping) of a document's selected
  /// objects, reached by the document's runtime serial number, and the displacement command run on them.
  /// </summary>
  internal class DisplacementDynamicAccess : IDisposable
  {
    /// <summary>
    /// Asks for the objects to displace (those selected, or picked), selects them and shows the displacement dialog
    /// on them (scripted: none); Cancel in the dialog puts their parameters back.
    /// </summary>
    public Result ExecuteDisplacementCommand(uint runtimeSerialNumber, RunMode mode)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(runtimeSerialNumber);
      if (doc == null)
        return Result.Failure;

      var go = new GetObject();
      go.SetCommandPrompt("Select objects for displacement");
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.Extrusion | Rhino.DocObjects.ObjectType.SubD;
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      doc.Objects.UnselectAll();
      foreach (var obj in go.Objects().Select(o => o.Object()))
        obj.Select(true);

      if (mode != RunMode.Interactive)
        return Result.Success;

      // The dialog proc the command handed to the core library (RhDisplacementOpenDialog), as the core calls it.
      return DisplacementUI.opendisplacementmodaldialogui_proc(runtimeSerialNumber) == 1 ? Result.Success : Result.Cancel;
    }

    static T ForSelection<T>(uint runtimeSerialNumber, Func<RhinoDoc, T> make) where T : class
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(runtimeSerialNumber);
      return doc == null ? null : make(doc);
    }

    public Rhino.UI.ThickeningParameters ThickeningParameters(uint runtimeSerialNumber) => ForSelection(runtimeSerialNumber, doc => new Rhino.UI.ThickeningParameters(doc));
    public Rhino.UI.Controls.DisplacementParameters DisplacementParameters(uint runtimeSerialNumber) => ForSelection(runtimeSerialNumber, doc => new Rhino.UI.Controls.DisplacementParameters(doc));
    public Rhino.UI.ShutLiningParameters ShutLiningParameters(uint runtimeSerialNumber) => ForSelection(runtimeSerialNumber, doc => new Rhino.UI.ShutLiningParameters(doc));
    public Rhino.UI.EdgeSofteningParameters EdgeSofteningParameters(uint runtimeSerialNumber) => ForSelection(runtimeSerialNumber, doc => new Rhino.UI.EdgeSofteningParameters(doc));
    public Rhino.UI.CurvePipingParameters CurvePipingParameters(uint runtimeSerialNumber) => ForSelection(runtimeSerialNumber, doc => new Rhino.UI.CurvePipingParameters(doc));

    public void Dispose() { }
  }
}
