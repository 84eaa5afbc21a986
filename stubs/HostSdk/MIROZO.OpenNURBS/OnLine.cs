// Stand-in for the host SDK's legacy wrapper line: two points.
namespace MIROZO.OpenNURBS
{
  public class OnLine : IOnLine
  {
    public OnLine(On3dPoint from, On3dPoint to)
    {
      this.from = from;
      this.to = to;
    }

    public IOn3dPoint from { get; private set; }
    public IOn3dPoint to { get; private set; }

    /// <summary>Moves both points through the matrix.</summary>
    public bool Transform(OnXform xform)
    {
      from = Move(xform, from);
      to = Move(xform, to);
      return true;
    }

    static On3dPoint Move(OnXform xform, IOn3dPoint point)
    {
      var moved = xform.m_xform * new global::Rhino.Geometry.Point3d(point.x, point.y, point.z);
      return new On3dPoint(moved.X, moved.Y, moved.Z);
    }
  }
}
