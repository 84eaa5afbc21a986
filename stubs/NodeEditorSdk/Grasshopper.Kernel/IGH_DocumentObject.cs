// Stand-in for the node editor's interface of every object on a canvas: its names, place in the toolbar and ids.
using System;

namespace Grasshopper.Kernel
{
  public interface IGH_DocumentObject
  {
    string Name { get; set; }
    string NickName { get; set; }
    string Description { get; set; }
    string Category { get; set; }
    string SubCategory { get; set; }
    Guid ComponentGuid { get; }
    Guid InstanceGuid { get; }
    GH_Exposure Exposure { get; }
    System.Drawing.Bitmap Icon_24x24 { get; }
    IGH_Attributes Attributes { get; set; }
    void CreateAttributes();
  }
}
