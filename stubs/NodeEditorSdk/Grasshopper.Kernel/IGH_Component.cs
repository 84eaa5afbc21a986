// Stand-in for the node editor's component interface: an active object with input and output parameters.
namespace Grasshopper.Kernel
{
  public interface IGH_Component : IGH_ActiveObject
  {
    GH_ComponentParamServer Params { get; }
    void ComputeData();
  }
}
