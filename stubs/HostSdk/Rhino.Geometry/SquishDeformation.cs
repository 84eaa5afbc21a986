// Stand-in for the host SDK's kinds of deformation a squish allows (TestSquishCS lists them in this order).
namespace Rhino.Geometry
{
  public enum SquishDeformation
  {
    Free,
    StretchMostly,
    StretchOnly,
    CompressMostly,
    CompressOnly,
    Custom,
  }
}
