// Stand-in for the host SDK's legacy wrapper point: three doubles.
namespace MIROZO.OpenNURBS
{
  public class On3dPoint : IOn3dPoint
  {
    public On3dPoint(double x, double y, double z)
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
