// Stand-in for the host SDK's kind of an object's part (only the kinds callers name; InvalidType for none).
namespace Rhino.Geometry
{
  public enum ComponentIndexType
  {
    InvalidType,
    BrepVertex,
    BrepEdge,
    BrepFace,
    ExtrusionSurface,
    ExtrusionProfile,
    MeshVertex,
    MeshTopologyVertex,
    MeshTopologyEdge,
    MeshFace,
    MeshNgon,
    SubdVertex,
    SubdEdge,
    SubdFace,
  }
}
