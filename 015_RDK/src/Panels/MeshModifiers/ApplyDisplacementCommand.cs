/*
 * Hidden ApplyDisplacement command. It registers the managed displacement dialog callback with the
 * native core, then hands execution to DisplacementDynamicAccess, which is disposed when the
 * command returns.
 */
using Rhino;
using Rhino.Commands;

namespace RDK.Panels.MeshModifiers
{
  [CommandStyle(Style.Hidden)]
  public class ApplyDisplacementCommand : Command
  {
    internal static ApplyDisplacementCommand Instance { get; private set; }

    public ApplyDisplacementCommand()
    {
      Instance = this;
    }

    public override string EnglishName => "ApplyDisplacement";

    /// <summary>
    /// Persisted flag stored in the command settings under the key "ApplyDisplacement". It reads
    /// false until set.
    /// </summary>
    internal bool Use
    {
      get => Settings.GetBool(EnglishName, false);
      set => Settings.SetBool(EnglishName, value);
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      DisplacementUI.SetMeshModifierOpenDialogCppHooks(true);
      using var d = new DisplacementDynamicAccess();
      return d.ExecuteDisplacementCommand(doc.RuntimeSerialNumber, mode);
    }
  }
}
