// Stand-in for the host SDK's RdkObjectManagerClient: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkObjectManagerClient
  {
    public void IsHidden(uint doc_id) { }
    public void Show(uint documentId, bool show) { }
    public Guid Id() => default;
    public System.Drawing.Bitmap Icon(uint doc_id, int arg1) => default;
    public Rhino.Render.RdkObjectManagerItem RootItem(uint document_id) => default;
    public object GetCommands(uint doc_id) => default;
    public void FinalizeSelectionChangeOfItems(uint document_id) { }
    public Rhino.Render.RdkObjectManagerItem FindItem(uint documentId, string id) => default;

    public string Name() => default;
  }
}
