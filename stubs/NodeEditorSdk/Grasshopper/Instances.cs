// Stand-in for the node editor's global instances.
using Grasshopper.Kernel;

namespace Grasshopper
{
  public static class Instances
  {
    public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();
  }
}
