// Stand-in for the host SDK's legacy wrapper interface: a 4x4 transformation matrix, by row and column.
namespace MIROZO.OpenNURBS
{
  public interface IOnXform
  {
    double this[int row, int column] { get; }
  }
}
