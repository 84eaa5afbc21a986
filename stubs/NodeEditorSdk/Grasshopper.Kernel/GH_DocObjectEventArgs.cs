// Stand-in for the node editor SDK's arguments of objects added to or deleted from a document.
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
  public class GH_DocObjectEventArgs : EventArgs
  {
    public GH_DocObjectEventArgs(GH_Document document, IEnumerable<IGH_DocumentObject> objects)
    {
      Document = document;
      Objects = new List<IGH_DocumentObject>(objects);
    }

    public GH_Document Document { get; }
    public IList<IGH_DocumentObject> Objects { get; }
  }
}
