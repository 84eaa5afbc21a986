// Stand-in for the host SDK's SubD vertex tags.
namespace Rhino.Geometry
{
  public enum SubDVertexTag { Unset, Smooth, Crease, Corner, Dart }
}
