/*
 * Runs the area-based mesh face command in collapse mode, so faces inside the chosen area range
 * are collapsed in place.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Collapse polygon Mesh faces by Area.
  /// </summary>
  public class CollapseMeshFacesByAreaCommand : ExtractMeshFacesByAreaCommand
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("CollapseMeshFacesByArea"); }
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Set before delegating so the inherited run starts in collapse mode.
      Mode = CommandMode.Collapse;
      return base.RunCommand(doc, mode);
    }
  }
}
