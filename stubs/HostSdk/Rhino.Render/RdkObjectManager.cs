// Stand-in for the host SDK's RdkObjectManager: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkObjectManager : IDisposable
  {
    /// <summary>The manager's commands for a document: the host's own, none here.</summary>
    public List<UserInterfaceCommand> GetCommands(uint doc_id) => new List<UserInterfaceCommand>();
    public void Dispose() { }
    public Rhino.Render.ObjectManagerIterator NewIterator() => default;
    public Rhino.Render.RdkObjectManagerItem GetDocument(uint document_id) => default;
    public Rhino.Render.RdkObjectManagerClient FindClient(Guid client) => default;
  }
}
