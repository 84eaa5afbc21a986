// Stand-in for the host SDK's choice of a SubD's control net or its limit surface.
namespace Rhino.Geometry
{
  public enum SubDComponentLocation
  {
    Unset,
    ControlNet,
    Surface
  }
}
