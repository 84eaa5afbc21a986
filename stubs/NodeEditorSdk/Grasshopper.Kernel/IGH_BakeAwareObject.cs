// Stand-in for the node editor's interface of objects that can bake their geometry into the host document.
using System;
using System.Collections.Generic;
using Rhino;

namespace Grasshopper.Kernel
{
  public interface IGH_BakeAwareObject
  {
    bool IsBakeCapable { get; }
    void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids);
  }
}
