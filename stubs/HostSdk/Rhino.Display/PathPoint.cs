// Stand-in for the host SDK's captured path point: where, in page units, and what it does.
using System.Drawing;

namespace Rhino.Display
{
  public struct PathPoint
  {
    public PathPoint(PointF location, PointType pointType)
    {
      Location = location;
      PointType = pointType;
    }

    public PointF Location { get; }

    public PointType PointType { get; }
  }
}
