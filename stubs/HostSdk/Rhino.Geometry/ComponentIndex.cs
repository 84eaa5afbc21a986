// Stand-in for the host SDK's index of a part of an object (a mesh face, an edge, ...).
namespace Rhino.Geometry
{
  public struct ComponentIndex
  {
    public static ComponentIndex Unset => new ComponentIndex { Index = -1 };

    public int Index;

    public ComponentIndexType ComponentIndexType;

    public ComponentIndex(ComponentIndexType type, int index)
    {
      ComponentIndexType = type;
      Index = index;
    }

    /// <summary>True for the index of no part (the whole object).</summary>
    public bool IsUnset() => ComponentIndexType == ComponentIndexType.InvalidType && Index == -1;
  }
}
