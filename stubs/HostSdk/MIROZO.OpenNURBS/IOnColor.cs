// Stand-in for the host SDK's legacy wrapper interface: a colour's channels, 0 to 255.
namespace MIROZO.OpenNURBS
{
  public interface IOnColor
  {
    int Alpha();
    int Red();
    int Green();
    int Blue();
  }
}
