// Stand-in for the host SDK's ways of unwrapping a mesh: the one the callers ask for.
namespace Rhino.Geometry
{
  public enum MeshUnwrapMethod
  {
    LSCM,
  }
}
