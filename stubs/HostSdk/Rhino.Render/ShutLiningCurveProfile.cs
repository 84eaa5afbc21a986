// Stand-in for the host SDK's ShutLiningCurveProfile: the profile a shut line's groove is cut with.
namespace Rhino.Render
{
  public enum ShutLiningCurveProfile
  {
    Combined,
    Pointy,
    Round,
  }
}
