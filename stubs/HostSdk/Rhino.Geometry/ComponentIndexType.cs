// Stand-in for the host SDK's kind of an object's part (only the kinds callers name).
namespace Rhino.Geometry
{
  public enum ComponentIndexType
  {
    BrepFace,
    ExtrusionSurface,
    ExtrusionProfile,
  }
}
