// Stand-in for the host SDK's legacy wrapper arc: a circle and an angle domain in radians, from the plane's X axis.
namespace MIROZO.OpenNURBS
{
  public class OnArc : OnCircle, IOnArc
  {
    OnInterval m_domain;

    /// <summary>The arc from the plane's X axis through angle radians.</summary>
    public OnArc(OnPlane plane, double radius, double angle) : base(plane, radius)
    {
      m_domain = new OnInterval(0, angle);
    }

    public void SetAngleIntervalRadians(OnInterval angles) => m_domain = angles;

    public IOnInterval DomainRadians() => m_domain;
  }
}
