/*
 * Lets the user pick any number of point locations in one run and adds them all to the document at
 * the end. While picking, the chosen points are drawn and offered as snap targets, Undo drops the
 * last one and Enter finishes.
 */
using System.Collections.Generic;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Adds points to the document
  /// </summary>
  public class PointsCommand : Command
  {
    /// <summary>
    /// The name of the command
    /// </summary>

    public override string EnglishName => LOC.COMMANDNAME("Points");

    /// <summary>
    /// Adds points to the document
    /// </summary>
    /// <param name="doc">The active rhino document {required}</param>
    /// <param name="mode">Determines how the command will run {required}</param>
    /// <returns></returns>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var points = new List<Point3d>();
      Result rc;

      GetPoint gp = new GetPoint();
      gp.SetCommandPrompt(Localization.LocalizeString("Location of point object", 594));

      gp.EnableNoRedrawOnExit(true);
      // The points are not in the document yet, so they are drawn on each dynamic redraw.
      gp.DynamicDraw += (s, e) =>
      {
        foreach (var point in points)
        {
          e.Display.DrawPoint(point);
        }
      };

      while (true)
      {
        // Undo is offered only when a point exists, so RemoveAt below always has an item to
        // remove.
        gp.AcceptUndo(points.Count > 0);
        gp.Get();
        if (gp.Result() == GetResult.Undo)
        {
          points.RemoveAt(points.Count - 1);
          continue;
        }
        rc = gp.CommandResult();
        // Enter, reported as Nothing, or any non-success result such as cancel ends picking.
        if (rc != Result.Success || gp.Result() == GetResult.Nothing)
          break;

        gp.SetCommandPrompt(Localization.LocalizeString("Location of point object. Press Enter when done", 595));
        gp.AcceptEnterWhenDone(true);

        var pt = gp.Point();
        points.Add(pt);
        // Later picks can snap to the points already chosen.
        gp.AddSnapPoint(pt);
      }

      // Any points picked are kept and Success is returned, even when picking ended by cancelling.
      if (points.Count > 0)
      {
        doc.Objects.AddPoints(points);
        rc = Result.Success;
      }

      doc.Views.Redraw();
      return rc;
    }
  }
}
