// Stand-in for the host SDK's developable surface helpers: finding rulings of least twist between two rails is kernel
// work, so each answers as a failed call (false, nothing changed).
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public static class DevelopableSrf
  {
    public static bool RulingMinTwist(Curve crv0, double t0, Curve crv1, double t1, Interval domain, ref double t1Out, ref double twist) => false;

    public static bool UntwistRulings(Curve rail0, Curve rail1, ref IEnumerable<Point2d> rulings) => false;
  }
}
