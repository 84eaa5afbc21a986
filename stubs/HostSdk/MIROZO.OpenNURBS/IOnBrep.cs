// Stand-in for the host SDK's legacy wrapper interface: a brep (converted through Rhino.Runtime.Interop).
namespace MIROZO.OpenNURBS
{
  public interface IOnBrep
  {
  }
}
