// Stand-in for the node editor file format's point value: three coordinates written into or read from a chunk.
namespace GH_IO.Types
{
  public struct GH_Point3D
  {
    public double x;
    public double y;
    public double z;

    public GH_Point3D(double x, double y, double z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }
  }
}
