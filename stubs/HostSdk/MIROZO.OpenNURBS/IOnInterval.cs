// Stand-in for the host SDK's legacy wrapper interface: an interval: its start (0) and end (1).
namespace MIROZO.OpenNURBS
{
  public interface IOnInterval
  {
    double get_m_t(int index);
  }
}
