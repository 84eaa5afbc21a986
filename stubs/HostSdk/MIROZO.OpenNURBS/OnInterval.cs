// Stand-in for the host SDK's legacy wrapper interval: its start and end, in the order given.
namespace MIROZO.OpenNURBS
{
  public class OnInterval : IOnInterval
  {
    readonly double m_t0, m_t1;

    public OnInterval(double t0, double t1)
    {
      m_t0 = t0;
      m_t1 = t1;
    }

    /// <summary>The start (index 0) or the end (any other index).</summary>
    public double get_m_t(int index) => index == 0 ? m_t0 : m_t1;
  }
}
