// Stand-in for the node editor's interface of parameters with persistent data.
namespace Grasshopper.Kernel
{
  public interface IGH_PersistentParam : IGH_Param
  {
    bool SetPersistentData(params object[] values);
  }
}
