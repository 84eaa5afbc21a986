// Stand-in for the host SDK's kinds of meshes an object keeps for display and rendering.
namespace Rhino.Geometry
{
  public enum MeshType
  {
    Default = 0,
    Render = 1,
    Analysis = 2,
    Preview = 3,
    Any = 4
  }
}
