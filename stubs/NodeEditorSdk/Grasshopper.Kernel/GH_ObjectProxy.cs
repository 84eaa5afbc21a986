// Stand-in for the node editor's proxy of a component type, read from one instance made at load.
using System;

namespace Grasshopper.Kernel
{
  internal sealed class GH_ObjectProxy : IGH_ObjectProxy
  {
    internal GH_ObjectProxy(IGH_DocumentObject prototype, GH_AssemblyInfo library)
    {
      Guid = prototype.ComponentGuid;
      Name = prototype.Name;
      NickName = prototype.NickName;
      Category = prototype.Category;
      SubCategory = prototype.SubCategory;
      Exposure = prototype.Exposure;
      Type = prototype.GetType();
      Library = library;
    }

    public Guid Guid { get; }
    public string Name { get; }
    public string NickName { get; }
    public string Category { get; }
    public string SubCategory { get; }
    public GH_Exposure Exposure { get; }
    public Type Type { get; }
    public GH_AssemblyInfo Library { get; }

    public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type);
  }
}
