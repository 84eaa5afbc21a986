// Stand-in for the host SDK's ObjectManagerDragData: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.ObjectManager
{
  public class ObjectManagerDragData
  {
    public void Dispose() { }
    public string DataId() => default;
    public byte[] Buffer() => default;
    public int BufferSize() => default;
    public ObjectManagerDragData(List<Rhino.ObjectManager.ObjectManagerNode> selected_node) { }
  }
}
