// Stand-in for the host SDK's legacy wrapper plane: it holds the current SDK's plane, which builds the axes.
using Rhino.Geometry;

namespace MIROZO.OpenNURBS
{
  public class OnPlane : IOnPlane
  {
    internal readonly Plane m_plane;

    /// <summary>A plane through origin; the X axis along xaxis, the Y axis in the plane of both, the Z axis square to them.</summary>
    public OnPlane(On3dPoint origin, On3dVector xaxis, On3dVector yaxis)
    {
      m_plane = new Plane(new Point3d(origin.x, origin.y, origin.z), new Vector3d(xaxis.x, xaxis.y, xaxis.z), new Vector3d(yaxis.x, yaxis.y, yaxis.z));
    }

    /// <summary>The world XY plane (a new one each time).</summary>
    public static OnPlane World_xy => new OnPlane(new On3dPoint(0, 0, 0), new On3dVector(1, 0, 0), new On3dVector(0, 1, 0));

    public IOn3dPoint origin => new On3dPoint(m_plane.Origin.X, m_plane.Origin.Y, m_plane.Origin.Z);
    public IOn3dVector xaxis => new On3dVector(m_plane.XAxis.X, m_plane.XAxis.Y, m_plane.XAxis.Z);
    public IOn3dVector yaxis => new On3dVector(m_plane.YAxis.X, m_plane.YAxis.Y, m_plane.YAxis.Z);
    public IOn3dVector zaxis => new On3dVector(m_plane.ZAxis.X, m_plane.ZAxis.Y, m_plane.ZAxis.Z);
  }
}
