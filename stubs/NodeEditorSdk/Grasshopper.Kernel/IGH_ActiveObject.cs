// Stand-in for the node editor's interface of objects that take part in solutions and keep runtime messages.
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
  public interface IGH_ActiveObject : IGH_DocumentObject
  {
    GH_RuntimeMessageLevel RuntimeMessageLevel { get; }
    void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
    IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
    void ClearRuntimeMessages();
  }
}
