/*
 * Adds a point cloud laid out as an evenly spaced grid inside a box the user picks, with per-axis
 * point counts that persist between runs. The counts are read from settings, edited during the box
 * pick and saved back only after the cloud is added, so a cancelled run leaves them unchanged.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Adds points on a grid to the document
  /// </summary>
  public class PointGridCommand : Command
  {
    /// <summary>
    /// default number of points in X direction
    /// </summary>
    int m_num_x = 10;
    /// <summary>
    /// default number of points in Y direction
    /// </summary>
    int m_num_y = 10;
    /// <summary>
    /// default number of points in Z direction
    /// </summary>
    int m_num_z = 1;

    /// <summary>
    /// The name of the command
    /// </summary>

    public override string EnglishName => LOC.COMMANDNAME("PointGrid");


  /// <summary>
  /// Adds points on a grid to the document
  /// </summary>
  /// <param name="doc">The active rhino document {required}</param>
  /// <param name="mode">Determines how the command will run {required}</param>
  /// <returns></returns>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Stored counts are clamped to at least 2 along X and Y and at least 1 along Z.
      m_num_x = Settings.GetInteger("XCount", m_num_x, 2, int.MaxValue);
      m_num_y = Settings.GetInteger("YCount", m_num_y, 2, int.MaxValue);
      m_num_z = Settings.GetInteger("ZCount", m_num_z, 1, int.MaxValue);
      Point3d[] pts;
      Result rc = RhinoGet.GetBoxWithCounts(2, ref m_num_x, 2, ref m_num_y, 1, ref m_num_z, out pts);
      if (rc != Result.Success) return rc;

      // Corners 0, 1 and 3 set the origin and the X and Y directions. The plane's Z axis is
      // replaced with the unit direction from corner 0 to corner 4, and each edge's length becomes
      // the span along its axis.
      Plane plane = new Plane(pts[0], pts[1], pts[3]);
      Vector3d v = new Vector3d(pts[4] - pts[0]);
      double zsize = v.Length;
      v.Unitize();
      plane.ZAxis = v;
      double xsize = (pts[1] - pts[0]).Length;
      double ysize = (pts[3] - pts[0]).Length;

      Point3d p = new Point3d();
      var pp = new Point3d[m_num_x * m_num_y * m_num_z];
      int count = 0;
      for (int iz = 0; iz < m_num_z; iz++)
      {
        double z = 0.0;
        // Points run from 0 to the full span in count minus one equal steps; a span of 9 with 10
        // points gives x = 0, 1, up to 9. A single Z layer stays at z = 0, which avoids dividing
        // by zero.
        if (1 < m_num_z) z = zsize * (iz / ((double)(m_num_z - 1)));
        for (int iy = 0; iy < m_num_y; iy++)
        {
          var y = ysize * (iy / ((double)(m_num_y - 1)));
          for (int ix = 0; ix < m_num_x; ix++)
          {
            var x = xsize * (ix / ((double)(m_num_x - 1)));
            p.X = plane.Origin.X + plane.XAxis.X * x + plane.YAxis.X * y + plane.ZAxis.X * z;
            p.Y = plane.Origin.Y + plane.XAxis.Y * x + plane.YAxis.Y * y + plane.ZAxis.Y * z;
            p.Z = plane.Origin.Z + plane.XAxis.Z * x + plane.YAxis.Z * y + plane.ZAxis.Z * z;
            pp[count++] = p;
          }
        }
      }

      if (doc.Objects.AddPointCloud(pp) == Guid.Empty)
        return Result.Failure;

      doc.Views.Redraw();

      // Saved only after the cloud was added, so the next run starts from these counts.
      Settings.SetInteger("XCount", m_num_x);
      Settings.SetInteger("YCount", m_num_y);
      Settings.SetInteger("ZCount", m_num_z);
      return rc;
    }
  }
}
