/*
 * Runs the area-based mesh face command in select mode, so matching faces end up selected rather
 * than changed.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.Commands
{
	/// <summary>
  /// Select polygon Mesh faces by Area.
	/// </summary>
	public class SelectMeshFacesByAreaCommand : ExtractMeshFacesByAreaCommand
	{
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("SelMeshFacesByArea"); }
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Set before delegating so the inherited run starts in select mode.
      Mode = CommandMode.SelectFaces;
      return base.RunCommand(doc, mode);
    }
	}
}
