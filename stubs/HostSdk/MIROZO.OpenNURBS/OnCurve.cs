// Stand-in for the host SDK's legacy wrapper curve: it holds a copy of the current SDK's curve
// (Rhino.Runtime.Interop converts both ways).
using Rhino.Geometry;

namespace MIROZO.OpenNURBS
{
  public class OnCurve : IOnCurve
  {
    internal readonly Curve m_curve;

    internal OnCurve(Curve curve) { m_curve = curve; }
  }
}
