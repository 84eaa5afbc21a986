// Stand-in for the node editor's description of a library that declares no assembly-info class.
namespace Grasshopper.Kernel
{
  internal sealed class GH_AssemblyInfoStub : GH_AssemblyInfo
  {
  }
}
