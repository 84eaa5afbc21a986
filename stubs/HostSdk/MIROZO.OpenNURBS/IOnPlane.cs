// Stand-in for the host SDK's legacy wrapper interface: a plane: its origin and axes.
namespace MIROZO.OpenNURBS
{
  public interface IOnPlane
  {
    IOn3dPoint origin { get; }
    IOn3dVector xaxis { get; }
    IOn3dVector yaxis { get; }
    IOn3dVector zaxis { get; }
  }
}
