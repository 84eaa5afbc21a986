// Stand-in for the host SDK's legacy wrapper vector: three doubles.
namespace MIROZO.OpenNURBS
{
  public class On3dVector : IOn3dVector
  {
    public On3dVector(double x, double y, double z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public double x { get; }
    public double y { get; }
    public double z { get; }
  }
}
