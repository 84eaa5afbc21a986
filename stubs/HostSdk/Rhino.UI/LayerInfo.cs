// Stand-in for the host SDK's LayerInfo: the layers a layer-material dialog edits (given by the host as a native pointer; none here).
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class LayerInfo
  {
    public void OnOK(IntPtr viewModel, bool cancel, Rhino.DocObjects.Material plugInMaterial) { }
    public Guid ItemsInstanceId(int i) => Guid.Empty;
    public Rhino.DocObjects.Material ItemsLayerMaterial(int i) => default;
    public void SetItemsInstanceId(int index, Guid instanceId) { }
    public int LayerItemsCount() => 0;
    public void SetInterestInstanceId(Guid instanceId) { }
    public LayerInfo(IntPtr pLayerInfo) { }
  }
}
