/*
 * Asks for one location and adds a point object there, then redraws the views.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Adds a point to the document
  /// </summary>
  public class PointCommand : Command
  {
    /// <summary>
    /// The name of the command
    /// </summary>

    public override string EnglishName => LOC.COMMANDNAME("Point");

    /// <summary>
    /// Adds a point to the document
    /// </summary>
    /// <param name="doc">The active rhino document {required}</param>
    /// <param name="mode">Determines how the command will run {required}</param>
    /// <returns></returns>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Point3d pt;
      // The false argument is GetPoint's acceptNothing, so pressing Enter is not taken as an
      // answer.
      Result rc = RhinoGet.GetPoint(Localization.LocalizeString("Location of point object", 593), false, out pt);
      // A cancelled or failed pick is passed back unchanged and nothing is added.
      if (rc != Result.Success) return rc;
      doc.Objects.AddPoint(pt);
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
