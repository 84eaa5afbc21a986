/*
 * Two commands that build a mesh from user-drawn geometry with face counts: a planar grid from a
 * rectangle, and a box from the picked corner points. The counts are read from persistent settings
 * with a lower bound of 1 and passed by ref into the get, so the user can change them there. They
 * are written back only after the mesh has been added to the document.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;

namespace Commands.Commands
{
public class MeshPlaneCommand : Command
{
  public override string EnglishName => LOC.COMMANDNAME("MeshPlane");

  int m_num_x = 10;
  int m_num_y = 10;
  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    m_num_x = Settings.GetInteger("XCount", m_num_x, 1, int.MaxValue);
    m_num_y = Settings.GetInteger("YCount", m_num_y, 1, int.MaxValue);
    Point3d[] pts;
    Result rc = RhinoGet.GetRectangleWithCounts(1, ref m_num_x, 1, ref m_num_y,out pts);
    if (rc == Result.Success)
    {
      // The plane's origin is pts[0], its x axis points to pts[1] and pts[3] sets the y side;
      // projecting pts[0] and pts[2] onto it gives the x and y ranges. E.g. corners (0,0,0),
      // (4,0,0), (4,2,0), (0,2,0) give the intervals [0,4] and [0,2].
      var plane = new Plane(pts[0], pts[1], pts[3]);
      double xa, ya;
      plane.ClosestParameter(pts[0], out xa, out ya);
      double xb, yb;
      plane.ClosestParameter(pts[2], out xb, out yb);
      var xinterval = new Interval(xa, xb);
      var yinterval = new Interval(ya, yb);
      var mesh = Mesh.CreateFromPlane(plane, xinterval, yinterval, m_num_x, m_num_y);
      if (System.Guid.Empty == doc.Objects.AddMesh(mesh))
      {
        return Result.Failure;
      }
      doc.Views.Redraw();
      Settings.SetInteger("XCount", m_num_x);
      Settings.SetInteger("YCount", m_num_y);
    }
    return rc;
  }
}

public class MeshBoxCommand : Command
{
  public override string EnglishName => LOC.COMMANDNAME("MeshBox");

  int m_num_x = 10;
  int m_num_y = 10;
  int m_num_z = 10;
  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    m_num_x = Settings.GetInteger("XCount", m_num_x, 1, int.MaxValue);
    m_num_y = Settings.GetInteger("YCount", m_num_y, 1, int.MaxValue);
    m_num_z = Settings.GetInteger("ZCount", m_num_z, 1, int.MaxValue);
    Point3d[] pts;
    var rc = RhinoGet.GetBoxWithCounts(1, ref m_num_x, 1, ref m_num_y, 1, ref m_num_z, out pts);
    if (rc == Result.Success)
    {
      var mesh = Mesh.CreateFromBox(pts, m_num_x, m_num_y, m_num_z);
      if (System.Guid.Empty == doc.Objects.AddMesh(mesh))
      {
        return Result.Failure;
      }
      doc.Views.Redraw();
      Settings.SetInteger("XCount", m_num_x);
      Settings.SetInteger("YCount", m_num_y);
      Settings.SetInteger("ZCount", m_num_z);
    }
    return rc;
  }
}
}
