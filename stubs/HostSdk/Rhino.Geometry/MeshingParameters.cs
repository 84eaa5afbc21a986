// Stand-in for the host SDK's meshing settings.
namespace Rhino.Geometry
{
  public class MeshingParameters
  {
    public static MeshingParameters Default => new MeshingParameters();
  }
}
