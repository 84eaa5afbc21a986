// Stand-in for the host SDK's legacy wrapper transformation: it holds the current SDK's 4x4 matrix.
using Rhino.Geometry;

namespace MIROZO.OpenNURBS
{
  public class OnXform : IOnXform
  {
    internal Transform m_xform = Transform.Identity;

    /// <summary>The identity.</summary>
    public OnXform() { }

    /// <summary>A copy of the matrix.</summary>
    public OnXform(IOnXform xform)
    {
      for (int row = 0; row < 4; row++)
        for (int column = 0; column < 4; column++)
          m_xform[row, column] = xform[row, column];
    }

    public double this[int row, int column]
    {
      get => m_xform[row, column];
      set => m_xform[row, column] = value;
    }

    /// <summary>Becomes the projection straight onto the plane (along its normal).</summary>
    public void PlanarProjection(OnPlane plane) => m_xform = Transform.PlanarProjection(plane.m_plane);
  }
}
