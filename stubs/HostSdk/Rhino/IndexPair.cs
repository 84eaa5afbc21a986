// Stand-in for the host SDK's pair of indices (e.g. the two topology vertices of a mesh edge).
namespace Rhino
{
  public struct IndexPair
  {
    public int I, J;

    public IndexPair(int i, int j) { I = i; J = j; }
  }
}
