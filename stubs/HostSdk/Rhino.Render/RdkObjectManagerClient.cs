// Stand-in for the host SDK's RdkObjectManagerClient: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkObjectManagerClient
  {
    public bool IsHidden(uint doc_id) => false;
    public void Show(uint documentId, bool show) { }
    public Guid Id() => default;
    public System.Drawing.Bitmap Icon(uint doc_id, int arg1) => default;
    public Rhino.Render.RdkObjectManagerItem RootItem(uint document_id) => default;
    public List<UserInterfaceCommand> GetCommands(uint doc_id) => new List<UserInterfaceCommand>();
    public void FinalizeSelectionChangeOfItems(uint document_id) { }
    public Rhino.Render.RdkObjectManagerItem FindItem(uint documentId, string id) => default;

    public string Name() => default;
  }
}
