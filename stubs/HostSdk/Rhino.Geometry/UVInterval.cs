// Stand-in for the host SDK's two-dimensional interval: a U and a V interval.
namespace Rhino.Geometry
{
  public struct UVInterval
  {
    public UVInterval(Interval u, Interval v)
    {
      U = u;
      V = v;
    }

    public Interval U { get; set; }
    public Interval V { get; set; }

    public double U0 => U.T0;
    public double U1 => U.T1;
    public double V0 => V.T0;
    public double V1 => V.T1;
    public bool IsValid => U.IsValid && V.IsValid;
  }
}
