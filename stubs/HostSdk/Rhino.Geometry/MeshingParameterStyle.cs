// Stand-in for the host SDK's meshing parameter styles.
namespace Rhino.Geometry
{
  public enum MeshingParameterStyle
  {
    None = 0,
    Fast = 1,
    Quality = 2,
    Custom = 9,
    Smooth = 10
  }
}
