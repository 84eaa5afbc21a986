/*
 * Prompts for a rectangle with per-direction face counts, builds a planar mesh over it, converts
 * the mesh to a SubD and adds it. The counts default to 2, are kept at 1 or more, and are saved
 * only after a successful add.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;

namespace Commands.Commands
{
  public class SubDPlane : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("SubDPlane");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      int x_count = Settings.GetInteger("XCount", 2, 1, int.MaxValue);
      int y_count = Settings.GetInteger("YCount", 2, 1, int.MaxValue);

      Point3d[] corners;
      Result rc = RhinoGet.GetRectangleWithCounts(1, ref x_count, 1, ref y_count, out corners);

      if (rc == Result.Success)
      {
        // The plane has its origin at corners[0], its x axis toward corners[1] and its y axis
        // toward corners[3].
        Plane plane = new Plane(corners[0], corners[1], corners[3]);

        Interval i0;
        Interval i1;
        double u0;
        double v0;
        double u1;
        double v1;
        // corners[0] is the origin, so u0 and v0 are 0; if the corners run around a 4 by 3
        // rectangle, corners[2] gives u1 = 4 and v1 = 3, so the intervals are [0,4] and [0,3].
        plane.ClosestParameter(corners[0], out u0, out v0);
        plane.ClosestParameter(corners[2], out u1, out v1);
        i0 = new Interval(u0, u1);
        i1 = new Interval(v0, v1);

        using (var mesh = Mesh.CreateFromPlane(plane, i0, i1, x_count, y_count))
        {
          using (var subd = SubD.CreateFromMesh(mesh))
          {
            // If adding the SubD fails, the command returns Failure before redrawing or saving the
            // counts.
            if (Guid.Empty == doc.Objects.AddSubD(subd))
              return Result.Failure;
          }
        }

        doc.Views.Redraw();

        Settings.SetInteger("XCount", x_count);
        Settings.SetInteger("YCount", y_count);
      }

      return rc;
    }
  }
}
