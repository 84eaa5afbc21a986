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
    public static bool operator ==(ComponentIndex a, ComponentIndex b) => a.ComponentIndexType == b.ComponentIndexType && a.Index == b.Index;
    public static bool operator !=(ComponentIndex a, ComponentIndex b) => !(a == b);
    public override bool Equals(object obj) => obj is ComponentIndex other && this == other;
    public override int GetHashCode() => ((int)ComponentIndexType * 397) ^ Index;

    public bool IsUnset() => ComponentIndexType == ComponentIndexType.InvalidType && Index == -1;
  }
}
