// Stand-in for the node editor's proxy of a component type: what the toolbar shows, and how to make one.
using System;

namespace Grasshopper.Kernel
{
  public interface IGH_ObjectProxy
  {
    Guid Guid { get; }
    string Name { get; }
    string NickName { get; }
    string Category { get; }
    string SubCategory { get; }
    GH_Exposure Exposure { get; }
    Type Type { get; }
    GH_AssemblyInfo Library { get; }
    IGH_DocumentObject CreateInstance();
  }
}
