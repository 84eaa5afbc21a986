// Stand-in for the host SDK's kinds of meshes an object keeps for display and rendering.
namespace Rhino.Geometry
{
  public enum MeshType
  {
    Render = 1,
    Analysis = 2,
    Preview = 3
  }
}
