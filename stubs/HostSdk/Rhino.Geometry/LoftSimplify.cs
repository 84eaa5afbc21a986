// Stand-in for the host SDK's kinds of ways a loft's sections are simplified.
namespace Rhino.Geometry
{
  public enum LoftSimplify
  {
    None,
    Rebuild,
    Refit
  }
}
