// Stand-in for the host SDK's legacy wrapper interface: an arc, a circle with an angle domain in radians.
namespace MIROZO.OpenNURBS
{
  public interface IOnArc : IOnCircle
  {
    IOnInterval DomainRadians();
  }
}
