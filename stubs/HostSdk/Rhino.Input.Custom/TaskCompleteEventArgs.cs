// Stand-in for the host SDK's arguments GetCancel raises as each awaited task completes.
using System;
using System.Threading.Tasks;

namespace Rhino.Input.Custom
{
  public class TaskCompleteEventArgs : EventArgs
  {
    internal TaskCompleteEventArgs(Task task, RhinoDoc doc)
    {
      Task = task;
      Doc = doc;
    }

    public Task Task { get; }

    public RhinoDoc Doc { get; }

    /// <summary>Set by a handler that changed the document; the views redraw once the wait ends.</summary>
    public bool Redraw { get; set; }
  }
}
