// Stand-in for the node editor's interface of values that can bake themselves into the host document.
using System;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Kernel
{
  public interface IGH_BakeAwareData
  {
    bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
  }
}
