/*
 * Prompts for a box with per-axis face counts, builds a mesh box with those counts, converts it to
 * a SubD and adds it to the document. The counts default to 2, are kept at 1 or more, and persist
 * across runs. They are saved only after the SubD is added.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;

namespace Commands.Commands
{
  public class SubDBox : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("SubDBox");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      int x_count = Settings.GetInteger("XCount", 2, 1, int.MaxValue);
      int y_count = Settings.GetInteger("YCount", 2, 1, int.MaxValue);
      int z_count = Settings.GetInteger("ZCount", 2, 1, int.MaxValue);

      Point3d[] box_corners;
      Result rc = RhinoGet.GetBoxWithCounts(1, ref x_count, 1, ref y_count, 1, ref z_count, out box_corners);

      if (rc == Result.Success)
      {
        using (var mesh = Mesh.CreateFromBox(box_corners, x_count, y_count, z_count))
        {
          using (var subd = SubD.CreateFromMesh(mesh))
          {
            // If adding the SubD fails, the command returns Failure before redrawing or saving the
            // counts.
            if (System.Guid.Empty == doc.Objects.AddSubD(subd))
              return Result.Failure;
          }
        }

        doc.Views.Redraw();

        Settings.SetInteger("XCount", x_count);
        Settings.SetInteger("YCount", y_count);
        Settings.SetInteger("ZCount", z_count);
      }

      return rc;
    }
  }
}
